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
    /// Unfold mapping for the faces of one object: lays the given faces flat in UV space, keeping
    /// each face's 3D shape and joining neighbours along their shared edges. Connected groups may
    /// overlap; the TrianglePacker that follows in CreateVertexCommand lays them out.
    /// </summary>
    public class FaceGroupCommand : UvCommand
    {
        /// <summary>
        /// Below this, a length counts as zero.
        /// </summary>
        const float Epsilon = 1e-8f;

        List<Triangle> faces;
        List<ControlPoint> movedPoints;
        List<Vector2> sourceUV;

        /// <summary>
        /// The session is the object the faces belong to (one command per object); the faces
        /// carry everything the unfold needs.
        /// </summary>
        public FaceGroupCommand(MeshEditSession session, List<Triangle> faces)
        {
            this.faces = faces;
        }

        /// <summary>
        /// Walks each connected group breadth first across shared edges: a seed face is placed
        /// from its three 3D edge lengths, and each neighbour's free corner goes on the far side of
        /// the shared edge. A corner placed earlier stays where it is, so closed or curved
        /// surfaces get distorted faces where the walk meets itself. Faces that touch the placed
        /// part only at a point are anchored at that point. Frozen and read-only points keep their
        /// UVs (ControlPoint.SetPosition), but the layout of the rest does not depend on them.
        /// </summary>
        public override IEnumerator<float> Run()
        {
            movedPoints = new List<ControlPoint>();
            sourceUV = new List<Vector2>();

            HashSet<Triangle> faceSet = new HashSet<Triangle>(faces);
            HashSet<Triangle> reached = new HashSet<Triangle>();
            Dictionary<ControlPoint, Vector2> placed = new Dictionary<ControlPoint, Vector2>();
            Queue<Triangle> queue = new Queue<Triangle>();
            Queue<Triangle> queueFrom = new Queue<Triangle>();
            List<Triangle> touching = new List<Triangle>();
            int total = faceSet.Count;
            int visited = 0;

            for (int s = 0; s < faces.Count; s++)
            {
                Triangle seed = faces[s];
                if (!reached.Add(seed)) continue;
                queue.Enqueue(seed);
                queueFrom.Enqueue(null);

                while (queue.Count > 0)
                {
                    Triangle face = queue.Dequeue();
                    Triangle from = queueFrom.Dequeue();

                    PlaceFace(face, from, placed);
                    visited++;

                    for (int e = 0; e < 3; e++)
                    {
                        List<Triangle> neighbours = face.GetEdge(e).Triangles;
                        for (int n = 0; n < neighbours.Count; n++)
                        {
                            Triangle neighbour = neighbours[n];
                            if (faceSet.Contains(neighbour) && reached.Add(neighbour))
                            {
                                queue.Enqueue(neighbour);
                                queueFrom.Enqueue(face);
                            }
                        }
                    }
                    for (int c = 0; c < 3; c++)
                    {
                        List<Triangle> around = face.GetCorner(c).Neighbours;
                        for (int n = 0; n < around.Count; n++)
                        {
                            if (faceSet.Contains(around[n]) && !reached.Contains(around[n])) touching.Add(around[n]);
                        }
                    }

                    // When no edge leads further, the walk goes on with a face that shares only a
                    // point with the placed part, so that point is not torn apart.
                    while (queue.Count == 0 && touching.Count > 0)
                    {
                        Triangle next = touching[touching.Count - 1];
                        touching.RemoveAt(touching.Count - 1);
                        if (faceSet.Contains(next) && reached.Add(next))
                        {
                            queue.Enqueue(next);
                            queueFrom.Enqueue(null);
                        }
                    }

                    yield return 0.9f * visited / total;
                }
                touching.Clear();
            }

            bool moved = false;
            foreach (KeyValuePair<ControlPoint, Vector2> pair in placed)
            {
                ControlPoint point = pair.Key;
                Vector2 before = point.Position;
                movedPoints.Add(point);
                sourceUV.Add(before);
                point.SetPosition(pair.Value);
                if (point.Position.x != before.x || point.Position.y != before.y) moved = true;
            }

            SetResult(moved ? EventPhase.Value1 : EventPhase.Value0);
            yield return 1f;
        }

        public override void Execute()
        {
            // movedPoints is null until Run has executed; its index matches sourceUV.
            if (movedPoints != null)
            {
                for (int i = movedPoints.Count - 1; i >= 0; i--)
                {
                    movedPoints[i].SetPosition(sourceUV[i]);
                }
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2;
        }

        /// <summary>
        /// Places the corners of one face that are not placed yet. from is the placed face it was
        /// reached from across a shared edge, or null.
        /// </summary>
        static void PlaceFace(Triangle face, Triangle from, Dictionary<ControlPoint, Vector2> placed)
        {
            int free = -1;
            int freeCount = 0;
            int anchor = -1;
            for (int i = 0; i < 3; i++)
            {
                if (placed.ContainsKey(face.GetCorner(i)))
                {
                    anchor = i;
                }
                else
                {
                    free = i;
                    freeCount++;
                }
            }

            if (freeCount == 0) return;
            if (freeCount == 1)
            {
                PlaceThirdCorner(face, free, from, placed);
                return;
            }
            // Seed: anchored at the one placed corner, or at the origin when none is placed.
            PlaceSeed(face, freeCount == 3 ? 0 : anchor, placed);
        }

        /// <summary>
        /// Lays a face out from its 3D edge lengths: corner k at its placed position (or the
        /// origin), corner k+1 along +U, corner k+2 below, so the corners run clockwise in UV, the
        /// unmirrored orientation of a front face in Unity.
        /// </summary>
        static void PlaceSeed(Triangle face, int k, Dictionary<ControlPoint, Vector2> placed)
        {
            int k1 = (k + 1) % 3;
            int k2 = (k + 2) % 3;
            Vector3 p0 = face.GetVertex(k).Position;
            Vector3 p1 = face.GetVertex(k1).Position;
            Vector3 p2 = face.GetVertex(k2).Position;
            float d01 = Vector3.Distance(p0, p1);
            float d02 = Vector3.Distance(p0, p2);
            float d12 = Vector3.Distance(p1, p2);

            float x = 0f;
            float y = d02;
            if (d01 > Epsilon)
            {
                x = (d01 * d01 + d02 * d02 - d12 * d12) / (2f * d01);
                y = Mathf.Sqrt(Math.Max(0f, d02 * d02 - x * x));
            }

            Vector2 origin;
            if (!placed.TryGetValue(face.GetCorner(k), out origin)) origin = new Vector2(0f, 0f);

            SetIfFree(face.GetCorner(k), origin, placed);
            SetIfFree(face.GetCorner(k1), origin + new Vector2(d01, 0f), placed);
            SetIfFree(face.GetCorner(k2), origin + new Vector2(x, -y), placed);
        }

        /// <summary>
        /// Places corner c from the two placed corners, keeping the face's 3D shape (scaled to the
        /// placed edge, which differs from the 3D length only where the walk closed on itself). It
        /// goes on the far side of the edge from the face it was reached from; with no such face,
        /// or a degenerate one, it goes on the side that keeps the corners clockwise.
        /// </summary>
        static void PlaceThirdCorner(Triangle face, int c, Triangle from, Dictionary<ControlPoint, Vector2> placed)
        {
            int ia = (c + 1) % 3;
            int ib = (c + 2) % 3;
            ControlPoint pointA = face.GetCorner(ia);
            ControlPoint pointB = face.GetCorner(ib);
            Vector2 a = placed[pointA];
            Vector2 b = placed[pointB];

            Vector3 pa = face.GetVertex(ia).Position;
            Vector3 pb = face.GetVertex(ib).Position;
            Vector3 pc = face.GetVertex(c).Position;
            float length3d = Vector3.Distance(pa, pb);
            float da = Vector3.Distance(pa, pc);
            float db = Vector3.Distance(pb, pc);

            Vector2 edge = b - a;
            float length2d = edge.magnitude;
            Vector2 along = length2d > Epsilon ? edge / length2d : new Vector2(1f, 0f);
            Vector2 normal = new Vector2(-along.y, along.x);

            float x = 0f;
            float y = da;
            float scale = 1f;
            if (length3d > Epsilon)
            {
                x = (length3d * length3d + da * da - db * db) / (2f * length3d);
                y = Mathf.Sqrt(Math.Max(0f, da * da - x * x));
                if (length2d > Epsilon) scale = length2d / length3d;
            }

            Vector2 left = a + (along * x + normal * y) * scale;
            Vector2 right = a + (along * x - normal * y) * scale;

            float side = 0f;
            if (from != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    ControlPoint other = from.GetCorner(i);
                    Vector2 otherUV;
                    if (other != pointA && other != pointB && placed.TryGetValue(other, out otherUV))
                    {
                        side = Cross(along, otherUV - a);
                        break;
                    }
                }
            }
            if (Mathf.Abs(side) <= Epsilon * Math.Max(1f, length2d))
            {
                // a, b, c run in the face's corner order, so c on the right of a->b makes the
                // face clockwise, like the seed.
                side = 1f;
            }

            // When the neighbour's corner lies on the left of the edge, this corner goes right,
            // and the other way round.
            placed[face.GetCorner(c)] = side > 0f ? right : left;
        }

        static float Cross(Vector2 u, Vector2 v)
        {
            return u.x * v.y - u.y * v.x;
        }

        static void SetIfFree(ControlPoint point, Vector2 position, Dictionary<ControlPoint, Vector2> placed)
        {
            if (!placed.ContainsKey(point)) placed[point] = position;
        }
    }
}
