/*
 * Wraps one FloatField2 child, passing the enabled state on to it and, after each layout, giving
 * it this element's actual size.
 */
using Core;

namespace App.Widgets
{
	/// <summary>
	/// Holder of one FloatField2 that fills it.
	/// </summary>
	public class FloatField:UiElement
	{
		private FloatField2 field;

		public FloatField():base(){
			field=new FloatField2();
			AddChild(field);
		}
		public FloatField2 GetField(){
			return field;
		}
		public void SetEnabled(bool p){
			Enabled=p;
			field.Enabled=p;
		}
		override protected void OnLayout(ElementBounds pBounds,ElementBounds pParentBounds){
			base.OnLayout(pBounds,pParentBounds);
			field.SetSize(Width.Actual,Height.Actual);
		}
	}
}
