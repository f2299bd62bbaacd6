/*
 * Holds one UV island for packing: its points, their convex hull, and the origin, size and base
 * rotation that the packer reads. ApplyTransform moves the points to a packed placement.
 */
using System.Collections.Generic;
using App.Widgets;
using UnityEngine;

namespace Core
{
    public class PackItem
    {
        public List<ControlPoint> uvPoints;

        public List<ControlPoint> boundaryPoints;

        public float originX, originY;
        public float width, height;

        public float rotation;

        public PackItem(List<ControlPoint> origin)
        {
            uvPoints = origin;
            boundaryPoints = ConvexHull.ComputeHull(origin);
        }

        /// <summary>
        /// Rotates by the item's own rotation plus the packer's turn around the origin, scaling by
        /// size, and only then translates so the origin lands on (x, y). The last argument is
        /// applied as a uniform scale.
        /// </summary>
        public void ApplyTransform(float x, float y, float user_orientation, float size, float padding)
        {
            ApplyRotation((rotation + user_orientation) * Mathf.Deg2Rad, size, new Vector2(originX, originY));
            Translate(new Vector2(x - originX, y - originY));
            ApplyScale(padding);
        }

        public void Translate(Vector2 position)
        {
            for (int i = uvPoints.Count - 1; i >= 0; i--)
                uvPoints[i].Move(position);
        }

        public void ApplyRotation(float angle, float scale, Vector2 anchorPoint)
        {
            for (int i = uvPoints.Count - 1; i >= 0; i--)
            {
                uvPoints[i].RotateAndScale(angle, scale, anchorPoint);
            }
        }

        public void ApplyScale(float scale)
        {
            for (int i = uvPoints.Count - 1; i >= 0; i--)
                uvPoints[i].ScaleUniform(scale);
        }
    }
}
