/*
 * Computes a convex hull with a Graham scan. Points are sorted by polar angle around the lowest
 * point, and a stack then keeps only vertices where the path turns counter-clockwise. Orientation
 * comes from the sign of a cross product computed in double. ComputeHull sorts the caller's list
 * in place. The list it returns is the stack read from top to bottom, so the vertices run
 * clockwise in a y-up frame and end with the lowest point.
 */
namespace Core
{
    using System;
    using System.Collections.Generic;
    using App.Widgets;
    using UnityEngine;
    using Debug = UnityEngine.Debug;
    using Object = UnityEngine.Object;

    public class ConvexHull
    {
        private enum Turn
        {
            CLOCKWISE,
            COUNTER_CLOCKWISE,
            COLLINEAR
        }

        /// <summary>
        /// Orders points by angle from the lowest point, nearer first on equal angles. The lowest
        /// point has the minimum y, and the minimum x among ties, so every angle lies in [0, pi)
        /// and the lowest point itself (angle 0, distance 0) sorts first.
        /// </summary>
        private class PELTETRAPointComparer : IComparer<ControlPoint>
        {
            private ControlPoint lowest;

            public PELTETRAPointComparer(ControlPoint lowest)
            {
                this.lowest = lowest;
            }

            public int Compare(ControlPoint a,
                ControlPoint b)
            {
                double angleA = Math.Atan2((double) a.PosY - this.lowest.PosY, (double) a.PosX - this.lowest.PosX);
                double angleB = Math.Atan2((double) b.PosY - this.lowest.PosY, (double) b.PosX - this.lowest.PosX);
                if (angleA < angleB)
                {
                    return -1;
                }
                else if (angleA > angleB)
                {
                    return 1;
                }
                else
                {
                    double distanceA = Math.Sqrt(((double) this.lowest.PosX - a.PosX) * ((double) this.lowest.PosX - a.PosX) +
                                                 ((double) this.lowest.PosY - a.PosY) * ((double) this.lowest.PosY - a.PosY));
                    double distanceB = Math.Sqrt(((double) this.lowest.PosX - b.PosX) * ((double) this.lowest.PosX - b.PosX) +
                                                 ((double) this.lowest.PosY - b.PosY) * ((double) this.lowest.PosY - b.PosY));
                    // Equal distances return 1, never 0, so duplicate points are never reported as
                    // equal.
                    if (distanceA < distanceB) return -1;
                    else return 1;
                }
            }
        }

        public static List<ControlPoint> ComputeHull(List<ControlPoint> points)
        {
            // Fewer than three points come back as the same list, unsorted.
            if (points.Count < 3)
            {
                return points;
            }
            else
            {
                points.Sort(new PELTETRAPointComparer(ConvexHull.getLowestPoint(points)));
                Stack<ControlPoint> stack = new Stack<ControlPoint>();
                stack.Push(points[0]);
                stack.Push(points[1]);
                for (int i = 2; i < points.Count; i++)
                {
                    ControlPoint next = points[i];
                    ControlPoint top = stack.Pop();
                    ControlPoint peek = stack.Peek();
                    // Turn from the point below the top, through the top, to the candidate.
                    switch (getTurn(peek, top, next))
                    {
                        case ConvexHull.Turn.COUNTER_CLOCKWISE:
                            stack.Push(top);
                            stack.Push(next);
                            break;
                        // A clockwise turn drops the top, and i-- retries the same candidate
                        // against the new top.
                        case ConvexHull.Turn.CLOCKWISE:
                            i--;
                            break;
                        // Collinear: the middle point is dropped and the farther one kept, so
                        // straight runs leave no interior vertices.
                        case ConvexHull.Turn.COLLINEAR:
                            stack.Push(next);
                            break;
                    }
                }

                return new List<ControlPoint>(stack);
            }
        }

        /// <summary>
        /// True for up to two points; otherwise every point must be collinear with the first two.
        /// </summary>
        private static bool areAllCollinear(List<ControlPoint> points)
        {
            if (points.Count <= 2)
            {
                return true;
            }
            else
            {
                ControlPoint a = points[0];
                ControlPoint b = points[1];
                for (int i = 2; i < points.Count; i++)
                {
                    ControlPoint c = points[i];
                    if (ConvexHull.getTurn(a, b, c) != ConvexHull.Turn.COLLINEAR)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Minimum y, with ties broken by minimum x; reads points[0] first, so the list must not be
        /// empty.
        /// </summary>
        private static ControlPoint getLowestPoint(List<ControlPoint> points)
        {
            ControlPoint lowest = points[0];
            for (int i = 1; i < points.Count; i++)
            {
                ControlPoint next = points[i];
                if (next.PosY < lowest.PosY || (next.PosY == lowest.PosY && next.PosX < lowest.PosX))
                {
                    lowest = next;
                }
            }

            return lowest;
        }

        private static Turn getTurn(ControlPoint a,
            ControlPoint b,
            ControlPoint c)
        {
            // Cross product of (b - a) and (c - a): a (0,0), b (1,0), c (0,1) gives 1, a
            // counter-clockwise turn when y points up.
            double val = (b.PosX - (double) a.PosX) * (c.PosY - (double) a.PosY) -
                         (b.PosY - (double) a.PosY) * (c.PosX - (double) a.PosX);
            if (val > 0) return Turn.COUNTER_CLOCKWISE;
            else if (val < 0) return Turn.CLOCKWISE;
            else return Turn.COLLINEAR;
        }
    }
}
