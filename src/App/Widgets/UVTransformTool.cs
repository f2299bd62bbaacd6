/*
 * Hosts and draws a rectangular UV transform box as DragHandle children: a move handle covering
 * the whole box, four corner scale handles and four edge-midpoint rotate handles. Handle sizes are
 * divided by the editor zoom so they keep a constant on-screen size. OnLayout sizes the handles,
 * RefreshLayout places them, and DrawHandles draws their outlines and the connecting edges with GL
 * in the same local coordinates. A press on any handle raises TransformStarted with a move, scale
 * or rotate kind. The drag that follows is not followed here.
 */
namespace App.Widgets {
	public class UVTransformTool:Core.UiElement {
		private const float
			SCALE_CONTROL_SIZE=4f,
			ROTATE_CONTROL_SIZE=4f
			;
		private UVTransformTool.TransformHandler
			startTransform
			;
		private UvEditorView
			uvEditor
			;
		private UnityEngine.Color
			transformToolColor
			;
		private DragHandle
			moveDrag
			;
		private DragHandle[]
			scaleDrag
			,rotateDrag
			;
		public event UVTransformTool.TransformHandler TransformStarted {
			add {
				this.startTransform+=value;
			} remove {
				this.startTransform-=value;
			}
		}
		/// <summary>
		/// One move handle, then scale handles 0..3 and rotate handles 0..3. The index order must
		/// match RefreshLayout. Each handle only reports that a transform started, as the kind
		/// passed to TransformStarted.
		/// </summary>
		public UVTransformTool(UvEditorView editor):base() {
			this.uvEditor=editor;
			this.InitializeColor();
			this.moveDrag=(new DragHandle(UnityEditor.MouseCursor.MoveArrow));
			this.moveDrag.StartDrag+=(new Core.ButtonClickHandler(this.startMoveDragHandler));
			this.AddChild(this.moveDrag);
			this.scaleDrag=(new DragHandle[4]);
			for(int i=0;i<4;i++) {
				DragHandle handle=(new DragHandle(UnityEditor.MouseCursor.ScaleArrow));
				handle.StartDrag+=(new Core.ButtonClickHandler(this.startScaleDragHandler));
				this.AddChild(handle);
				this.scaleDrag[i]=handle;
			}
			this.rotateDrag=(new DragHandle[4]);
			for(int i=0;i<4;i++) {
				DragHandle handle=(new DragHandle(UnityEditor.MouseCursor.RotateArrow));
				handle.StartDrag+=(new Core.ButtonClickHandler(this.startRotateDragHandler));
				this.AddChild(handle);
				this.rotateDrag[i]=handle;
			}
		}
		public void InitializeColor() {
			// The setting string goes through FromHex, so it must parse as a base-16 number.
			// Calling this again updates the color used by later DrawHandles calls.
			this.transformToolColor=Core.ColorUtility.FromHex(Core.EditorSettings.Instance().GetSetting<string>(Core.SettingKey.Value79));
		}
		public void SetBoundsWithMinSize(float x,float y,float width,float height) {
			// The minimum is 24 screen pixels expressed in UV units. Example: at Zoom 2, minSize
			// is 12; a width of 8 grows by 4 to 12 and x moves left by 2, so the box grows evenly
			// about its centre.
			float minSize=24f/this.uvEditor.Zoom;
			if(width<minSize) {
				float widthDelta=minSize-width;
				width+=widthDelta;
				x-=widthDelta/2f;
			}
			if(height<minSize) {
				float heightDelta=minSize-height;
				height+=heightDelta;
				y-=heightDelta/2f;
			}
			this.SetPosition(x,y);
			this.SetSize(width,height);
		}
		protected override void OnLayout(Core.UiElement.ElementBounds oldBounds,Core.UiElement.ElementBounds newBounds) {
			base.OnLayout(oldBounds,newBounds);
			// The move handle spans the whole box, so a press anywhere inside it that misses a
			// smaller handle starts a move.
			this.moveDrag.SetSize(Width.Actual,Height.Actual);
			float inverseZoom=1f/this.uvEditor.Zoom;
			float size1=4f*inverseZoom;
			float size2=4f*inverseZoom;
			// Each handle is a square of side 2*size, which is 8/Zoom UV units or 8 screen pixels.
			// RefreshLayout and DrawHandles use the same half-size, so the hit area matches the
			// drawn outline.
			this.scaleDrag[0].SetSize(size1*2f,size1*2f);
			this.scaleDrag[1].SetSize(size1*2f,size1*2f);
			this.scaleDrag[2].SetSize(size1*2f,size1*2f);
			this.scaleDrag[3].SetSize(size1*2f,size1*2f);
			this.rotateDrag[0].SetSize(size2*2f,size2*2f);
			this.rotateDrag[1].SetSize(size2*2f,size2*2f);
			this.rotateDrag[2].SetSize(size2*2f,size2*2f);
			this.rotateDrag[3].SetSize(size2*2f,size2*2f);
		}
		protected override void RefreshLayout() {
			base.RefreshLayout();
			float inverseZoom=1f/this.uvEditor.Zoom;
			float size1=4f*inverseZoom;
			float size2=4f*inverseZoom;
			// Subtracting the half-size centres each handle on its point. Scale handles 0..3 run
			// top-left, top-right, bottom-right, bottom-left. Rotate handles 0..3 sit at the top,
			// bottom, right and left midpoints.
			this.scaleDrag[0].SetPosition(-size1,-size1);
			this.scaleDrag[1].SetPosition(Width.Actual-size1,-size1);
			this.scaleDrag[2].SetPosition(Width.Actual-size1,Height.Actual-size1);
			this.scaleDrag[3].SetPosition(-size1,Height.Actual-size1);
			this.rotateDrag[0].SetPosition(Width.Actual/2f-size2,-size2);
			this.rotateDrag[1].SetPosition(Width.Actual/2f-size2,Height.Actual-size2);
			this.rotateDrag[2].SetPosition(Width.Actual-size2,Height.Actual/2f-size2);
			this.rotateDrag[3].SetPosition(-size2,Height.Actual/2f-size2);
		}
		public void DrawHandles() {
			if(!this.Visible) {
				return;
			}
			UnityEngine.Rect bounds=this.GetLocalRect();
			// The y values are negated to turn the y-down local rect into y-up GL space. Example:
			// bounds (10,20,30,40) gives topLeft (10,-20), bottomRight (40,-60) and centre
			// (25,-40).
			UnityEngine.Vector2 topLeft=new UnityEngine.Vector2(bounds.x,-bounds.y);
			UnityEngine.Vector2 bottomRight=new UnityEngine.Vector2(bounds.x+bounds.width,-bounds.y-bounds.height);
			UnityEngine.Vector2 center=new UnityEngine.Vector2((topLeft.x+bottomRight.x)/2f,(topLeft.y+bottomRight.y)/2f);
			float inverseZoom=1f/this.uvEditor.Zoom;
			float scaleSize=4f*inverseZoom;
			float rotateSize=4f*inverseZoom;
			// Each call outlines a square of half-size `size` around one point, matching the
			// positions RefreshLayout gives the handle children.
			this.drawControl(topLeft.x,topLeft.y,topLeft.x,topLeft.y,scaleSize,inverseZoom);
			this.drawControl(bottomRight.x,topLeft.y,bottomRight.x,topLeft.y,scaleSize,inverseZoom);
			this.drawControl(bottomRight.x,bottomRight.y,bottomRight.x,bottomRight.y,scaleSize,inverseZoom);
			this.drawControl(topLeft.x,bottomRight.y,topLeft.x,bottomRight.y,scaleSize,inverseZoom);
			this.drawControl(center.x,topLeft.y,center.x,topLeft.y,rotateSize,inverseZoom);
			this.drawControl(bottomRight.x,center.y,bottomRight.x,center.y,rotateSize,inverseZoom);
			this.drawControl(center.x,bottomRight.y,center.x,bottomRight.y,rotateSize,inverseZoom);
			this.drawControl(topLeft.x,center.y,topLeft.x,center.y,rotateSize,inverseZoom);
			// Mode 1 is GL.LINES, so each vertex pair is one segment. The 16 vertices make 8
			// segments that fill the gaps between the controls along the four edges, each stopping
			// at a control's outline.
			UnityEngine.GL.Begin(1);
			UnityEngine.GL.Color(this.transformToolColor);
			UnityEngine.GL.Vertex3(topLeft.x+scaleSize,topLeft.y,0f);
			UnityEngine.GL.Vertex3(center.x-rotateSize,topLeft.y,0f);
			UnityEngine.GL.Vertex3(center.x+rotateSize,topLeft.y,0f);
			UnityEngine.GL.Vertex3(bottomRight.x-scaleSize,topLeft.y,0f);
			UnityEngine.GL.Vertex3(topLeft.x+scaleSize,bottomRight.y,0f);
			UnityEngine.GL.Vertex3(center.x-rotateSize,bottomRight.y,0f);
			UnityEngine.GL.Vertex3(center.x+rotateSize,bottomRight.y,0f);
			UnityEngine.GL.Vertex3(bottomRight.x-scaleSize,bottomRight.y,0f);
			// The right and left edges run downward, since y decreases below the top edge after
			// the flip.
			UnityEngine.GL.Vertex3(bottomRight.x,topLeft.y-scaleSize,0f);
			UnityEngine.GL.Vertex3(bottomRight.x,center.y+rotateSize,0f);
			UnityEngine.GL.Vertex3(bottomRight.x,center.y-rotateSize,0f);
			UnityEngine.GL.Vertex3(bottomRight.x,bottomRight.y+scaleSize,0f);
			UnityEngine.GL.Vertex3(topLeft.x,topLeft.y-scaleSize,0f);
			UnityEngine.GL.Vertex3(topLeft.x,center.y+rotateSize,0f);
			UnityEngine.GL.Vertex3(topLeft.x,center.y-rotateSize,0f);
			UnityEngine.GL.Vertex3(topLeft.x,bottomRight.y+scaleSize,0f);
			UnityEngine.GL.End();
		}
		private void drawControl(float x1,float y1,float x2,float y2,float size,float zoomFactor) {
			UvEditing.GLDrawing.DrawRectOutline(x1-size,y1-size,x2+size,y2+size,this.transformToolColor);
		}
		/// <summary>
		/// The sender is ignored, so all four scale handles, and likewise all four rotate handles,
		/// report the same kind.
		/// </summary>
		private void startMoveDragHandler(Core.UiElement sender) {
			if(this.startTransform!=null) {
				this.startTransform(Core.ViewKind.Value0);
			}
		}
		private void startScaleDragHandler(Core.UiElement sender) {
			if(this.startTransform!=null) {
				this.startTransform(Core.ViewKind.Value2);
			}
		}
		private void startRotateDragHandler(Core.UiElement sender) {
			if(this.startTransform!=null) {
				this.startTransform(Core.ViewKind.Value1);
			}
		}
		public delegate void TransformHandler(Core.ViewKind kind);
	}
}
