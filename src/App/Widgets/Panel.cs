using UnityEngine;
using Core;

namespace App.Widgets
{
	/// <summary>
	/// Image element; it takes the size of its texture until given another.
	/// </summary>
	public class Panel:UiElement
	{
		private Texture2D texture;

		public Panel(ToolCommand pTexture):this(TextureCache.Instance().GetTexture(pTexture)){}
		public Panel(Texture2D pTexture):base(){
			texture=pTexture;
			SetSize(texture.width,texture.height);
		}
		override public void Release(){
			base.Release();
			texture=null;
		}
		override protected void Draw(){
			DrawTexture(GetLocalRect(),texture);
		}
	}
}
