/*
 * Tracks a drag-selection rectangle: the constructor fixes the anchor point and mode, and each
 * UpdateEnd moves the opposite corner and marks the selection active.
 */
using UnityEngine;

namespace UvEditing
{
	public class RectSelection
	{
		private SelectOperation type;
		private Vector2 startRectPosition;
		private Vector2 endRectPosition;
		private Rect selectRect = new Rect();
		private bool active = false;

		public RectSelection(Vector2 selectPosition, SelectOperation type)
		{
			this.type = type;
			startRectPosition = endRectPosition = selectPosition;
			selectRect.Set(selectPosition.x, selectPosition.y, 0f, 0f);
		}

		public void UpdateEnd(Vector2 selectPosition)
		{
			active = true;
			endRectPosition = selectPosition;
			// Rebuilds the rectangle from the smaller coordinates and absolute sizes: start (5, 8)
			// and end (2, 10) give x 2, y 8, width 3, height 2.
			selectRect.Set(startRectPosition.x < selectPosition.x ? startRectPosition.x : selectPosition.x, startRectPosition.y < selectPosition.y ? startRectPosition.y : selectPosition.y, Mathf.Abs(startRectPosition.x - selectPosition.x), Mathf.Abs(startRectPosition.y - selectPosition.y));
		}

		public SelectOperation GetMode()
		{
			return type;
		}

		public Vector2 GetStartPosition()
		{
			return startRectPosition;
		}

		public Vector2 GetEndPosition()
		{
			return endRectPosition;
		}

		public Rect GetRect()
		{
			return selectRect;
		}

		public bool IsActive()
		{
			return active;
		}
	}
}
