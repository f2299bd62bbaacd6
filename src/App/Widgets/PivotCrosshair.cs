/*
 * Draws a pivot marker in the UV editor view and reports mouse presses near it. Draw emits
 * immediate-mode GL geometry around the element's local position, scaled by the inverse of the
 * editor's zoom so the marker keeps a fixed on-screen size. ProcessEvents tests unused mouse-down
 * events against a padded hit rectangle and invokes every registered handler. The colour is read
 * from settings at construction and again each time RefreshColor is called.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using Core;
using ColorUtility = Core.ColorUtility;

namespace App.Widgets
{
    public class PivotCrosshair : UiElement
    {
        /// <summary>
        /// Multicast delegate built by AddMouseDownHandler and RemoveMouseDownHandler; it is null
        /// until a handler is added, which ProcessEvents checks before invoking it.
        /// </summary>
        private ButtonClickHandler mouseDownHandler;

        /// <summary>
        /// Half sizes are in screen pixels and Draw divides them by zoom; DRAG_HALF_SIZE also pads
        /// the hit rectangle in ProcessEvents.
        /// </summary>
        private const float DRAG_HALF_SIZE = 6.0f;
        private const float CENTER_HALF_SIZE = 2.5f;
        private const float TARGET_HALF_SIZE = 18f;
        private const float LINE_HALF_SIZE = 0.5f;

        private Color pivotPointColor;

        private UvEditorView uvEditor;

        public void AddMouseDownHandler(ButtonClickHandler value)
        {
            mouseDownHandler += value;
        }

        public void RemoveMouseDownHandler(ButtonClickHandler value)
        {
            mouseDownHandler -= value;
        }

        public PivotCrosshair(UvEditorView uvEditor)
        {
            this.uvEditor = uvEditor;
            RefreshColor();
        }

        public void RefreshColor()
        {
            pivotPointColor = ColorUtility.FromHex(EditorSettings.Instance().GetSetting<string>(SettingKey.Value78));
        }

        protected override void ProcessEvents()
        {
            if (!EventState.Used && EventState.Type == EventType.MouseDown && Enabled)
            {
                Rect dragRect = GetHitRect(true);

                // Grows the hit rect by 6 px on every side, so a 10x10 rect becomes 22x22 and
                // presses just outside the drawn square still count.
                dragRect.x -= DRAG_HALF_SIZE;
                dragRect.y -= DRAG_HALF_SIZE;
                dragRect.width += DRAG_HALF_SIZE * 2f;
                dragRect.height += DRAG_HALF_SIZE * 2f;

                if (dragRect.Contains(Mouse.Position))
                {
                    if (mouseDownHandler != null)
                    {
                        mouseDownHandler(this);
                    }
                }
            }
        }

        public void Draw()
        {
            if (!Visible)
                return;

            // Inverse zoom turns pixel half sizes into view units: at zoom 2, w is 0.5 and the 18
            // px arms span 9 units, so the marker keeps its on-screen size at any zoom.
            float w = 1 / this.uvEditor.Zoom;

            float drag_size = DRAG_HALF_SIZE * w;
            float center_size = CENTER_HALF_SIZE * w;
            float target_size = TARGET_HALF_SIZE * w;

            Rect m = GetLocalRect();

            // The position already holds x stretched by the view's aspect scale; y is negated to
            // flip from GUI's downward y to the view's upward y.
            m.y *= -1;

            // Filled centre square with a 2.5 px half size, drawn as one quad of four vertices.
            GL.Begin(GL.QUADS);
            GL.Color(pivotPointColor);

            GL.Vertex3(m.x - center_size, m.y - center_size, 0);
            GL.Vertex3(m.x + center_size, m.y - center_size, 0);
            GL.Vertex3(m.x + center_size, m.y + center_size, 0);
            GL.Vertex3(m.x - center_size, m.y + center_size, 0);

            GL.End();

            // Each vertex pair is one segment: four arms run from the centre square's edge out to
            // the target size, then four segments outline the drag square.
            GL.Begin(GL.LINES);
            GL.Color(pivotPointColor);

            GL.Vertex3(m.x, m.y - center_size, 0);
            GL.Vertex3(m.x, m.y - target_size, 0);

            GL.Vertex3(m.x, m.y + center_size, 0);
            GL.Vertex3(m.x, m.y + target_size, 0);

            GL.Vertex3(m.x + center_size, m.y, 0);
            GL.Vertex3(m.x + target_size, m.y, 0);

            GL.Vertex3(m.x - center_size, m.y, 0);
            GL.Vertex3(m.x - target_size, m.y, 0);

            GL.Vertex3(m.x - drag_size, m.y - drag_size, 0);
            GL.Vertex3(m.x + drag_size, m.y - drag_size, 0);

            GL.Vertex3(m.x + drag_size, m.y - drag_size, 0);
            GL.Vertex3(m.x + drag_size, m.y + drag_size, 0);

            GL.Vertex3(m.x + drag_size, m.y + drag_size, 0);
            GL.Vertex3(m.x - drag_size, m.y + drag_size, 0);

            GL.Vertex3(m.x - drag_size, m.y + drag_size, 0);
            GL.Vertex3(m.x - drag_size, m.y - drag_size, 0);

            GL.End();
        }
    }
}
