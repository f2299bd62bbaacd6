/*
 * Finds the minimum-area rectangle enclosing a convex hull by rotating calipers. Four CaliperLine
 * objects start at the hull's extreme vertices, lying along the sides of the axis-aligned box.
 * They are turned together by the smallest angle that any of them needs to reach its next edge,
 * and each position yields a candidate rectangle from their pairwise intersections. After half a
 * turn, the smallest candidate is reduced to a Rect whose width is its longer side, plus a
 * rotation angle in degrees.
 */
namespace Core
{
    using System.Collections.Generic;
    using App.Widgets;
    using UnityEditor;
    using UnityEngine;
    using Object = UnityEngine.Object;

    public class MinAreaRectFinder
    {
        private enum PELTETRACorner
        {
            RIGHT,
            TOP,
            LEFT,
            BOTTOM
        }

        /// <summary>
        /// Four corners in cyclic order. getPoint wraps any index into 0..3, so -1 gives points[3]
        /// and 5 gives points[1].
        /// </summary>
        private class PELTETRABoundRect
        {
            public Vector2[] points;

            public PELTETRABoundRect(Vector2 p1,
                Vector2 p2,
                Vector2 p3,
                Vector2 p4)
            {
                this.points = new Vector2[4];
                this.points[0] = p1;
                this.points[1] = p2;
                this.points[2] = p3;
                this.points[3] = p4;
            }

            public Vector2 getPoint(int id)
            {
                id = id % 4;
                if (id < 0) return this.points[4 + id];
                else return this.points[id];
            }
        }

        public class Coordinates
        {
            public float Coord1;
            public float Coord2;
            public float Coord3;
            public float Coord4;
            public float Coord5;
            public float Coord6;

            public Coordinates(float coord1, float coord2, float coord3, float coord4, float coord5, float coord6)
            {
                this.Coord1 = coord1;
                this.Coord2 = coord2;
                this.Coord3 = coord3;
                this.Coord4 = coord4;
                this.Coord5 = coord5;
                this.Coord6 = coord6;
            }
        }

        public static void FindMinAreaRect(List<ControlPoint> convexHull, out Rect rect, out float angle)
        {
            List<PELTETRABoundRect> boundRects = new List<PELTETRABoundRect>();
            // Start angles 270, 180, 90 and 0 point the calipers down, left, up and right along
            // the box sides. Rotate lowers these angles, so all four turn clockwise and step
            // through the hull in index order, matching the clockwise order ComputeHull returns.
            CaliperLine right = new CaliperLine(convexHull, MinAreaRectFinder.getIndex(convexHull, PELTETRACorner.RIGHT), 270);
            CaliperLine bottom = new CaliperLine(convexHull, MinAreaRectFinder.getIndex(convexHull, PELTETRACorner.BOTTOM), 180);
            CaliperLine left = new CaliperLine(convexHull, MinAreaRectFinder.getIndex(convexHull, PELTETRACorner.LEFT), 90);
            CaliperLine top = new CaliperLine(convexHull, MinAreaRectFinder.getIndex(convexHull, PELTETRACorner.TOP), 0);
            float totalAngle = 0;
            PELTETRABoundRect boundRect;
            float theta;
            while (true)
            {
                // Corners are right with bottom, bottom with left, left with top and top with
                // right, so points 1 and 3 both neighbour point 0.
                boundRects.Add(new PELTETRABoundRect(right.Intersect(bottom), bottom.Intersect(left), left.Intersect(top), top.Intersect(right)));
                // All four turn by the same angle, so they stay 90 degrees apart while at least
                // one comes to lie along its next edge.
                theta = MinAreaRectFinder.getSmallestTheta(right, bottom, left, top);
                right.Rotate(theta);
                bottom.Rotate(theta);
                left.Rotate(theta);
                top.Rotate(theta);
                totalAngle += theta;
                // Stops once the total turn reaches 180 degrees; a step of 0 advances a caliper
                // without adding to the total.
                if (totalAngle >= 180) break;
            }

            PELTETRABoundRect best = null;
            float bestArea = float.MaxValue;
            for (int index = 0; index < boundRects.Count; index++)
            {
                boundRect = boundRects[index];
                // best == null makes the first candidate win whatever its area.
                float area = getArea(boundRect);
                if (best == null || area < bestArea)
                {
                    best = boundRect;
                    bestArea = area;
                }
            }

            Vector2 corner = best.getPoint(0);
            int cornerIndex = 0;
            // Picks the corner with the smallest x, and on near-equal x the higher one.
            for (int index = 1; index < 4; index++)
            {
                Vector2 point = best.getPoint(index);
                if (corner.x > point.x || (Mathf.Approximately(corner.x, point.x) && corner.y < point.y))
                {
                    corner = point;
                    cornerIndex = index;
                }
            }

            Vector2 previousEdge = best.getPoint(cornerIndex - 1) - best.getPoint(cornerIndex);
            Vector2 nextEdge = best.getPoint(cornerIndex + 1) - best.getPoint(cornerIndex);
            float previousLength = previousEdge.magnitude;
            float nextLength = nextEdge.magnitude;
            Vector2 direction;
            float length, breadth;
            Vector2 origin;
            // The longer side becomes the direction and the Rect width, and the shorter side
            // becomes its height. origin is the far end of the shorter side.
            if (previousLength > nextLength)
            {
                direction = previousEdge.normalized;
                length = previousLength;
                breadth = nextLength;
                origin = best.getPoint(cornerIndex + 1);
            }
            else
            {
                direction = nextEdge.normalized;
                length = nextLength;
                breadth = previousLength;
                origin = best.getPoint(cornerIndex - 1);
            }

            // Vector2.Angle is unsigned, 0 to 180 degrees. When the long side points up or level
            // from the corner, the angle is negated and the Rect starts at the corner; otherwise
            // it starts at origin.
            angle = Vector2.Angle(direction, Vector2.right);
            if (direction.y >= 0)
            {
                angle = angle * -1;
                rect = new Rect(corner.x, corner.y, length, breadth);
            }
            else
            {
                rect = new Rect(origin.x, origin.y, length, breadth);
            }
        }

        private static float getArea(PELTETRABoundRect rectangle)
        {
            // The edges from point 0 to points 1 and 3 meet at a right angle, so the product of
            // their lengths is the area.
            return (rectangle.points[1] - rectangle.points[0]).magnitude *
                   (rectangle.points[3] - rectangle.points[0]).magnitude;
        }

        private static float getSmallestTheta(CaliperLine first,
            CaliperLine second,
            CaliperLine third,
            CaliperLine fourth)
        {
            // Step size for all four calipers: the smallest angle any of them must turn to reach
            // its next edge.
            return Mathf.Min(Mathf.Min(Mathf.Min(first.GetRemainingAngle(), second.GetRemainingAngle()), third.GetRemainingAngle()), fourth.GetRemainingAngle());
        }

        /// <summary>
        /// Index of the extreme hull vertex for a corner, with ties broken toward the next extreme:
        /// RIGHT takes max x then max y, TOP max y then min x, LEFT min x then min y, and BOTTOM
        /// min y then max x. Strict comparisons keep the first of exact duplicates, and between
        /// (3,1) and (3,4) RIGHT picks (3,4).
        /// </summary>
        private static int getIndex(List<ControlPoint> convexHull, PELTETRACorner corner)
        {
            int index = 0;
            ControlPoint hullA = convexHull[index];
            for (int next = 1; next < convexHull.Count; next++)
            {
                ControlPoint hullB = convexHull[next];
                bool better = false;
                switch (corner)
                {
                    case PELTETRACorner.RIGHT:
                        better = hullB.PosX > hullA.PosX || (hullB.PosX == hullA.PosX && hullB.PosY > hullA.PosY);
                        break;
                    case PELTETRACorner.TOP:
                        better = hullB.PosY > hullA.PosY || (hullB.PosY == hullA.PosY && hullB.PosX < hullA.PosX);
                        break;
                    case PELTETRACorner.LEFT:
                        better = hullB.PosX < hullA.PosX || (hullB.PosX == hullA.PosX && hullB.PosY < hullA.PosY);
                        break;
                    case PELTETRACorner.BOTTOM:
                        better = hullB.PosY < hullA.PosY || (hullB.PosY == hullA.PosY && hullB.PosX > hullA.PosX);
                        break;
                }

                if (better)
                {
                    index = next;
                    hullA = hullB;
                }
            }

            return index;
        }
    }
}
