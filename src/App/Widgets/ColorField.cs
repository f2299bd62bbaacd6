/*
 * Edits a colour setting as hex text. SetColor keeps the text and the text colour in step,
 * ProcessEvents decides when editing ends, and apply either stores a parsed colour and raises the
 * handlers or restores the setting's text.
 */
using UnityEngine;
using UnityEditor;
using Core;
using ColorUtility = Core.ColorUtility;

namespace App.Widgets
{
	/// <summary>
	/// Colour of a setting, edited as ARGB hex text: a click gives it the keyboard, and Return or a
	/// click elsewhere stores a valid colour and raises the changed event; other text reverts.
	/// </summary>
	public class ColorField:ToggleBase
	{
		private ButtonClickHandler valueChangedHandler;
		private SettingKey state;
		private string text;
		private GUIStyle style;

		public ColorField(SettingKey s):base(){
			state=s;
			style=new GUIStyle();
			style.fontSize=9;
			SetColor(ColorUtility.FromHex(EditorSettings.Instance().GetSetting<string>(s)));
		}
		public void AddValueChanged(ButtonClickHandler p){
			valueChangedHandler+=p;
		}
		public void SetColor(Color p){
			text=ColorUtility.ToHex(p);
			style.normal.textColor=p;
		}
		override public void Release(){
			base.Release();
			valueChangedHandler=null;
		}
		override protected void ProcessEvents(){
			// Focused means the GUI's focused control carries the name that Draw gives this field.
			bool focused=EventState.FocusedControl==ControlName;
			if(EventState.Type==EventType.MouseDown){
				// A press outside while editing commits the text without using the event, so other
				// elements still receive that press.
				if(GetHitRect(true).Contains(Mouse.Position)){
					if(!focused)GUI.FocusControl(ControlName);
					EventState.Use();
				}else if(focused)apply();
			}else if(focused&&EventState.Type==EventType.KeyUp&&EventState.Key==KeyCode.Return){
				EventState.Use();
				apply();
			}
		}
		override protected void Draw(){
			GUI.SetNextControlName(ControlName);
			text=EditorGUI.TextField(GetScreenRect(),text,style);
		}
		private void apply(){
			GUI.FocusControl(null);
			uint value;
			// Up to eight hex digits, e.g. FF336699. SetColor rewrites text in ToHex form before
			// the setting is written, so the setting keeps that form rather than what was typed.
			if(text.Length<=8&&uint.TryParse(text,System.Globalization.NumberStyles.HexNumber,null,out value)){
				SetColor(ColorUtility.FromUInt(value));
				EditorSettings.Instance().SetSetting<string>(state,text);
				if(valueChangedHandler!=null)valueChangedHandler(this);
			}else{
				SetColor(ColorUtility.FromHex(EditorSettings.Instance().GetSetting<string>(state)));
			}
			Invalidate();
		}
	}
}
