using System; using System.Collections.Generic;
using UnityEngine; using UnityEditor; using System.IO;
namespace Core {
    public class Mouse {
        public static Vector2 DragPosition;
        public static MouseCursor CurrentCursor;
        /// <summary>
        /// The mouse position in the window, from the current GUI event.
        /// </summary>
        public static Vector2 Position { get { return Event.current.mousePosition; } }
        /// <summary>
        /// Offsets the stored point by the margin, right and up in GUI space. With a margin of 5,
        /// (100,200) becomes (105,195).
        /// </summary>
        public static void SetDragPosition(Vector2 position) { DragPosition = position;
            DragPosition.x += UiElement.Margin;
            DragPosition.y -= UiElement.Margin;
        }
        /// <summary>
        /// Sets the mouse cursor on scene.
        /// </summary>
        /// <param name="cursor">Cursor.</param>
        public static void SetCursor(MouseCursor cursor) { CurrentCursor = cursor; }
} }
