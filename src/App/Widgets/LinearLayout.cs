using UnityEngine;
using Core;

namespace App.Widgets
{
	/// <summary>
	/// Stacks its visible children in a row or a column with a fixed spacing. With fitContent the
	/// length follows the children; a layout with no length of its own does so too, unless it is
	/// centred, when it takes its parent's length and centres the children in it. centerAcross
	/// centres each child on the other axis, and a child with no size across spans the layout.
	/// </summary>
	public class LinearLayout:UiElement
	{
		private bool horizontal;
		private bool fitContent;
		private int spacing;
		private bool centered;
		private bool centerAcross;

		public LinearLayout(bool pHorizontal,bool pFitContent):this(pHorizontal,pFitContent,0){}
		public LinearLayout(bool pHorizontal,bool pFitContent,int pSpacing):this(pHorizontal,pFitContent,pSpacing,false){}
		public LinearLayout(bool pHorizontal,bool pFitContent,int pSpacing,bool pCentered):this(pHorizontal,pFitContent,pSpacing,pCentered,false){}
		public LinearLayout(bool pHorizontal,bool pFitContent,int pSpacing,bool pCentered,bool pCenterAcross):base(){
			horizontal=pHorizontal;
			fitContent=pFitContent;
			spacing=pSpacing;
			centered=pCentered;
			centerAcross=pCenterAcross;
		}
		private Dimension main(UiElement e){ return horizontal?e.Width:e.Height; }
		private Dimension across(UiElement e){ return horizontal?e.Height:e.Width; }
		private float contentLength(){
			float length=-spacing;
			foreach(UiElement child in GetChildren())if(child.Visible)length+=main(child).Actual+spacing;
			return Mathf.Max(0,length);
		}
		override protected void OnLayout(ElementBounds pBounds,ElementBounds pParentBounds){
			base.OnLayout(pBounds,pParentBounds);
			// Once the layout's own size across is known, a child with none of its own spans it.
			bool acrossKnown=across(this).Size>0||across(this).Alignment!=ElementAlignment.Fixed;
			foreach(UiElement child in GetChildren()){
				if(acrossKnown&&across(child).Size==0&&across(child).Alignment==ElementAlignment.Fixed)across(child).Alignment=ElementAlignment.Fill;
			}
			LayoutChildren();
			Dimension m=main(this);
			if(fitContent||(m.Size==0&&!centered))m.Actual=contentLength();
			else if(m.Size==0&&m.Alignment==ElementAlignment.Fixed)m.Actual=horizontal?pParentBounds.Width:pParentBounds.Height;
			Dimension a=across(this);
			if(a.Size==0&&a.Alignment==ElementAlignment.Fixed)a.Actual=ChildrenExtent(!horizontal);
		}
		override protected void RefreshLayout(){
			base.RefreshLayout();
			float position=centered?Mathf.Floor((main(this).Actual-contentLength())/2):0;
			foreach(UiElement child in GetChildren()){
				if(!child.Visible)continue;
				float side=centerAcross?Mathf.Floor((across(this).Actual-across(child).Actual)/2):(horizontal?child.GetY():child.GetX());
				if(horizontal)child.SetPosition(position,side);
				else child.SetPosition(side,position);
				position+=main(child).Actual+spacing;
			}
		}
	}
}
