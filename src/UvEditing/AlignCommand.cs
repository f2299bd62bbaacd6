/*
 * Shifts groups of control points so that each group's bounding box lines up with one side or one
 * centre line of a shared rectangle, and can move them back. Run works out one offset per group
 * from that group's bounds, moves every point in the group by it and records the offset for each
 * point. Execute replays those records negated, so it must follow Run.
 */
using Core;
using App.Widgets;
using System.Collections.Generic;
using UnityEngine;

namespace UvEditing
{
    public class AlignCommand : UvCommand
    {
        private List<List<ControlPoint>> objectPoints;
        /// <summary>
        /// Filled by Run. A point can be recorded only once, because Dictionary.Add throws on a
        /// repeated key, so groups must not share points.
        /// </summary>
        private Dictionary<ControlPoint, Vector2> movedPoints;
        private Rect rect;
        private DisplayMode align;

        public AlignCommand(List<List<ControlPoint>> objectPoints, Rect rect, DisplayMode align)
        {
            this.objectPoints = objectPoints;
            this.rect = rect;
            this.align = align;
        }

        public override IEnumerator<float> Run()
        {
            movedPoints = new Dictionary<ControlPoint, Vector2>();
            for (int index1 = objectPoints.Count - 1; index1 >= 0; --index1)
            {
                List<ControlPoint> points = objectPoints[index1];
                Rect? boundsRect = VertexPicking.GetVerticesBounds(points);
                // Groups without bounds are skipped and add nothing to movedPoints.
                if (boundsRect.HasValue)
                {
                    Vector2 difference = getDifference(rect, boundsRect.Value);
                    for (int index2 = points.Count - 1; index2 >= 0; --index2)
                    {
                        ControlPoint point = points[index2];
                        point.Move(difference);
                        movedPoints.Add(point, difference);
                    }
                }
            }
            // The result phase is 1 when at least one point moved and 0 otherwise.
            SetResult((EventPhase)(movedPoints.Count > 0 ? 1 : 0));
            return null;
        }

        public override void Execute()
        {
            foreach (KeyValuePair<ControlPoint, Vector2> KV in movedPoints)
            {
                KV.Key.Move(-KV.Value);
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2 | SelectionFlags.Value4;
        }

        /// <summary>
        /// Each mode sets only one axis and leaves the other at 0. Example for Value1: rect x 0,
        /// width 10 and bounds x 3, width 2 give 10 - 5 = 5, which moves the bounds' right edge
        /// from 5 to 10. For the same numbers Value4 gives 5 - 4 = 1, which matches the centres.
        /// </summary>
        private Vector2 getDifference(Rect rect, Rect boundRect)
        {
            Vector2 vector2 = new Vector2();
            switch (align)
            {
                case DisplayMode.Value0:
                    vector2.y = rect.height + rect.y - boundRect.height - boundRect.y;
                    break;
                case DisplayMode.Value2:
                    vector2.y = rect.y - boundRect.y;
                    break;
                case DisplayMode.Value3:
                    vector2.x = rect.x - boundRect.x;
                    break;
                case DisplayMode.Value1:
                    vector2.x = rect.x + rect.width - boundRect.x - boundRect.width;
                    break;
                case DisplayMode.Value5:
                    vector2.y = rect.y + rect.height / 2f - (boundRect.y + boundRect.height / 2f);
                    break;
                case DisplayMode.Value4:
                    vector2.x = rect.x + rect.width / 2f - (boundRect.x + boundRect.width / 2f);
                    break;
            }
            return vector2;
        }
    }
}
