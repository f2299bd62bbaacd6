/*
 * Image button in a group that shares one integer setting; it counts as chosen when the setting
 * holds its radioId. Draw reads the setting on every draw, so choosing one button redraws the
 * others as unchosen without any link between them. Clicking an unchosen button stores its id,
 * unless it was built with save set to false.
 */
using UnityEngine;
using UvEditing;

namespace App.Widgets
{

	public class RadioButton:ToggleBase
	{
		private Texture2D iconTexture;
		private Texture2D backgroundActiveTexture;
		private Texture2D backgroundTexture;
		/// <summary>
		/// Setting key shared by every button of the group.
		/// </summary>
		private Core.SettingKey state;
		private int radioId;
		private bool save;

		public RadioButton(Core.ToolCommand pIconTexture,Core.ToolCommand pBackgroundTexture,Core.ToolCommand pBackgroundActiveTexture,int pId,Core.SettingKey s,bool p):this(pIconTexture,pBackgroundTexture,pBackgroundActiveTexture,pId,s){
			save=p;
		}
		public RadioButton(Core.ToolCommand pIconTexture,Core.ToolCommand pBackgroundTexture,Core.ToolCommand pBackgroundActiveTexture,int pId,Core.SettingKey s):base(){
			state=s;
			radioId=pId;
			save=true;
			iconTexture=Core.TextureCache.Instance().GetTexture(pIconTexture);
			backgroundTexture=Core.TextureCache.Instance().GetTexture(pBackgroundTexture);
			backgroundActiveTexture=Core.TextureCache.Instance().GetTexture(pBackgroundActiveTexture);
			Width.Size=iconTexture.width;
			Height.Size=iconTexture.height;
		}
		/// <summary>
		/// These overloads default the background to Value23 and the active background to Value21.
		/// </summary>
		public RadioButton(Core.ToolCommand pIconTexture,int pId,Core.SettingKey s,bool p):this(pIconTexture,Core.ToolCommand.Value23,Core.ToolCommand.Value21,pId,s,p){}
		public RadioButton(Core.ToolCommand pIconTexture,int pId,Core.SettingKey s):this(pIconTexture,Core.ToolCommand.Value23,Core.ToolCommand.Value21,pId,s){}
		override public void Release(){
			base.Release();
			iconTexture=null;
			backgroundActiveTexture=null;
		}
		override protected void Draw(){
			// off is true when this button's id is the stored value, which means it is the chosen
			// button and draws the active background.
			bool off=Core.EditorSettings.Instance().GetSetting<int>(state)==radioId;
			if(Enabled){
				if(!off){
					if(IsDown){
						DrawTexture(GetLocalRect(),backgroundTexture,1,1.4f);
						DrawTexture(GetLocalRect(),iconTexture);
					}else if(IsOver){
						DrawTexture(GetLocalRect(),backgroundTexture,1,1.2f);
						DrawTexture(GetLocalRect(),iconTexture);
					}else{
						DrawTexture(GetLocalRect(),iconTexture,0.9f,1);
					}
				}else{
					DrawTexture(GetLocalRect(),backgroundActiveTexture);
					DrawTexture(GetLocalRect(),iconTexture);
				}
			}else{
				DrawTexture(GetLocalRect(),backgroundTexture,0.2f,1);
				DrawTexture(GetLocalRect(),iconTexture,0.2f,1);
			}
		}
		/// <summary>
		/// Clicking the chosen button does nothing. Otherwise the id is written before
		/// base.Deselect runs; for example, with the setting at 2, a click on button 0 stores 0.
		/// </summary>
		override protected void Deselect(){
			bool off=Core.EditorSettings.Instance().GetSetting<int>(state)==radioId;
			if(!off){
				if(save)Core.EditorSettings.Instance().SetSetting<int>(state,radioId);
				base.Deselect();
			}
		}
	}
}
