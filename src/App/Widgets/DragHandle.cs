/*
 * A UI element that turns a left-button press, drag and release into StartDrag, Drag and EndDrag
 * events, each passing itself as sender. ProcessEvents routes each mouse event to one of three
 * private handlers. They share isDragging: a press inside the screen rect sets it, and a release
 * clears it, so Drag and EndDrag fire only after a StartDrag. While the pointer hovers or a drag
 * runs, the default cursor is swapped for the one given to the constructor.
 */
namespace App.Widgets {
	public class DragHandle:Core.UiElement {
		private Core.ButtonClickHandler
			startDragHandler
			,dragHandler
			,endDragHandler
			;
		private UnityEditor.MouseCursor
			targetMouseCursor
			;
		public bool
			isDragging=false
			;
		public event Core.ButtonClickHandler StartDrag {
			add {
				this.startDragHandler+=value;
			} remove {
				this.startDragHandler-=value;
			}
		}
		public event Core.ButtonClickHandler Drag {
			add {
				this.dragHandler+=value;
			} remove {
				this.dragHandler-=value;
			}
		}
		public event Core.ButtonClickHandler EndDrag {
			add {
				this.endDragHandler+=value;
			} remove {
				this.endDragHandler-=value;
			}
		}
		public DragHandle(UnityEditor.MouseCursor cursor):base() {
			this.targetMouseCursor=cursor;
		}
		private void mouseDownHandler() {
			// While a drag is running, or while EventState.Used is set, a new press is ignored.
			// Without this, a second press would fire StartDrag again.
			if(Core.UiElement.EventState.Used||this.isDragging) {
				return;
			}
			// Only the left button (index 0) can start a drag.
			if(Core.UiElement.EventState.Type!=UnityEngine.EventType.MouseDown||Core.UiElement.EventState.Button!=0) {
				return;
			}
			if(this.GetScreenRect().Contains(Core.Mouse.Position)) {
				this.isDragging=true;
				if(this.startDragHandler!=null) {
					this.startDragHandler(this);
				}
			}
		}
		private void mouseDragHandler() {
			if(Core.UiElement.EventState.Used) {
				return;
			}
			if(this.isDragging) {
				if(this.dragHandler!=null) {
					this.dragHandler(this);
				}
			}
		}
		private void mouseUpHandler() {
			// A release ends the drag whatever EventState.Used holds and whichever button is
			// released.
			if(this.isDragging) {
				this.isDragging=false;
				if(this.endDragHandler!=null) {
					this.endDragHandler(this);
				}
			}
		}
		protected override void ProcessEvents() {
			// Events still arrive while dragging with the pointer outside the hit rect, so a fast
			// drag is not lost when the pointer leaves the handle.
			if(!this.GetHitRect(true).Contains(Core.Mouse.Position)&&!this.isDragging) {
				return;
			}
			// Only the default arrow is replaced, so a cursor already set by another element this
			// pass is kept.
			if(Core.Mouse.CurrentCursor==UnityEditor.MouseCursor.Arrow) {
				Core.Mouse.CurrentCursor=this.targetMouseCursor;
			}
			switch(Core.UiElement.EventState.Type) {
			case UnityEngine.EventType.MouseDown:
				this.mouseDownHandler();
				break;
			case UnityEngine.EventType.MouseDrag:
				this.mouseDragHandler();
				break;
			case UnityEngine.EventType.MouseUp:
				this.mouseUpHandler();
				break;
			}
		}
	}
}
