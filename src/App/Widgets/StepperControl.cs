/*
 * Numeric field with up and down arrow buttons on its right that add or subtract a fixed step.
 * OnLayout makes room for the arrows by laying out the base field in a narrower bound.
 */
using UnityEngine;
using UvEditing;

namespace App.Widgets
{
	public class StepperControl:FloatField
	{
		public StepperControl(float pStep):base(){
			step=pStep;
			arrowUp=new IconButton(Core.ToolCommand.Value124);
			arrowUp.AddClickHandler(new Core.ButtonClickHandler(arrowUpClickHandler));
			AddChild(arrowUp);
			arrowDown=new IconButton(Core.ToolCommand.Value123);
			arrowDown.AddClickHandler(new Core.ButtonClickHandler(arrowDownClickHandler));
			// The down arrow sits directly below the up arrow.
			arrowDown.SetY(arrowUp.Height.Size);
			AddChild(arrowDown);
		}
		private IconButton arrowUp;
		private IconButton arrowDown;
		private float step;
		override protected void OnLayout(ElementBounds pPrevBoundSize,ElementBounds pCurrBoundSize){
			// tHeight holds the previous bound's width, which is restored to Width.Actual after
			// the base layout.
			float tHeight=pPrevBoundSize.Width;
			ElementBounds p=new ElementBounds();
			// The field area is narrowed by one pixel less than an arrow's width, so field and
			// arrows overlap by a pixel; for example, width 80 with 16 pixel arrows gives 65, and
			// the arrows start at 64.
			p.Width=Width.Size-arrowUp.Width.Size+1;
			p.Height=pPrevBoundSize.Height;
			base.OnLayout(p,pCurrBoundSize);
			Width.Actual=tHeight;

			arrowUp.SetX(p.Width-1);
			arrowDown.SetX(p.Width-1);
		}
		private void arrowUpClickHandler(Core.UiElement sender){
			// SetValue is followed by RaiseValueChanged so handlers hear of arrow steps as well as
			// typed values.
			this.GetField().SetValue(this.GetField().GetValue()+step);
			this.GetField().RaiseValueChanged();
		}
		private void arrowDownClickHandler(Core.UiElement sender){
			this.GetField().SetValue(this.GetField().GetValue()-step);
			this.GetField().RaiseValueChanged();
		}
	}
}
