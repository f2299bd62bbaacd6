using UnityEngine;
using System;
using System.Collections.Generic;

namespace Core
{
	/**
	 * The manager class of texture to use in PELTETRA.
	 * 
	 * <p>I/O processing of the Texture2D should be done by the getting texture
	 * of this class.</p>
	 */
	public class TextureCache
	{
		
		//***********************************
		//		Singleton
		//***********************************
		private static TextureCache instance;
		
		//***********************************
		//		Properties
		//***********************************
		private Dictionary< ToolCommand, Texture2D > textures;
		
		//===================================
		//  PUBLIC STATIC METHODS
		//===================================
		/**
		 * Gets TextureCache instance
		 */
		public static TextureCache Instance()
		{
			if (instance == null) instance = new TextureCache();
			
			return instance;
		}

		//constructor
		private TextureCache()
		{
			textures = new Dictionary<ToolCommand, Texture2D>();
		}

		//destructor
		/** @private */
		public void Release()
		{
			// Destroys every cached texture; any reference held by a caller becomes invalid.
			foreach( KeyValuePair< ToolCommand, Texture2D > obj in textures ) UnityEngine.Object.DestroyImmediate( obj.Value );
			textures.Clear();

			textures = null;
			instance = null;
		}
		
		/**
		 * Gets a instance of the resource texture.
		 */
		public Texture2D GetTexture(ToolCommand textureType)
		{
			if (!textures.ContainsKey(textureType))
			{
				Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false, true);
				// HideAndDontSave keeps the texture out of scenes and from being unloaded, so
				// Release must destroy it explicitly.
				texture.hideFlags = HideFlags.HideAndDontSave;
				// Decoding happens once per key; later calls return the cached texture. A missing
				// key in the lookup throws KeyNotFoundException.
				ImageConversion.LoadImage(texture, Convert.FromBase64String(StringLookup.ValuesByKey[textureType]));
				textures.Add(textureType, texture);
			}
			
			return textures[textureType];
		}		
	}
}
