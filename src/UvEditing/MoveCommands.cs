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
    /// Moves points by a delta (vertex mode). Each point is moved once, even if it is listed
    /// twice. Frozen and read-only points stay where they are (ControlPoint.Move).
    /// </summary>
    public class MovePointsCommand : UvCommand
    {
        List<ControlPoint> points;
        Vector2 move;

        public MovePointsCommand(List<ControlPoint> points, Vector2 move)
        {
            this.points = points.Distinct().ToList();
            this.move = move;
        }

        /// <summary>
        /// Moves by the whole stored delta, which includes any MoveBy calls, so a redo repeats
        /// the full drag. With an empty list, the result is Value0 and nothing changes.
        /// </summary>
        public override IEnumerator<float> Run()
        {
            for (int i = points.Count - 1; i >= 0; i--)
            {
                points[i].Move(move);
            }

            SetResult(points.Count > 0 ? EventPhase.Value1 : EventPhase.Value0);

            return null;
        }

        /// <summary>
        /// Moves the points back by the negated total delta.
        /// </summary>
        public override void Execute()
        {
            for (int i = points.Count - 1; i >= 0; i--)
            {
                points[i].Move(-move);
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2;
        }

        /// <summary>
        /// Moves further during a drag and adds to the stored delta, so that Execute reverses the
        /// sum. For example, Run with (1,0) followed by MoveBy((0,2)) stores (1,2).
        /// </summary>
        public void MoveBy(Vector2 move)
        {
            this.move += move;

            for (int i = points.Count - 1; i >= 0; i--)
            {
                points[i].Move(move);
            }
        }
    }

    /// <summary>
    /// Moves the selected edges (edge mode) by moving their unique end points.
    /// </summary>
    public class MoveCommand : MovePointsCommand
    {
        public MoveCommand(List<Edge> edges, Vector2 move) : base(SegmentMath.GetEdgeVertices(edges), move)
        {
        }
    }

    /// <summary>
    /// Moves the selected faces (face mode) by moving their unique corner points; a point shared
    /// by several faces moves once.
    /// </summary>
    public class MoveCommand2 : MovePointsCommand
    {
        public MoveCommand2(List<Triangle> faces, Vector2 move) : base(TriangleSelection.GetUniquePoints(faces), move)
        {
        }
    }
}
