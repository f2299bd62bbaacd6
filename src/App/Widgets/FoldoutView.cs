/*
 * Header that shows an expand or collapse icon followed by its title, and flips a boolean setting
 * on each click. The state is read from the setting every time it is needed, so the icon and the
 * content's visibility always follow the setting.
 */
using UnityEngine;
using Core;

namespace App.Widgets
{
	/// <summary>
	/// Section header that spans its list; a click expands or collapses its content and keeps the
	/// state in a setting.
	/// </summary>
	public class FoldoutView:ToggleBase
	{
		private Texture2D titleTexture;
		private Texture2D collapsedTexture;
		private Texture2D expandedTexture;
		private SettingKey state;
		private UiElement content;

		public FoldoutView(ToolCommand pTitle,ToolCommand pCollapsedIcon,ToolCommand pExpandedIcon,SettingKey s):base(){
			titleTexture=TextureCache.Instance().GetTexture(pTitle);
			collapsedTexture=TextureCache.Instance().GetTexture(pCollapsedIcon);
			expandedTexture=TextureCache.Instance().GetTexture(pExpandedIcon);
			state=s;
			Width.Alignment=ElementAlignment.Fill;
			Height.Size=titleTexture.height;
		}
		public void SetContent(UiElement p){
			content=p;
			// Content attached after construction starts with the visibility of the current
			// setting.
			content.Visible=IsExpanded();
		}
		public bool IsExpanded(){
			return EditorSettings.Instance().GetSetting<bool>(state);
		}
		override public void Release(){
			base.Release();
			content=null;
		}
		override protected void Deselect(){
			// The flip happens before the base call, so the click handlers already see the new
			// state.
			EditorSettings.Instance().SetSetting<bool>(state,!IsExpanded());
			if(content!=null)content.Visible=IsExpanded();
			Invalidate();
			base.Deselect();
		}
		override protected void Draw(){
			Texture2D icon=IsExpanded()?expandedTexture:collapsedTexture;
			// The icon sits at the element's corner, and the title starts right after the icon's
			// width.
			DrawTexture(new Rect(GetX(),GetY(),icon.width,icon.height),icon);
			DrawTexture(new Rect(GetX()+icon.width,GetY(),titleTexture.width,titleTexture.height),titleTexture);
		}
	}
}
