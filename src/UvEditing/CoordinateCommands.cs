using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Core;
using App.Widgets;

namespace UvEditing
{
    /// <summary>
    /// Sets one coordinate (U = Position.x or V = Position.y) of every unique point to a typed
    /// value, as the UV coordinates panel asks. Frozen and read-only points are left alone
    /// (ControlPoint.SetX/SetY). The previous positions are kept so Execute can put them back.
    /// </summary>
    public abstract class SetCoordinateCommand : UvCommand
    {
        List<ControlPoint> points;
        List<Vector2> sourceUV;
        float value;
        bool setV;

        protected SetCoordinateCommand(List<ControlPoint> points, float value, bool setV)
        {
            this.points = points.Distinct().ToList();
            this.value = value;
            this.setV = setV;
        }

        /// <summary>
        /// With an empty list, the result is Value0 and nothing changes.
        /// </summary>
        public override IEnumerator<float> Run()
        {
            sourceUV = new List<Vector2>(points.Count);

            for (int i = 0; i < points.Count; i++)
            {
                sourceUV.Add(points[i].Position);
                if (setV) points[i].SetY(value);
                else points[i].SetX(value);
            }

            SetResult(points.Count > 0 ? EventPhase.Value1 : EventPhase.Value0);
            return null;
        }

        public override void Execute()
        {
            // sourceUV is null until Run has executed; its index matches points.
            if (sourceUV != null)
            {
                for (int i = sourceUV.Count - 1; i >= 0; i--)
                {
                    points[i].SetPosition(sourceUV[i]);
                }
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2;
        }
    }

    /// <summary>
    /// Sets U (Position.x) of the selected points (vertex mode) or of the unique corners of the
    /// selected faces (face mode). Built by ScaleBy; the name does not describe what it does.
    /// </summary>
    public class UniformScaleCommand : SetCoordinateCommand
    {
        public UniformScaleCommand(List<ControlPoint> points, float value)
            : base(points, value, false)
        {
        }

        public UniformScaleCommand(List<Triangle> faces, float value)
            : base(TriangleSelection.GetUniquePoints(faces), value, false)
        {
        }
    }

    /// <summary>
    /// Sets U (Position.x) of the end points of the selected edges (edge mode). Built by ScaleBy.
    /// </summary>
    public class OffsetCommand : SetCoordinateCommand
    {
        public OffsetCommand(List<Edge> edges, float value)
            : base(SegmentMath.GetEdgeVertices(edges), value, false)
        {
        }
    }

    /// <summary>
    /// Sets V (Position.y) of the selected points (vertex mode). Built by OffsetBy.
    /// </summary>
    public class OffsetPointsCommand : SetCoordinateCommand
    {
        public OffsetPointsCommand(List<ControlPoint> points, float value)
            : base(points, value, true)
        {
        }
    }

    /// <summary>
    /// Sets V (Position.y) of the end points of the selected edges (edge mode). Built by OffsetBy.
    /// </summary>
    public class SizeCommand : SetCoordinateCommand
    {
        public SizeCommand(List<Edge> edges, float value)
            : base(SegmentMath.GetEdgeVertices(edges), value, true)
        {
        }
    }

    /// <summary>
    /// Sets V (Position.y) of the unique corners of the selected faces (face mode). Built by
    /// OffsetBy.
    /// </summary>
    public class AmountCommand : SetCoordinateCommand
    {
        public AmountCommand(List<Triangle> faces, float value)
            : base(TriangleSelection.GetUniquePoints(faces), value, true)
        {
        }
    }
}
