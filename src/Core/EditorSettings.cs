/*
 * Keeps one process-wide table of editor settings keyed by SettingKey, each with a default and a
 * current value, and lets other code read, write, reset and watch them. The constructor registers
 * each key through initSetting, and keys marked as stored are loaded from EditorPrefs at that
 * point. SetSetting is the single write path: it updates memory, persists the value when the key
 * is stored, then fires the key's change handlers. Instance builds the table lazily, and Release
 * drops it so the next Instance call rebuilds it from preferences.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Core
{	
	/** @private */
	public class MaterialSlot
	{
		/// <summary>
		/// Slots go in the list that is the default of SettingKey.Value15, which is not bound to
		/// preferences, so they live in memory only.
		/// </summary>
		public string Label;
		public string AssetPath;
		public Texture2D Thumbnail;
		public Material Material;
		
		public MaterialSlot(string label, string assetPath, Texture2D thumbnail, Material material)
		{
			this.Label = label;
			this.AssetPath = assetPath;
			this.Thumbnail = thumbnail;
			this.Material = material;
		}
	}
	
	/**
	 * Stores the settings of PELTETRAEditor.
	 * 
	 * <p>To change settings you should use the getting and the setting methods of this class.</p>
	 */
	public class EditorSettings
	{
		//----------------------------------
		//  Constants
		//----------------------------------
		
		public const int IconSize = 32;
		
		public const int IconSizeCompact = 32;
		
		public const int MaxTextureSize = 64;
		
		public const int MaxTextureSizeLimit = 64;
		
		public const int ColumnCount = 4;

		//----------------------------------
		//  Private Session PropertyName
		//----------------------------------
		private const string PREFS_PREFIX = "TalneLin.PELTETRAEditor.";

		//----------------------------------
		//  Singleton
		//----------------------------------
		private static EditorSettings instance;
		
		//----------------------------------
		//  Private Properties
		//----------------------------------
		
		//property/setting default values
		private Dictionary<int, object> defaultSettings;
		
		//property/setting actual values
		private Dictionary<int, object> settings;
		
		//account which properties need to be stored
		private HashSet<int> storedSettings;
		
		//on change event
		private Dictionary<int, VoidAction> settingChangedHandlerList;
		
		//===================================
		//  PUBLIC STATIC METHODS
		//===================================
		/** @private */
		public static EditorSettings Instance()
		{
			// The first call runs the constructor and so does all preference loading; after
			// Release nulls the field, the next call builds a fresh table.
			if (instance == null) instance = new EditorSettings();
			return instance;
		}
		
		/**
		 * @private
		 */
		private EditorSettings()
		{
			// All four tables must exist before the initSetting calls below, because a stored key
			// can reach SetSetting, which reads storedSettings and the handler table.
			settings = new Dictionary<int, object>();
			defaultSettings = new Dictionary<int, object>();
			storedSettings = new HashSet<int>();
			settingChangedHandlerList = new Dictionary<int, VoidAction>();
			
			// Each call records the default and, when the second argument is true, binds the key
			// to editor preferences; only bool, int, float, string and enum defaults are ever read
			// back from or written to preferences, an enum as its number.
			initSetting(SettingKey.Value1,					true,	50f);
			initSetting(SettingKey.Value2,					false,	0.1f);
			initSetting(SettingKey.Value3,					false,	100000f);
			initSetting(SettingKey.Value4,					true,	1.1f);
			initSetting(SettingKey.Value5,					true,	true);
			initSetting(SettingKey.Value6,					false,	5000f);
			initSetting(SettingKey.Value7,					true,	true);
			initSetting(SettingKey.Value10,					false,	ViewKind.Value0);
			initSetting(SettingKey.Value11,					false,	ModifierFlags.Flag16);
			initSetting(SettingKey.EditModeSetting,			false,	EditMode.Value0);
			initSetting(SettingKey.ThroughSelectSetting,	true,	false);
			initSetting(SettingKey.Value15,					false,	new List<MaterialSlot>());
			// These two defaults are int, not float, and GetSetting unboxes with an exact-type
			// cast, so they must be read as GetSetting<int>; GetSetting<float> throws
			// InvalidCastException.
			initSetting(SettingKey.Value16,					false,	0);
			initSetting(SettingKey.Value14,					false,	0);
			initSetting(SettingKey.Value17,					false,	false);
			initSetting(SettingKey.SelectionLockSetting,	false,	false);
			initSetting(SettingKey.Value19,					true,	0);
			initSetting(SettingKey.Value20,					true,	true);
			initSetting(SettingKey.Value104,				true,	false);
			// Value7 is registered a second time with the same arguments; initSetting assigns by
			// key, so this only rewrites the same default and reloads the same preference.
			initSetting(SettingKey.Value7,					true,	true);
			initSetting(SettingKey.Value21,					true,	true);
			initSetting(SettingKey.Value22,					true,	true);
			initSetting(SettingKey.Value23,					true,	true);
			initSetting(SettingKey.Value24,					true,	true);
			initSetting(SettingKey.Value25,					true,	true);
			initSetting(SettingKey.Value30,					true,	true);
			initSetting(SettingKey.Value26,					true,	true);
			initSetting(SettingKey.Value27,					true,	true);
			initSetting(SettingKey.Value28,					true,	true);
			initSetting(SettingKey.Value29,					true,	true);
			initSetting(SettingKey.Value31,					true,	true);
			initSetting(SettingKey.Value32,					true,	true);
			initSetting(SettingKey.Value33,					true,	true);
			initSetting(SettingKey.Value34,					true,	true);
			initSetting(SettingKey.Value35,					true,	true);
			initSetting(SettingKey.Value36,					true,	true);
			initSetting(SettingKey.Value37,					true,	true);
			initSetting(SettingKey.Value38,					true,	true);
			initSetting(SettingKey.Value39,					true,	1f);
			// Saved with SetInt and loaded with GetInt, unlike its float neighbours, because the
			// EditorPrefs call is chosen from the default's runtime type.
			initSetting(SettingKey.Value40,					true,	1);
			initSetting(SettingKey.Value41,					true,	1f);
			initSetting(SettingKey.Value42,					true,	false);
			initSetting(SettingKey.Value43,					true,	0f);
			initSetting(SettingKey.Value44,					true,	0f);
			initSetting(SettingKey.Value45,					true,	false);
			initSetting(SettingKey.Value46,					true,	1f);
			initSetting(SettingKey.Value47,					true,	1f);
			initSetting(SettingKey.Value48,					true,	false);
			initSetting(SettingKey.Value49,					false,	"Assets/");
			initSetting(SettingKey.Value50,					false,	"Assets/");
			initSetting(SettingKey.Value52,					true,	true);
			initSetting(SettingKey.Value8,					true,	1024f);
			initSetting(SettingKey.Value9,					true,	1024f);
			initSetting(SettingKey.Value53,					false,	"Assets/");
			initSetting(SettingKey.Value54,					false,	"Assets/");
			initSetting(SettingKey.Value55,					true,	false);
			initSetting(SettingKey.Value56,					true,	false);
			initSetting(SettingKey.Value57,					true,	false);
			initSetting(SettingKey.Value58,					true,	false);
			initSetting(SettingKey.Value59,					true,	5f);
			initSetting(SettingKey.TargetWeldSetting,		false,	false);
			initSetting(SettingKey.Value73,					false,	0.005f);
			initSetting(SettingKey.Value101,				true,	-1);
			initSetting(SettingKey.Value102,				true,	-1);
			// A null default matches no type check in getEditorSetting or setEditorSetting, so the
			// value starts as null and is never persisted; GetSetting with a value type T then
			// throws.
			initSetting(SettingKey.Value103,				false,	null);
			initSetting(SettingKey.Value83,					false,	PanelKind.Value0);
			initSetting(SettingKey.Value90,					false,	true);
			initSetting(SettingKey.Value82,					false,	45f);
			initSetting(SettingKey.Value84,					false,	ToolGroup.Value0);
			initSetting(SettingKey.Value87,					false,	true);
			initSetting(SettingKey.Value89,					false,	true);
			initSetting(SettingKey.Value88,					false,	true);
			initSetting(SettingKey.Value85,					false,	StatusKind.Value0);
			initSetting(SettingKey.Value86,					false,	true);
			initSetting(SettingKey.Value91,					false,	false);
			initSetting(SettingKey.Value92,					false,	0.001f);
			initSetting(SettingKey.Value93,					false,	StateKind.Value0);
			initSetting(SettingKey.Value94,					false,	false);
			initSetting(SettingKey.Value95,					false,	0.01f);
			initSetting(SettingKey.Value100,				true,	GroupKind.Value0);
			initSetting(SettingKey.Value99,					true,	true);
			initSetting(SettingKey.Value96,					true,	true);
			initSetting(SettingKey.Value97,					true,	0.01f);
			initSetting(SettingKey.Value98,					true,	0.01f);
			initSetting(SettingKey.Value105,				true,	true);
			
			// ColorPresents
			initSetting(SettingKey.Value60,					true, "FFFFFFFF");
			// Like every string default, these presets are saved with SetString and read back with
			// GetString as plain text.
			initSetting(SettingKey.Value61,					true, "FFFFFFFF");
			initSetting(SettingKey.Value62,					true, "1900FFFF");
			initSetting(SettingKey.Value64,					true, "FFFF2619");
			initSetting(SettingKey.Value65,					true, "FFFF2619");
			initSetting(SettingKey.Value66,					true, "80CC2619");
			initSetting(SettingKey.Value68,					true, "FFB2B2FF");
			initSetting(SettingKey.Value69,					true, "FF9999FF");
			initSetting(SettingKey.Value70,					true, "330000FF");
			initSetting(SettingKey.Value67,					true, "FF88CCFF");
			initSetting(SettingKey.Value72,					true, "FF3333FF");
			initSetting(SettingKey.Value63,					true, "FF99FF99");
			initSetting(SettingKey.Value74,					true, "FF666666");
			initSetting(SettingKey.Value75,					true, "20000000");
			initSetting(SettingKey.Value78,					true, "FF80CCFF");
			initSetting(SettingKey.Value77,					true, "FF000000");
			initSetting(SettingKey.Value76,					true, "1EFFFFFF");
			initSetting(SettingKey.Value80,					true, "FF80CCFF");
			initSetting(SettingKey.Value81,					true, "1980CCFF");
			initSetting(SettingKey.Value79,					true, "FF80CCFF");
			initSetting(SettingKey.Value51,					true, "FF000000");
		}
		
		/** @private */
		public void Release()
		{
			// Only current values, the stored-key set and the handler table are dropped, so this
			// object's getters and setters would dereference null afterwards; callers must take a
			// new one from Instance.
			settings = null;
			
			storedSettings = null;
			
			instance = null;
			
			settingChangedHandlerList = null;
		}
		
		//===================================
		//  PUBLIC METHODS
		//===================================
		
		/**
		 * Restores the value of the specified setting-id to the default value.
		 * 
		 * @param settingID		Setting-id.
		 */
		public void RestoreDefault(SettingKey settingID)
		{
			// Goes through SetSetting, so a stored key also writes its default back to preferences
			// and the key's handlers fire; an unregistered key throws KeyNotFoundException.
			SetSetting<object>(settingID, defaultSettings[(int)settingID]);
		}
		
		/**
		 * Gets the value of the specified setting-id.
		 * 
		 * @param settingID		Setting-id.
		 */
		public T GetSetting<T>(SettingKey settingID)
		{
			// T must be the exact runtime type of the value (int and float are not
			// interchangeable), and an unregistered key throws KeyNotFoundException.
			return (T) settings[(int)settingID];
		}
		
		/**
		 * Sets the value of the specified setting-id. Binds the value if specified by storing target.
		 * 
		 * @param settingID		Setting-id.
		 * @param value			Setting value.
		 */
		public void SetSetting<T>(SettingKey settingID, T value)
		{
			int key = (int)settingID;
			// Any key may be written, even one never registered; such a key is absent from
			// storedSettings and stays in memory only.
			settings[key] = value;
			
			// Values of any type other than bool, int, float, string or an enum are kept in memory
			// but silently not persisted.
			if (storedSettings.Contains(key))
			{
				setEditorSetting(settingID, value);
			}
			
			// Handlers run after the value is stored, so they see it through GetSetting; the null
			// check covers a key whose handlers were all removed, since Delegate.Remove then
			// yields null.
			if (settingChangedHandlerList.ContainsKey(key) && settingChangedHandlerList[key] != null)
			{
				settingChangedHandlerList[key].Invoke();
			}
		}
		
		/**
		 * Establishes whether the value exists from the specified setting-id.
		 * 
		 * @param settingID		Setting-id.
		 */
		public bool HasSetting(SettingKey settingID)
		{
			return settings.ContainsKey((int)settingID);
		}
		
		/**
		 * Registers a callback function that is called if the value of the specified setting-id changes.
		 * 
		 * @param settingID	Setting-id.
		 * @param handler		Callback function.
		 */
		public void AddChangedHandler(SettingKey settingID, VoidAction handler)
		{
			int key = (int)settingID;
			if (!settingChangedHandlerList.ContainsKey(key)) settingChangedHandlerList.Add(key, null);
			
			// Combine appends to the invocation list, so registering one handler twice makes it
			// run twice per change, and each RemoveChangedHandler call takes off one copy.
			if (settingChangedHandlerList[key] == null)
				settingChangedHandlerList[key] = handler;
			else
				settingChangedHandlerList[key] = (VoidAction)Delegate.Combine(settingChangedHandlerList[key], handler);
		}
		
		/**
		 * Unregisters a callback function that is called if the value of the specified setting-id changes.
		 * 
		 * @param settingID	Setting-id.
		 * @param handler		Callback function.
		 */
		public void RemoveChangedHandler(SettingKey settingID, VoidAction handler)
		{
			int key = (int)settingID;
			// Removing a handler that was never added leaves the list as it is.
			if (settingChangedHandlerList.ContainsKey(key) && settingChangedHandlerList[key] != null)
				settingChangedHandlerList[key] = (VoidAction)Delegate.Remove(settingChangedHandlerList[key], handler);
		}
		
		//===================================
		//  PRIVATE METHODS
		//===================================
		
		//setting of the default and the actual setting values.
		private void initSetting(SettingKey setting, bool stored, object defaultValue)
		{
			// The default is recorded for stored and unstored keys alike, so RestoreDefault works
			// for every registered key.
			defaultSettings[(int)setting] = defaultValue;
			
			if (stored)
			{
				storedSettings.Add((int)setting);
				
				object value = getEditorSetting(setting, defaultValue);
				
				// This compares object references: getEditorSetting returns a newly boxed value
				// for bool, int, float and enum defaults, so those keys always take this branch. A
				// default returned as the very same object, as for types getEditorSetting does not
				// handle, goes through SetSetting instead.
				if (value != defaultValue)
				{
					settings[(int)setting] = value;
				}
				else
				{
					// During construction no handlers are registered yet, so this only stores the
					// value and calls setEditorSetting.
					SetSetting<object>(setting, defaultValue);
				}
			}
			else
			{
				settings[(int)setting] = defaultValue;
			}
		}
		
		//loading from store area
		private object getEditorSetting(SettingKey setting, object defaultValue)
		{
			// The preference key is the prefix plus the SettingKey member name from ToString("G"),
			// so renaming a member orphans its saved value. The default's runtime type picks the
			// EditorPrefs call, and the default is the fallback when nothing is saved.
			if (defaultValue is bool) return UnityEditor.EditorPrefs.GetBool(PREFS_PREFIX + setting.ToString("G"), (bool) defaultValue);
			if (defaultValue is int) return UnityEditor.EditorPrefs.GetInt(PREFS_PREFIX + setting.ToString("G"), (int) defaultValue);
			if (defaultValue is float) return UnityEditor.EditorPrefs.GetFloat(PREFS_PREFIX + setting.ToString("G"), (float) defaultValue);
			if (defaultValue is string) return UnityEditor.EditorPrefs.GetString(PREFS_PREFIX + setting.ToString("G"), (string) defaultValue);
			// Enums are saved as their int value and rebuilt with Enum.ToObject on the default's
			// type. For example, a saved 2 for a GroupKind default yields a GroupKind with value
			// 2, whether or not a member has that value.
			if (defaultValue is Enum) return Enum.ToObject(defaultValue.GetType(), UnityEditor.EditorPrefs.GetInt(PREFS_PREFIX + setting.ToString("G"), Convert.ToInt32(defaultValue)));
			
			// Any other type, including null, comes back as the default object itself.
			return defaultValue;
		}
		
		//storing on store area
		private void setEditorSetting(SettingKey setting, object value)
		{
			// The write picks its EditorPrefs call from the value's own type, while loading uses
			// the default's type. A value matching no check, such as a list or null, is skipped.
			if (value is bool) UnityEditor.EditorPrefs.SetBool(PREFS_PREFIX + setting.ToString("G"), (bool) value);
			if (value is int) UnityEditor.EditorPrefs.SetInt(PREFS_PREFIX + setting.ToString("G"), (int) value);
			if (value is float) UnityEditor.EditorPrefs.SetFloat(PREFS_PREFIX + setting.ToString("G"), (float) value);
			if (value is string) UnityEditor.EditorPrefs.SetString(PREFS_PREFIX + setting.ToString("G"), (string) value);
			if (value is Enum) UnityEditor.EditorPrefs.SetInt(PREFS_PREFIX + setting.ToString("G"), Convert.ToInt32(value));
		}
	}
}
