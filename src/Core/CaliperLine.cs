/*
 * Models one rotating caliper: a line through a convex-hull vertex at an angle in degrees, which
 * MinAreaRectFinder turns in step with three others. Rotate subtracts its argument from the angle,
 * wraps the result into [0, 360), and moves the line to the next hull vertex when it has turned
 * exactly as far as the edge leaving its vertex. Intersect returns the corner where two calipers
 * meet.
 */
namespace Core
{
    using App.Widgets;
    using System;
    using UnityEngine;
    using Debug = UnityEngine.Debug;

    public class CaliperLine
    {
        private System.Collections.Generic.List<ControlPoint> convexHull;
        private int pointIndex;
        private float currentAngle;

        public CaliperLine(System.Collections.Generic.List<ControlPoint> convexHull, int pointIndex, float currentAngle)
        {
            this.convexHull = convexHull;
            this.pointIndex = pointIndex;
            this.currentAngle = currentAngle;
        }

        public float GetAngle()
        {
            return this.currentAngle;
        }

        /// <summary>
        /// Direction of the edge from this vertex to the next, with the last vertex wrapping to
        /// index 0, mapped from Atan2's range into [0, 360). An edge pointing straight down gives
        /// -90, which is returned as 270.
        /// </summary>
        public float GetEdgeAngle()
        {
            ControlPoint current = this.convexHull[this.pointIndex];
            ControlPoint next = this.convexHull[(this.pointIndex + 1) % this.convexHull.Count];
            float edgeAngle = Mathf.Atan2(next.PosY - current.PosY, next.PosX - current.PosX) * 180 / ((float)Math.PI);
            return edgeAngle < 0 ? 360 + edgeAngle : edgeAngle;
        }

        /// <summary>
        /// How far the caliper must turn clockwise to lie along its edge, in [0, 360): angle 0
        /// against edge 315 gives -315, then 45.
        /// </summary>
        public float GetRemainingAngle()
        {
            float edgeAngle = this.GetEdgeAngle();
            return this.currentAngle - edgeAngle < 0 ? 360 + (this.currentAngle - edgeAngle) : this.currentAngle - edgeAngle;
        }

        /// <summary>
        /// Treats other as perpendicular: for a vertical or horizontal line, the missing coordinate
        /// is copied from the other caliper's vertex instead of being derived from a slope.
        /// </summary>
        public Vector2 Intersect(CaliperLine other)
        {
            Vector2 point = new Vector2();
            if (this.IsVertical())
            {
                point.x = this.convexHull[this.pointIndex].PosX;
                point.y = this.convexHull[other.pointIndex].PosY;
            }
            else if (this.IsHorizontal())
            {
                point.x = this.convexHull[other.pointIndex].PosX;
                point.y = this.convexHull[this.pointIndex].PosY;
            }
            else
            {
                // Solves m1 x + b1 = m2 x + b2, giving x = (b2 - b1) / (m1 - m2).
                point.x = (other.GetIntercept() - this.GetIntercept()) / (this.GetSlope() - other.GetSlope());
                point.y = this.GetSlope() * point.x + this.GetIntercept();
            }

            return point;
        }

        public float GetSlope()
        {
            return Mathf.Tan(Mathf.Deg2Rad * this.currentAngle);
        }

        public float GetIntercept()
        {
            ControlPoint current = this.convexHull[this.pointIndex];
            return current.PosY - this.GetSlope() * current.PosX;
        }

        /// <summary>
        /// Lines within 0.1 degree of an axis go to the coordinate-copy branches of Intersect,
        /// because tan near 90 or 270 is huge.
        /// </summary>
        public bool IsHorizontal()
        {
            return Mathf.Abs(this.currentAngle) < 0.1f || Mathf.Abs(this.currentAngle - 180) < 0.1f ||
                   Mathf.Abs(this.currentAngle - 360) < 0.1f;
        }

        public bool IsVertical()
        {
            return Mathf.Abs(this.currentAngle - 90) < 0.1f || Mathf.Abs(this.currentAngle - 270) < 0.1f;
        }

        public void Rotate(float angle)
        {
            // Exact float equality: only a caliper whose own remaining angle was chosen as the
            // step advances to its next vertex. An angle of 10 turned by 30 becomes -20, then 340.
            if (this.GetRemainingAngle() == angle)
                this.pointIndex = (this.pointIndex + 1) % this.convexHull.Count;
            this.currentAngle -= angle;
            if (this.currentAngle < 0) this.currentAngle += 360;
        }
    }
}
