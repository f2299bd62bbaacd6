using UnityEngine;
using Core;

namespace App.Widgets
{
	/// <summary>
	/// Clickable element: it tracks hover and press, and a press and release that both land on it
	/// count as a click, which Deselect passes to the click handlers.
	/// </summary>
	public class ToggleBase:UiElement
	{
		private ButtonClickHandler clickHandler;

		public bool IsOver{get;set;}
		public bool IsDown{get;set;}

		public ToggleBase():base(){}

		public void AddClickHandler(ButtonClickHandler p){
			clickHandler+=p;
		}
		override public void Release(){
			base.Release();
			clickHandler=null;
		}
		virtual protected void Deselect(){
			if(clickHandler!=null)clickHandler(this);
		}
		override protected void ProcessEvents(){
			bool over=GetHitRect(true).Contains(Mouse.Position);
			switch(EventState.Type){
				case EventType.MouseMove:
					IsOver=over;
					break;
				case EventType.MouseDown:
					if(over&&!EventState.Used){
						IsDown=true;
						EventState.Use();
					}
					break;
				case EventType.MouseUp:
					if(over&&IsDown){
						EventState.Use();
						if(Enabled)Deselect();
					}
					IsDown=false;
					break;
			}
		}
	}
}
