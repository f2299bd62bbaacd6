/*
 * Image button with a selected state that flips on click. Built with a setting key, it loads the
 * state from that bool setting, writes each change back, and registers stateChangedHandler so
 * changes made elsewhere show. Built without one, it only keeps the state in memory. Deselect
 * decides whether a click may flip the state, and Draw picks the background from the selected,
 * pressed and hover states.
 */
using UnityEngine;
using UvEditing;

namespace App.Widgets
{

	public class ToggleButton:ToggleBase
	{
		private Texture2D iconTexture;
		private Texture2D backgroundActiveTexture;
		private Texture2D backgroundOverTexture;

		public ToggleButton(Core.ToolCommand pIconTexture,Core.ToolCommand pBackgroundActiveTexture,Core.ToolCommand pBackgroundOverTexture):base(){
			// Without a setting key, deselectEnabled stays false, so once selected the button
			// cannot be turned off by clicking, only through SetSelected.
			saving=false;
			selected=false;
			autoSwitch=true;

			iconTexture=Core.TextureCache.Instance().GetTexture(pIconTexture);
			backgroundActiveTexture=Core.TextureCache.Instance().GetTexture(pBackgroundActiveTexture);
			backgroundOverTexture=Core.TextureCache.Instance().GetTexture(pBackgroundOverTexture);

			Width.Size=iconTexture.width;
			Height.Size=iconTexture.height;
		}
		public ToggleButton(Core.ToolCommand pIconTexture,Core.ToolCommand pBackgroundActiveTexture,Core.ToolCommand pBackgroundOverTexture,Core.SettingKey s):this(pIconTexture,pBackgroundActiveTexture,pBackgroundOverTexture){
			state=s;
			saving=true;
			selected=Core.EditorSettings.Instance().GetSetting<bool>(s);
			Core.EditorSettings.Instance().AddChangedHandler(s,new Core.VoidAction(stateChangedHandler));
			// Buttons bound to a setting can be clicked off again.
			deselectEnabled=true;
		}
		/// <summary>
		/// These overloads use Value21 for the active background and Value23 for the hover
		/// background.
		/// </summary>
		public ToggleButton(Core.ToolCommand pIconTexture,Core.SettingKey s):this(pIconTexture,Core.ToolCommand.Value21,Core.ToolCommand.Value23,s){}
		public ToggleButton(Core.ToolCommand pIconTexture):this(pIconTexture,Core.ToolCommand.Value21,Core.ToolCommand.Value23){}
		private void stateChangedHandler(){
			selected=Core.EditorSettings.Instance().GetSetting<bool>(state);
		}
		override public void Release(){
			// Unhooks the setting handler so the setting no longer updates this button.
			Core.EditorSettings.Instance().RemoveChangedHandler(state,new Core.VoidAction(stateChangedHandler));
			base.Release();
			iconTexture=null;
			backgroundActiveTexture=null;
		}
		public void SetIcon(Core.ToolCommand pIconTexture){
			iconTexture=Core.TextureCache.Instance().GetTexture(pIconTexture);
		}
		private Core.SettingKey state;
		override protected void Draw(){
			if(Enabled){
				if(!selected){
					if(IsDown){
						DrawTexture(GetLocalRect(),backgroundOverTexture,1,1.4f);
						DrawTexture(GetLocalRect(),iconTexture);
					}else if(IsOver){
						DrawTexture(GetLocalRect(),backgroundOverTexture,1,1.2f);
						DrawTexture(GetLocalRect(),iconTexture);
					}else{
						// In the idle state, the hover background is drawn only after
						// SetShowBackground(true).
						if(showBackground)DrawTexture(GetLocalRect(),backgroundOverTexture);
						DrawTexture(GetLocalRect(),iconTexture,0.9f,1);
					}
				}else{
					// Pressed and hover variants of the active background are shown only when the
					// button can be clicked off.
					if(deselectEnabled){
						if(IsDown){
							DrawTexture(GetLocalRect(),backgroundActiveTexture,1,1.2f);
							DrawTexture(GetLocalRect(),iconTexture);
						}else if(IsOver){
							DrawTexture(GetLocalRect(),backgroundActiveTexture,1,1.1f);
							DrawTexture(GetLocalRect(),iconTexture);
						}else{
							DrawTexture(GetLocalRect(),backgroundActiveTexture);
							DrawTexture(GetLocalRect(),iconTexture);
						}
					}else{
						DrawTexture(GetLocalRect(),backgroundActiveTexture);
						DrawTexture(GetLocalRect(),iconTexture);
					}
				}
			}else{
				DrawTexture(GetLocalRect(),iconTexture,0.2f,1);
			}
		}

		private bool autoSwitch;
		public void SetAutoSwitch(bool p){
			autoSwitch=p;
		}
		private bool showBackground=false;
		public void SetShowBackground(bool p){
			showBackground=p;
		}
		private bool deselectEnabled;
		public void SetDeselectEnabled(bool p){
			deselectEnabled=p;
		}
		/// <summary>
		/// Writes the setting only on an actual change, so repeated calls cause no writes.
		/// </summary>
		public void SetSelected(bool p){
			if(p!=selected){
				selected=p;
				if(saving)Core.EditorSettings.Instance().SetSetting<bool>(state,selected);
			}
		}
		public bool IsSelected(){
			return selected;
		}

		private bool selected;
		private bool saving;
		/// <summary>
		/// A click is ignored while selected unless deselectEnabled is set. Otherwise autoSwitch
		/// flips and saves the state, and base.Deselect runs either way, so with autoSwitch off the
		/// state only changes through SetSelected or the setting.
		/// </summary>
		override protected void Deselect(){
			if(deselectEnabled||!selected){
				if(autoSwitch){
					selected=!selected;
					if(saving)Core.EditorSettings.Instance().SetSetting<bool>(state,selected);
				}
				base.Deselect();
			}
		}
	}
}
