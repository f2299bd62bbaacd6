/*
 * Horizontal slider for a fraction from 0 to 1, drawn as a track, an active fill and a thumb. When
 * built with a setting key, it starts from that float setting and writes every user change back
 * through updateSetting. SetPercent and the other constructors leave settings untouched. In
 * ProcessEvents, presses, drags and the wheel all set currentPercent from the pointer's position.
 */
using UnityEngine;
using UvEditing;

namespace App.Widgets
{
	public class Slider:Core.UiElement
	{
		private Texture2D backgroundTexture;
		private Texture2D backgroundActiveTexture;
		private Texture2D thumbTexture;
		private bool isDrag;

		/// <summary>
		/// Value0 marks a slider bound to no setting.
		/// </summary>
		private Core.SettingKey setting=Core.SettingKey.Value0;
		public Slider(Core.SettingKey p):this(Core.ToolCommand.Value113,Core.ToolCommand.Value114,Core.ToolCommand.Value115){
			setting=p;
			currentPercent=Core.EditorSettings.Instance().GetSetting<float>(p);
		}
		public Slider():this(Core.ToolCommand.Value113,Core.ToolCommand.Value114,Core.ToolCommand.Value115){}
		public Slider(Core.ToolCommand pBackgroundTexture,Core.ToolCommand pBackgroundActiveTexture,Core.ToolCommand pThumbTexture):base(){
			backgroundTexture=Core.TextureCache.Instance().GetTexture(pBackgroundTexture);
			backgroundActiveTexture=Core.TextureCache.Instance().GetTexture(pBackgroundActiveTexture);
			thumbTexture=Core.TextureCache.Instance().GetTexture(pThumbTexture);

			isDrag=false;
			// Sliders start at the middle; the setting constructor overwrites this afterwards,
			// since the chained constructor runs first.
			currentPercent=0.5f;
		}
		override public void Release(){
			backgroundTexture=null;
			backgroundActiveTexture=null;
			thumbTexture=null;
		}
		private float currentPercent;
		public float GetPercent(){
			return currentPercent;
		}
		public void SetPercent(float p){
			currentPercent=p;
		}
		override protected void ProcessEvents(){
			// Half the thumb width, floored; the thumb's centre travels over the width less two
			// halves.
			float tWidth=Mathf.Floor(thumbTexture.width/2);
			Rect thumbRect=new Rect(GetX()+(GetWidth()-tWidth*2)*currentPercent,GetY(),thumbTexture.width,thumbTexture.height);
			Rect rect=GetScreenRect();
			float x;

			switch(EventState.Type){
				case EventType.mouseDown:
					// Grabbing the thumb starts a drag without moving the value.
					if(ToScreen(thumbRect).Contains(Core.Mouse.Position)){
						isDrag=true;
						EventState.Use();
					}else if(rect.Contains(Core.Mouse.Position)){
						isDrag=true;

						// The pointer is taken as the thumb centre. For example, a thumb 11 wide
						// gives half 5, width 110 gives 100 pixels of travel, and a press 55
						// pixels in gives (55-5)/100 = 0.5.
						x=Core.Mouse.Position.x-tWidth;
						currentPercent=Mathf.Clamp01((x-rect.x)/(GetWidth()-tWidth*2));
						EventState.Use();
						updateSetting();
					}
					break;
				case EventType.ScrollWheel:
					if(GetScreenRect().Contains(Core.Mouse.Position)){
						// Moves by delta.y pixels of the full width, subtracted so a negative
						// delta raises the value; for example, delta 3 at width 110 lowers it by
						// about 0.027.
						currentPercent-=Event.current.delta.y/GetWidth();
						currentPercent=Mathf.Clamp01(currentPercent);
						EventState.Use();
						updateSetting();
					}
					break;
				case EventType.mouseDrag:
					if(isDrag){
						x=Core.Mouse.Position.x-tWidth;
						currentPercent=Mathf.Clamp01((x-rect.x)/(GetWidth()-tWidth*2));
						EventState.Use();
						updateSetting();
					}
					break;
				case EventType.mouseUp:
				case EventType.Ignore:
					if(isDrag){
						isDrag=false;
						EventState.Use();
					}
					break;
				case EventType.MouseMove:
					break;
				case EventType.KeyDown:
					break;
				case EventType.KeyUp:
					break;
			}
		}

		override protected void Draw(){
			Rect backgroundRect=new Rect(GetX(),GetY(),GetWidth(),backgroundTexture.height);
			DrawTexture(backgroundRect,backgroundTexture);
			// The fill is inset one pixel on the left and spans the inner width times the
			// fraction.
			Rect backgroundActiveRect=new Rect(GetX()+1,GetY(),(GetWidth()-2)*currentPercent,backgroundTexture.height);
			DrawTexture(backgroundActiveRect,backgroundActiveTexture);
			// The thumb's left edge moves across the width less the thumb width.
			Rect thumbRect=new Rect(GetX()+(GetWidth()-thumbTexture.width)*currentPercent,GetY(),thumbTexture.width,thumbTexture.height);
			DrawTexture(thumbRect,thumbTexture);
		}
		/// <summary>
		/// Writes only when bound to a setting.
		/// </summary>
		private void updateSetting(){
			if(setting!=Core.SettingKey.Value0){
				Core.EditorSettings.Instance().SetSetting<float>(setting,currentPercent);
			}
		}
	}
}
