/*
 * Static text label with settable font size, colour, alignment and padding, drawn with GUI.Label.
 * The clip rect is raised a pixel, and the text is drawn one pixel left of and two pixels above
 * the padded position.
 */
using UnityEngine;
using UvEditing;

namespace App.Widgets
{
	public class TitleLabel:Core.UiElement
	{
		/// <summary>
		/// Default text colour and size used by the shorter constructors.
		/// </summary>
		private static Color defaultColor=new Color(0.7f,0.7f,0.7f);
		private static int defaultSize=11;

		private string title;
		private GUIStyle style;

		public TitleLabel(string pTitle,int pSize,Color pColor):base(){
			title=pTitle;
			style=new GUIStyle();
			style.fontSize=pSize;
			style.normal.textColor=pColor;
		}
		public TitleLabel(string pTitle,int pSize):this(pTitle,pSize,defaultColor){}
		public TitleLabel(string pTitle):this(pTitle,defaultSize,defaultColor){}

		public void SetTitle(string p){
			title=p;
		}
		public void SetFontSize(int p){
			style.fontSize=p;
		}
		public void SetTextColor(Color p){
			style.normal.textColor=p;
		}
		public void SetAlignment(TextAnchor p){
			style.alignment=p;
		}
		private float paddingX;
		private float paddingY;
		/// <summary>
		/// Moves the text right and down inside the label.
		/// </summary>
		public void SetPadding(float pX,float pY){
			paddingX=pX;
			paddingY=pY;
		}
		override protected void LayoutRect(){
			base.LayoutRect();
			Rect r=GetLocalRect();
			// The clip area is the local rect moved up one pixel, matching the upward shift of the
			// text in Draw.
			r.y-=1;
			ClipRect=r;
		}
		override protected void Draw(){
			Rect r=GetScreenRect();
			// With zero padding, the text starts one pixel left of and two pixels above the
			// element's screen rect.
			r.x+=paddingX-1;
			r.y+=paddingY-2;
			GUI.Label(r,title,style);
		}
	}
}
