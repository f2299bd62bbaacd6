/*
 * Single-line editor for a float value, drawn as an editor text field while enabled and as a plain
 * label otherwise. Typed text stays in targetStringValue and only becomes the value when apply
 * runs. apply runs on a mouse press outside the field, on Return, or from OnFocusChanged while the
 * field still holds focus. It parses and clamps the text, rewrites it in the set format and
 * notifies handlers added with AddValueChanged. SetValue changes the value without notifying.
 */
using UnityEngine;
using UnityEditor;
using UvEditing;

namespace App.Widgets{
	public class FloatField2:ToggleBase{
		private Core.ButtonClickHandler valueChangedHandler;

		private static Color defaultColor=new Color(0.6f,0.6f,0.6f);
		private static int defaultSize=11;

		private GUIStyle style;

		public FloatField2():base(){
			style=new GUIStyle();
			style.fontSize=defaultSize;
			style.normal.textColor=defaultColor;
		}
		public void AddValueChanged(Core.ButtonClickHandler p){
			valueChangedHandler+=p;
		}
		public void RemoveValueChanged(Core.ButtonClickHandler p){
			valueChangedHandler-=p;
		}
		override public void Release(){
			base.Release();
			valueChangedHandler=null;
		}
		/// <summary>
		/// Text shown and edited in the field. It is null until SetValue or apply first fills it,
		/// which makes the next SetValue rebuild it even for an unchanged value.
		/// </summary>
		private string targetStringValue;
		private float currentValue=0;
		/// <summary>
		/// Starts as NaN, so a disabled field shows empty text until a value is set or the field is
		/// clicked while enabled.
		/// </summary>
		private float targetValue=float.NaN;
		private string format="F5";
		private float minValue=float.MinValue;
		private float maxValue=float.MaxValue;
		private bool focused=false;
		public float GetValue(){
			return currentValue;
		}
		/// <summary>
		/// Clamps to the min and max set beforehand; setting the range later does not re-clamp the
		/// stored value.
		/// </summary>
		public void SetValue(float p){
			p=Mathf.Clamp(p,minValue,maxValue);
			if(p!=currentValue||targetStringValue==null){
				targetValue=currentValue=p;
				targetStringValue=float.IsNaN(targetValue)?"":targetValue.ToString(format);
			}
		}
		public void SetControlName(string p){
			ControlName=p;
		}
		public void SetFormat(string p){
			format=p;
		}
		public void SetMinValue(float p){
			minValue=p;
		}
		public void SetMaxValue(float p){
			maxValue=p;
		}
		public float GetFontSize(){
			return style.fontSize;
		}
		public bool IsFocused(){
			return Enabled&&focused;
		}
		public void RaiseValueChanged(){
			if(valueChangedHandler!=null)valueChangedHandler(this);
		}
		/// <summary>
		/// A press inside takes keyboard focus only if the field does not already have it, so
		/// clicks while editing reach the text field. A press elsewhere, or Return, while focused
		/// commits the text.
		/// </summary>
		override protected void ProcessEvents(){
			if(Enabled){
				if(EventState.Type==EventType.MouseDown){
					if(GetScreenRect().Contains(Core.Mouse.Position)){
						if(EventState.FocusedControl!=ControlName){
							targetValue=currentValue;
							focused=true;
							GUI.FocusControl(ControlName);
							EventState.Used=true;
						}
					}else{
						if(EventState.FocusedControl==ControlName){
							apply();
						}
					}
				}else if(EventState.Type==EventType.KeyUp&&EventState.Current.keyCode==KeyCode.Return){
					if(EventState.FocusedControl==ControlName){
						EventState.Used=true;
						apply();
					}
				}

			}
		}
		override protected void LayoutRect(){
			base.LayoutRect();
			ClipRect=new Rect(GetLocalRect());
		}
		override protected void Draw(){
			Rect r=GetScreenRect();

			// Alpha is copied into the text colour on every draw so fading the element fades its
			// text.
			Color c=style.normal.textColor;
			c.a=Alpha;
			style.normal.textColor=c;

			// The control name lets GUI.FocusControl and the focus checks in ProcessEvents find
			// this text field.
			GUI.SetNextControlName(ControlName);

			if(Enabled){
				targetStringValue=EditorGUI.TextField(r,targetStringValue,style);
			}else{
				// The label shows currentValue, but the NaN check uses targetValue, which is only
				// NaN before any value was set.
				GUI.Label(r,float.IsNaN(targetValue)?"":currentValue.ToString(format),style);
			}
		}
		/// <summary>
		/// Commits when a focus change is reported while the GUI focus still names this field.
		/// </summary>
		override public void OnFocusChanged(bool p){
			base.OnFocusChanged(p);
			if(GUI.GetNameOfFocusedControl()==ControlName)apply();
		}
		/// <summary>
		/// Commits the edited text. Example with range 0 to 1 and format F5: "2.5" parses and
		/// clamps to 1, the text becomes "1.00000" and handlers are raised. Unparsable text such as
		/// "abc" restores the text of the previous value and raises nothing.
		/// </summary>
		private void apply(){
			focused=false;
			GUI.FocusControl(null);
			float f;
			bool hasValue=float.TryParse(targetStringValue,out f);
			if(hasValue){
				targetValue=currentValue=Mathf.Clamp(f,minValue,maxValue);	
			}else{
				targetValue=currentValue;
			}
			targetStringValue=float.IsNaN(targetValue)?"":targetValue.ToString(format);
			if(hasValue){
				RaiseValueChanged();
			}
			Invalidate();
		}


	}
}
