using UnityEngine;
using Core;

namespace App.Widgets
{
	/// <summary>
	/// Check box drawn with an off and an on texture; with a setting key its state is read from and
	/// written to that setting. A click flips the state before the click handlers run.
	/// </summary>
	public class CheckBoxToggle:ToggleBase
	{
		private Texture2D offTexture;
		private Texture2D onTexture;
		private Texture2D overTexture;
		private bool isChecked;
		private bool saving;
		private SettingKey state;

		public CheckBoxToggle(ToolCommand pOffTexture,ToolCommand pOnTexture):base(){
			offTexture=TextureCache.Instance().GetTexture(pOffTexture);
			onTexture=TextureCache.Instance().GetTexture(pOnTexture);
			SetSize(offTexture.width,offTexture.height);
		}
		public CheckBoxToggle(ToolCommand pOffTexture,ToolCommand pOnTexture,SettingKey s):this(pOffTexture,pOnTexture){
			state=s;
			saving=true;
			isChecked=EditorSettings.Instance().GetSetting<bool>(s);
		}
		public CheckBoxToggle(ToolCommand pOffTexture,ToolCommand pOnTexture,ToolCommand pOverTexture,SettingKey s):this(pOffTexture,pOnTexture,s){
			overTexture=TextureCache.Instance().GetTexture(pOverTexture);
		}
		public bool IsChecked(){
			return isChecked;
		}
		public void SetChecked(bool p){
			isChecked=p;
			if(saving)EditorSettings.Instance().SetSetting<bool>(state,p);
		}
		override public void Release(){
			base.Release();
			offTexture=onTexture=overTexture=null;
		}
		override protected void Deselect(){
			SetChecked(!isChecked);
			base.Deselect();
		}
		override protected void Draw(){
			if(IsOver&&overTexture!=null)DrawTexture(GetLocalRect(),overTexture);
			DrawTexture(GetLocalRect(),isChecked?onTexture:offTexture,Enabled?1:0.2f,1);
		}
	}
}
