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
			// While a drag is running, or while EventState.ED is set, a new press is ignored.
			// Without this, a second press would fire StartDrag again.
			if(Core.UiElement.EventState.ED||this.isDragging) {
				return;
			}
			// Only a MouseDown whose Ee equals 0 can start a drag.
			if(Core.UiElement.EventState.Ed!=UnityEngine.EventType.MouseDown||Core.UiElement.EventState.Ee!=0) {
				return;
			}
			if(this.l().Contains(Core.Mouse.d)) {
				this.isDragging=true;
				if(this.startDragHandler!=null) {
					this.startDragHandler(this);
				}
			}
		}
		private void mouseDragHandler() {
			if(Core.UiElement.EventState.ED) {
				return;
			}
			if(this.isDragging) {
				if(this.dragHandler!=null) {
					this.dragHandler(this);
				}
			}
		}
		private void mouseUpHandler() {
			// Only a drag that began on this handle is ended. A stray mouse-up raises nothing.
			if(this.isDragging) {
				this.isDragging=false;
				if(this.endDragHandler!=null) {
					this.endDragHandler(this);
				}
			}
		}
		protected override void ProcessEvents() {
			// Events outside the bounds are ignored unless a drag is running, so a drag keeps
			// working after the pointer leaves the small handle.
			if(!this.a(true).Contains(Core.Mouse.d)&&!this.isDragging) {
				return;
			}
			// The cursor is only replaced while it is still the default arrow, so the first handle
			// that claims it keeps it for this pass.
			if(Core.UiElement.dv==UnityEditor.MouseCursor.Arrow) {
				Core.UiElement.dv=this.targetMouseCursor;
			}
			switch(Core.UiElement.EventState.Ed) {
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
