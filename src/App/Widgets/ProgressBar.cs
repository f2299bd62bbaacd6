/*
 * Horizontal bar that draws three layers: a full-size background, an inactive track inset by one
 * pixel, and an active fill over that track sized by the progress fraction.
 */
using UnityEngine;
using UvEditing;

namespace App.Widgets
{
	public class ProgressBar:Core.UiElement
	{
		private Texture2D backgroundTexture;
		private Texture2D progressActiveTexture;
		private Texture2D progressInactiveTexture;


		public ProgressBar():this(Core.ToolCommand.Value19,Core.ToolCommand.Value70,Core.ToolCommand.Value72){
		}
		public ProgressBar(Core.ToolCommand p,Core.ToolCommand q,Core.ToolCommand r):base(){
			backgroundTexture=Core.TextureCache.Instance().GetTexture(p);
			progressActiveTexture=Core.TextureCache.Instance().GetTexture(q);
			progressInactiveTexture=Core.TextureCache.Instance().GetTexture(r);
			// Starts half full until SetProgress is called.
			currentProgress=0.5f;
		}
		override public void Release(){
			backgroundTexture=null;
			progressActiveTexture=null;
			progressInactiveTexture=null;
		}
		private float currentProgress;
		public void SetProgress(float p){
			currentProgress=p;
		}
		public float GetProgress(){
			return currentProgress;
		}
		override protected void Draw(){
			DrawTexture(new Rect(GetX(),GetY(),GetWidth(),GetHeight()),backgroundTexture);
			DrawTexture(new Rect(GetX()+1,GetY()+1,GetWidth()-2,GetHeight()-2),progressInactiveTexture);
			// Fill width is the inset width times the fraction; for example, width 102 and
			// progress 0.25 give 25 pixels. The fraction is not clamped here.
			DrawTexture(new Rect(GetX()+1,GetY()+1,(GetWidth()-2)*currentProgress,GetHeight()-2),progressActiveTexture);
		}
	}
}
