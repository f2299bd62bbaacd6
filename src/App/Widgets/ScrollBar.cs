/*
 * Vertical scroll container for one content element set with SetContent. OnLayout measures the
 * content at full width. When the content is taller than the bar, it shows a thumb track on the
 * right edge, narrows and clips the content, and moves it up by currentPercent of the overflow.
 * ProcessEvents turns thumb drags, track clicks and wheel input into currentPercent, and the next
 * layout applies it. SetContent must be called before the first layout, as OnLayout reads content.
 */
using UnityEngine;
using UvEditing;

namespace App.Widgets
{
	public class ScrollBar:Core.UiElement
	{
		private Texture2D backgroundTexture;
		private Texture2D thumbTexture;
		private Texture2D thumbTagTexture;

		public ScrollBar():this(Core.ToolCommand.Value92,Core.ToolCommand.Value93,Core.ToolCommand.Value94){
		}
		public ScrollBar(Core.ToolCommand pBackgroundTexture,Core.ToolCommand pThumbTexture,Core.ToolCommand pThumbTagTexture):base(){
			backgroundTexture=Core.TextureCache.Instance().GetTexture(pBackgroundTexture);
			thumbTexture=Core.TextureCache.Instance().GetTexture(pThumbTexture);
			thumbTagTexture=Core.TextureCache.Instance().GetTexture(pThumbTagTexture);

			// The track is as wide as the thumb texture.
			thumbWidth=thumbTexture.width;
			currentPercent=0;
			lastContentHeight=0;
			isDrag=false;
			isScrollShow=false;

			// padding is split between top and bottom by integer halving, so an odd value puts the
			// extra pixel below.
			padding=2;
		}
		override public void Release(){
			backgroundTexture=null;
			thumbTexture=null;
			thumbTagTexture=null;
		}
		private Core.UiElement content;
		public void SetContent(Core.UiElement p){
			content=p;
			AddChild(p);
		}
		private int padding;
		public void SetPadding(int p){
			padding=p;
		}
		private float currentPercent;
		public void SetPercent(float p){
			currentPercent=p;
		}


		private bool isDrag;
		private float lastMousePosition;
		private bool isScrollShow;
		private float thumbWidth;
		/// <summary>
		/// Content height seen at the last layout. Draw sizes the thumb from it, and a change
		/// triggers a recalculation of currentPercent.
		/// </summary>
		private float lastContentHeight;
		override protected void ProcessEvents(){
			if(isScrollShow&&!EventState.Used){
				Rect backgroundRect=new Rect(GetX()+GetWidth()-thumbWidth,GetY(),thumbWidth,GetHeight());
				// Thumb height is the padded height squared over the content height; for example,
				// height 102, padding 2 and content 200 give 100*100/200 = 50. The thumb then
				// travels over 102-2-50 = 50 pixels.
				float thumbHeight=(GetHeight()-padding)*((GetHeight()-padding)/content.GetLocalRect().height);
				Rect thumbRect=new Rect(backgroundRect.x,
										backgroundRect.y+padding/2+currentPercent*(GetHeight()-padding-thumbHeight),
										thumbWidth,
										thumbHeight);
				Rect rect=GetScreenRect();
				float y;

				switch(EventState.Type){
					case EventType.mouseDown:
						if(ToScreen(thumbRect).Contains(Core.Mouse.Position)){
							isDrag=true;
							EventState.Use();
						}else if(ToScreen(backgroundRect).Contains(Core.Mouse.Position)){
							isDrag=true;
							y=Core.Mouse.Position.y;
							currentPercent=Mathf.Clamp01((y-rect.y)/GetHeight());
							thumbRect.y=backgroundRect.y+padding/2+currentPercent*(GetHeight()-padding-thumbHeight);
							EventState.Use();
						}
						// Records how far the press was from the thumb's centre, so a drag keeps
						// that grip offset.
						lastMousePosition=Core.Mouse.Position.y-thumbRect.y-thumbRect.height/2-rect.y+GetY();
						break;
					case EventType.ScrollWheel:
						if(GetScreenRect().Contains(Core.Mouse.Position)){
							// Each wheel unit moves 5 pixels of thumb travel; for example, delta 3
							// over a 50 pixel travel adds 0.3.
							currentPercent+=Event.current.delta.y*5/(GetHeight()-padding-thumbHeight);
							currentPercent=Mathf.Clamp01(currentPercent);
							EventState.Use();
						}
						break;
					case EventType.mouseDrag:
						if(isDrag){
							y=Core.Mouse.Position.y-thumbRect.height/2-lastMousePosition;
							currentPercent=Mathf.Clamp01((y-rect.y)/(GetHeight()-padding-thumbHeight));
							EventState.Use();
						}
						break;
					// A release or an Ignore event ends a drag that is in progress.
					case EventType.mouseUp:
					case EventType.Ignore:
						if(isDrag){
							isDrag=false;
							EventState.Use();
						}
						break;
					case EventType.MouseMove:
						break;
					case EventType.KeyDown:
						break;
					case EventType.KeyUp:
						break;
				}
			}
		}
		override protected void OnLayout(ElementBounds pPrevBoundSize,ElementBounds pCurrBoundSize){
			base.OnLayout(pPrevBoundSize,pCurrBoundSize);

			// The content is first sized to the full width so its natural height can be measured.
			content.Width.Size=Width.Actual;
			content.UpdateBounds();
			float currentContentHeight=content.Height.Actual;
			isScrollShow=Height.Actual<currentContentHeight;
			if(isScrollShow){
				if(lastContentHeight!=currentContentHeight){
					lastContentHeight=currentContentHeight;
					// When the content height changes, the fraction is recomputed from the
					// content's current offset, keeping it in place; for example, offset -49 with
					// height 102 and content 200 gives -49/-98 = 0.5.
					currentPercent=Mathf.Clamp01((content.GetY())/(GetHeight()-currentContentHeight));
				}
				// The offset is the fraction of the overflow; for example, 0.5*(102-200) = -49.
				content.SetY(Mathf.RoundToInt(currentPercent*(Height.Actual-currentContentHeight)));
				content.Width.Size=Width.Actual-thumbWidth;
				// An existing clip rect keeps its position and only takes the new size.
				if(!content.ClipRect.HasValue){
					content.ClipRect=new Rect(0,0,Width.Actual,Height.Actual);
				}else{
					Rect rect=(Rect)content.ClipRect;
					rect.width=Width.Actual;
					rect.height=Height.Actual;
					content.ClipRect=rect;
				}
			}else{
				// Content that fits is unclipped, reset to the top and given the full width.
				content.ClipRect=null;
				currentPercent=0;
				content.SetY(0);
				content.Width.Size=Width.Actual;

			}

		}
		override protected void Draw(){
			if(isScrollShow){
				Rect backgroundRect=new Rect(GetX()+GetWidth()-thumbWidth,GetY(),thumbWidth,GetHeight());
				DrawTexture(backgroundRect,backgroundTexture);
				float thumbHeight=(GetHeight()-padding)*((GetHeight()-padding)/lastContentHeight);
				Rect thumbRect=new Rect(backgroundRect.x,
										backgroundRect.y+padding/2+currentPercent*(GetHeight()-padding-thumbHeight),
										thumbWidth,
										thumbHeight);
				DrawTexture(thumbRect,thumbTexture);
				// The tag texture is centred on the thumb at its own size.
				DrawTexture(new Rect(
					backgroundRect.x+(backgroundRect.width-thumbTagTexture.width)/2,
					thumbRect.y+(thumbRect.height-thumbTagTexture.height)/2,
					thumbTagTexture.width,
					thumbTagTexture.height
				),thumbTagTexture);

			}
		}
	}
}
