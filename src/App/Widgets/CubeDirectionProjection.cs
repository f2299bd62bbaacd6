/*
 * Sorts the triangles into six groups by which axis their face normal points closest to, then
 * projects each group flat along that axis, like the faces of a cube. Project fills the six lists
 * through findDirection, in the space of the matrix handed in by Run. It then calls the base
 * ProjectTriangles once per group with a rotation built from that group's axis and the object
 * rotation. Each group's progress is scaled into one sixth of the range, and the groups run in
 * forward, left, right, back, up, down order.
 */
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace App.Widgets
{
    public class CubeDirectionProjection : UvEditing.ProjectorBase
    {
        /// <summary>
        /// Scratch buffer for findDirection: the angles in degrees between the tested vector and
        /// the six axes, in the order up, down, left, right, forward, back, overwritten on every
        /// call.
        /// </summary>
        private float[] diffs = new float[6];

        protected override System.Collections.Generic.IEnumerator<float> Project(UnityEngine.Matrix4x4 matrix,
            Transform goTransform, Quaternion goTransformRotation)
        {
            var forwardTriangles = new List<Triangle>();
            var backTriangles = new List<Triangle>();
            var leftTriangles = new List<Triangle>();
            var rightTriangles = new List<Triangle>();
            var upTriangles = new List<Triangle>();
            var downTriangles = new List<Triangle>();
            // Walks the list from the end, so each group holds its triangles in the reverse of
            // their order in Triangles.
            for (var i = Triangles.Count - 1; i >= 0; i--)
            {
                var triangle = Triangles[i];
                var point1 = triangle.Vertex0.Position;
                var point2 = triangle.Vertex1.Position;
                var point3 = triangle.Vertex2.Position;
                // The cross product of two edges gives the face normal, its side set by winding
                // order; for vertices (0,0,0), (1,0,0), (0,1,0) it is (0,0,1), which lands in the
                // forward group.
                var normal = Vector3.Cross(point2 - point1, point3 - point1);

                // MultiplyVector applies only the rotation and scale of the matrix, so normals are
                // compared against world axes when Run passes the object's matrix and against
                // mesh-local axes when it passes identity.
                normal = matrix.MultiplyVector(normal);
                switch (findDirection(normal))
                {
                    case QDirection.Forward:
                        forwardTriangles.Add(triangle);
                        break;
                    case QDirection.Left:
                        leftTriangles.Add(triangle);
                        break;
                    case QDirection.Right:
                        rightTriangles.Add(triangle);
                        break;
                    case QDirection.Back:
                        backTriangles.Add(triangle);
                        break;
                    case QDirection.Up:
                        upTriangles.Add(triangle);
                        break;
                    case QDirection.Down:
                        downTriangles.Add(triangle);
                        break;
                }
            }

            // Multiplying by the object rotation on the right applies it first, then the group's
            // look rotation; ProjectTriangles keeps the x and y of each rotated position as the
            // new 2D position.
            var dividingProgress = ProjectTriangles(forwardTriangles,
                Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.back, Vector3.up)*goTransformRotation,
                    new Vector3(1, 1, 1)));
            while (dividingProgress.MoveNext())
            {
                // The first group fills progress 0 to 1/6; an empty group yields nothing, so the
                // value jumps straight to the next sixth.
                yield return (1/6.0f)*dividingProgress.Current;
            }

            dividingProgress = ProjectTriangles(leftTriangles,
                Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.left, Vector3.up)*goTransformRotation,
                    new Vector3(1, 1, 1)));
            while (dividingProgress.MoveNext())
            {
                yield return 1/6.0f + (1/6.0f)*dividingProgress.Current;
            }

            dividingProgress = ProjectTriangles(rightTriangles,
                Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.right, Vector3.up)*goTransformRotation,
                    new Vector3(1, 1, 1)));
            while (dividingProgress.MoveNext())
            {
                // For example, progress 0.5 inside this third group reports 2/6 + 0.5/6, about
                // 0.42.
                yield return 2/6.0f + (1/6.0f)*dividingProgress.Current;
            }

            dividingProgress = ProjectTriangles(backTriangles,
                Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.forward, Vector3.up)*goTransformRotation,
                    new Vector3(1, 1, 1)));
            while (dividingProgress.MoveNext())
            {
                yield return 3/6.0f + (1/6.0f)*dividingProgress.Current;
            }

            // LookRotation needs an up not parallel to the look direction: up sides use
            // Vector3.back and down sides Vector3.forward, so that neither comes out mirrored.
            dividingProgress = ProjectTriangles(upTriangles,
                Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.up, Vector3.back)*goTransformRotation,
                    new Vector3(1, 1, 1)));
            while (dividingProgress.MoveNext())
            {
                yield return 4/6.0f + (1/6.0f)*dividingProgress.Current;
            }

            dividingProgress = ProjectTriangles(downTriangles,
                Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.down, Vector3.forward)*goTransformRotation,
                    new Vector3(1, 1, 1)));
            while (dividingProgress.MoveNext())
            {
                yield return 5/6.0f + (1/6.0f)*dividingProgress.Current;
            }
        }

        /// <summary>
        /// Returns the axis with the smallest angle to the vector. Because the comparison is
        /// strict, ties go to the axis checked first: (1,1,0) is 45 degrees from both up and right
        /// and yields Up.
        /// </summary>
        private QDirection findDirection(Vector3 vector)
        {
            diffs[0] = Vector3.Angle(Vector3.up, vector);
            diffs[1] = Vector3.Angle(Vector3.down, vector);
            diffs[2] = Vector3.Angle(Vector3.left, vector);
            diffs[3] = Vector3.Angle(Vector3.right, vector);
            diffs[4] = Vector3.Angle(Vector3.forward, vector);
            diffs[5] = Vector3.Angle(Vector3.back, vector);

            var index = 0;
            var diff = diffs[0];
            for (var i = 1; i < 6; i++)
            {
                if (diff > diffs[i])
                {
                    diff = diffs[i];
                    index = i;
                }
            }

            switch (index)
            {
                case 0:
                    return QDirection.Up;
                case 1:
                    return QDirection.Down;
                case 2:
                    return QDirection.Left;
                case 3:
                    return QDirection.Right;
                case 4:
                    return QDirection.Forward;
                case 5:
                    return QDirection.Back;
            }

            return QDirection.Up;
        }

        public CubeDirectionProjection(MeshEditSession editor, List<Triangle> triangles, bool normalize, bool alongGameObject) : base(editor, triangles, normalize, alongGameObject)
        {
            this.Triangles = triangles;
        }

        /// <summary>
        /// The numbers follow the order in which Project handles the groups; the code only switches
        /// on the names, never on the values.
        /// </summary>
        private enum QDirection
        {
            Forward = 0,
            Left = 1,
            Right = 2,
            Back = 3,
            Up = 4,
            Down = 5
        }
    }
}
