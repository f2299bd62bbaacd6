/*
 * Drives the projection commands. Run picks a matrix and rotation: the object's transform when
 * alongGameObject is set and the session has a source object, identity otherwise. It lets a
 * subclass's Project call ProjectTriangles for one or more triangle groups, then runs each group's
 * weld command. Each ProjectTriangles call stores a break command, an optional fit command, a weld
 * command and the points' prior positions, and Execute walks those records in reverse.
 */
using System.Collections.Generic;
using Core;
using App.Widgets;
using UnityEditor;
using UnityEngine;

namespace UvEditing
{
    public abstract class ProjectorBase : UvCommand
    {
        /// <summary>
        /// One record per projected group; the points map holds each point's 2D position from
        /// before projection.
        /// </summary>
        private class QNormalMappingRecord
        {
            public LineBreakCommand breakCommand;
            public WeldPointsCommand weldCommand;
            public TriangleFitCommand fitCommand;
            public readonly Dictionary<ControlPoint, UnityEngine.Vector2> points = new Dictionary<ControlPoint, UnityEngine.Vector2>();
        }

        protected MeshEditSession Target;
        protected List<Triangle> Triangles;
        private List<QNormalMappingRecord> normalMappingRecords;
        private bool normalize;
        private bool alongGameObject;

        protected abstract System.Collections.Generic.IEnumerator<float> Project(UnityEngine.Matrix4x4 matrix,
            Transform goTransform, Quaternion goRotation);

        public ProjectorBase(MeshEditSession editor, List<Triangle> triangles, bool normalize, bool alongGameObject)
        {
            this.Target = editor;
            this.Triangles = triangles;
            this.normalize = normalize;
            this.alongGameObject = alongGameObject;
        }

        public override System.Collections.Generic.IEnumerator<float> Run()
        {
            normalMappingRecords = new List<QNormalMappingRecord>();

            var localGO = Target.Source;
            var goTransform = localGO == null ? null : localGO.transform;
            // Without a transform the object's matrix cannot be used, so projection falls back to
            // identity.
            if (goTransform == null) alongGameObject = false;
            var matrix = alongGameObject
                ? goTransform.localToWorldMatrix
                : Matrix4x4.identity;
            var rotation = alongGameObject
                ? goTransform.rotation
                : Quaternion.identity;

            var dividingProgress = Project(matrix, goTransform, rotation);
            if (dividingProgress == null)
                yield break;
            while (dividingProgress.MoveNext())
            {
                // Projection takes the first 60% of progress and welding the remaining 40%, split
                // evenly across records: with two records, the second at weld progress 0.5 reports
                // 0.6 + 0.4*1.5/2 = 0.9.
                yield return dividingProgress.Current*0.6f;
            }

            // Weld commands run only after every group has been projected, because
            // ProjectTriangles creates them without running them.
            var recordCount = normalMappingRecords.Count;
            for (var i = 0; i < recordCount; i++)
            {
                var weldingProgress = normalMappingRecords[i].weldCommand.Run();
                while (weldingProgress.MoveNext())
                {
                    yield return 0.6f + 0.4f*(i + weldingProgress.Current)/recordCount;
                }
            }
        }

        public override void Execute()
        {
            // Needs Run to have created the list first. Records go last to first, and within each
            // the steps reverse ProjectTriangles: weld, fit, restoring the saved positions, then
            // break.
            for (var i = normalMappingRecords.Count - 1; i >= 0; i--)
            {
                var record = normalMappingRecords[i];
                if (record.weldCommand != null)
                    record.weldCommand.Execute();
                if (record.fitCommand != null)
                    record.fitCommand.Execute();
                foreach (var kv in record.points)
                {
                    kv.Key.SetPosition(kv.Value);
                }
                if (record.breakCommand != null)
                    record.breakCommand.Execute();
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value1 | SelectionFlags.Value2 | SelectionFlags.Value4;
        }

        protected System.Collections.Generic.IEnumerator<float> ProjectTriangles(List<Triangle> triangles, UnityEngine.Matrix4x4 matrix)
        {
            if (triangles.Count > 0)
            {
                var record = new QNormalMappingRecord();
                normalMappingRecords.Add(record);

                record.breakCommand = new LineBreakCommand(Target, triangles);
                var dividingProgress = record.breakCommand.Run();
                while (dividingProgress.MoveNext())
                {
                    yield return dividingProgress.Current*0.6f;
                }

                // Points are gathered after the break command has run, so they reflect its result.
                // Each point keeps its old position in the record, then takes the x and y of its
                // first vertex's position turned by the matrix, whose translation MultiplyVector
                // ignores.
                var list = TriangleSelection.GetUniquePoints(triangles);
                var count = list.Count;
                for (var i = 0; i < count; i++)
                {
                    var point = list[i];
                    record.points.Add(point, point.Position);
                    var v = matrix.MultiplyVector(point.Vertices[0].Position);
                    point.SetPosition(v.x, v.y);
                    yield return 0.6f + 0.4f*i/count;
                }

                // Fit runs only when normalize is off; its Run enumerator is stepped to the end here.
                if (!normalize)
                {
                    record.fitCommand = new TriangleFitCommand(triangles);
                    var fitting = record.fitCommand.Run();
                    if (fitting != null) while (fitting.MoveNext()) { }
                }

                // The point list is gathered again after projection and fitting; the weld command
                // is only stored here and is run later from Run.
                record.weldCommand = new WeldPointsCommand(Target, TriangleSelection.GetUniquePoints(triangles), false, 0.5f, 0.0f);
            }
        }
    }
}
