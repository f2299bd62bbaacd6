/*
 * Clickable image button that draws its icon over a hover texture while the pointer is over it and
 * over a pressed texture while held, and fades when disabled. A click is a press followed by a
 * release inside the hit rect; it resets IsDown and calls Deselect from the base class.
 */
using UnityEngine;
using UvEditing;

namespace App.Widgets
{
	public class IconButton:ToggleBase
	{
		private Texture2D iconTexture;
		private Texture2D overTexture;
		private Texture2D downTexture;

		/// <summary>
		/// Uses Value28 as the hover texture and Value27 as the pressed texture by default.
		/// </summary>
		public IconButton(Core.ToolCommand pIconTexture):this(pIconTexture,Core.ToolCommand.Value28,Core.ToolCommand.Value27){}

		public float DisabledAlpha=0.2f;
		public IconButton(Core.ToolCommand pIconTexture,Core.ToolCommand pOverTexture,Core.ToolCommand pDownTexture):base(){
			iconTexture=Core.TextureCache.Instance().GetTexture(pIconTexture);
			overTexture=Core.TextureCache.Instance().GetTexture(pOverTexture);
			downTexture=Core.TextureCache.Instance().GetTexture(pDownTexture);
			// The size comes from the icon, so the hover and pressed textures are drawn at the
			// icon's size.
			Width.Size=iconTexture.width;
			Height.Size=iconTexture.height;

		}
		override public void Release(){
			base.Release();
			iconTexture=null;
		}
		public void SetIcon(Texture2D p){
			iconTexture=p;
		}
		override protected void Draw(){
			if(Enabled){
				Alpha=0.9f;
				if(IsOver){
					Alpha=1;
					DrawTexture(GetLocalRect(),overTexture);
				}
				if(IsDown){
					DrawTexture(GetLocalRect(),downTexture);
					DrawTexture(GetLocalRect(),iconTexture);
				}else{
					DrawTexture(GetLocalRect(),iconTexture);
				}
			}else{
				Alpha=DisabledAlpha;
				DrawTexture(GetLocalRect(),iconTexture);
			}
		}
		override protected void ProcessEvents(){
			bool over=GetHitRect(true).Contains(Core.Mouse.Position);
			switch(EventState.Type){
				case EventType.mouseMove:
					// Consumes the move while hovering, and once more on the move that leaves, so
					// hover changes are not passed on to other elements.
					if(over||IsOver!=over)EventState.Use();
					IsOver=over;
					break;
				case EventType.mouseUp:
					if(over&&IsDown){
						IsDown=false;
						EventState.Use();
						// Disabled buttons still track presses but never call Deselect.
						if(Enabled)Deselect();
					}else{
						IsDown=false;
					}
					break;
				case EventType.mouseDown:
					if(over&&!IsDown){
						IsDown=true;
						EventState.Use();
					}
					break;
			}
		}
	}
}
