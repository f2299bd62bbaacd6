/*
 * Relaxes UV layouts with a spring simulation so UV edge lengths follow the mesh's 3D edge
 * lengths. init splits the triangles into connected groups and builds, per group, edge springs,
 * cross springs between opposite corners of neighbouring triangles, per-point force slots and a
 * record of each starting UV. Run repeats force accumulation and point moves until Begin sets
 * stopped, yielding a closeness value on each pass. Execute writes the recorded starting UVs back.
 */
using System.Collections.Generic;
using App.Widgets;
using Core;
using UnityEngine;

namespace UvEditing
{
    public class UvRelaxer : UvCommand
    {
        /// <summary>
        /// Simulation state for one connected group; scale converts 3D lengths into this group's UV
        /// units.
        /// </summary>
        private class PELTETRARelaxSpringObject
        {
            public float scale;

            public List<PELTETRARelaxSpring> relaxSprings = new List<PELTETRARelaxSpring>();
            public Dictionary<ControlPoint, PELTETRARelaxForce> forces = new Dictionary<ControlPoint, PELTETRARelaxForce>();
            /// <summary>
            /// Points held in place when preserveOutsideEdge is on.
            /// </summary>
            public HashSet<ControlPoint> edgePoints = new HashSet<ControlPoint>();
        }

        private class PELTETRARelaxSpring
        {
            /// <summary>
            /// True for an edge spring; false for a spring across an edge between the opposite
            /// corners of its two triangles. line is that edge in both cases.
            /// </summary>
            public bool springType;
            public ControlPoint uvPoint1;
            public ControlPoint uvPoint2;
            public float targetDistance;
            public Edge line;

            public PELTETRARelaxSpring(bool springType, ControlPoint uvPoint1, ControlPoint uvPoint2, float distance, Edge line)
            {
                this.springType = springType;
                this.uvPoint1 = uvPoint1;
                this.uvPoint2 = uvPoint2;
                targetDistance = distance;
                this.line = line;
            }
        }

        private class PELTETRARelaxForce
        {
            public Vector2 force = new Vector2();
        }

        /// <summary>
        /// A point's UV before relaxing, used by Execute to restore it.
        /// </summary>
        private class PELTETRARelaxRecord
        {
            public ControlPoint point;
            public Vector2 uv;

            public PELTETRARelaxRecord(ControlPoint point, Vector2 uv)
            {
                this.point = point;
                this.uv = uv;
            }
        }

        /// <summary>
        /// Re-armed at the start of every pass and drained in Run to pace the loop.
        /// </summary>
        private WaitSeconds wait = new WaitSeconds(0.01f);
        
        /// <summary>
        /// Set by Begin; ends the loop in Run at its next check.
        /// </summary>
        private bool stopped;

        private bool preserveOutsideEdge;
        private float forceAmount;

        private List<Triangle> triangles;
        private List<PELTETRARelaxSpringObject> springObjects;
        private List<PELTETRARelaxRecord> relaxRecords;
        
        public UvRelaxer(List<Triangle> triangles)
        {
            this.triangles = triangles;
        }

        private void init()
        {
            stopped = false;

            preserveOutsideEdge = EditorSettings.Instance().GetSetting<bool>(SettingKey.Value94);
            forceAmount = EditorSettings.Instance().GetSetting<float>(SettingKey.Value95);
            
            List<List<Triangle>> list = TriangleSelection.GetSeparateGroups(triangles);
            relaxRecords = new List<PELTETRARelaxRecord>();
            springObjects = new List<PELTETRARelaxSpringObject>();

            for (int k = list.Count - 1; k >= 0; k--)
            {
                List<Triangle> triangleList = list[k];

                PELTETRARelaxSpringObject springObject = new PELTETRARelaxSpringObject();
                springObjects.Add(springObject);

                float totalUVLength = 0;
                float totalVertexPosLength = 0;

                List<Edge> lineList = TriangleSelection.GetUniqueEdges(triangleList);

                int lineCount = lineList.Count;
                for (int j = 0; j < lineCount; j++)
                {
                    Edge line = lineList[j];
                    // 3D length taken from the first vertex behind each UV point; it becomes the
                    // spring's rest length before scaling.
                    float posLength = (line.Start.Vertices[0].Position - line.End.Vertices[0].Position).magnitude;
                    springObject.relaxSprings.Add(new PELTETRARelaxSpring(true, line.Start, line.End, posLength, line));
                    // Each point gets one force slot and one restore record per group, however
                    // many edges share it.
                    if (!springObject.forces.ContainsKey(line.Start))
                    {
                        springObject.forces.Add(line.Start, new PELTETRARelaxForce());
                        relaxRecords.Add(new PELTETRARelaxRecord(line.Start, line.Start.Position));
                    }

                    if (!springObject.forces.ContainsKey(line.End))
                    {
                        springObject.forces.Add(line.End, new PELTETRARelaxForce());
                        relaxRecords.Add(new PELTETRARelaxRecord(line.End, line.End.Position));
                    }

                    // An edge with a single triangle lies on the group's boundary.
                    if (preserveOutsideEdge && line.Triangles.Count == 1)
                    {
                        springObject.edgePoints.Add(line.Start);
                        springObject.edgePoints.Add(line.End);
                    }

                    totalUVLength += Vector2.Distance(line.Start.Position, line.End.Position);
                    totalVertexPosLength += posLength;
                }

                // Ratio of total UV edge length to total 3D edge length; for example 2 over 10
                // gives 0.2, so a 3D edge of 5 aims for 1 in UV.
                springObject.scale = totalUVLength / totalVertexPosLength;

                // Each edge is handled once per group, from the first triangle that reaches it,
                // and gets a spring to the opposite corner of every other triangle on it.
                HashSet<Edge> hashSet = new HashSet<Edge>();
                for (int i = triangleList.Count - 1; i >= 0; i--)
                {
                    Triangle triangle = triangleList[i];
                    for (int j = 0; j < 3; j++)
                    {
                        Edge line = triangle.GetEdge(j);
                        if (!hashSet.Add(line))
                        {
                            continue;
                        }
                        for (int l = line.Triangles.Count - 1; l >= 0; l--)
                        {
                            Triangle otherTriangle = line.Triangles[l];
                            if (!(otherTriangle == triangle))
                            {
                                ControlPoint anotherVertexUV = getOppositePoint(triangle, line);
                                ControlPoint other = getOppositePoint(otherTriangle, line);

                                // Rotates the other triangle's opposite vertex about the shared
                                // edge by the signed angle between the face normals, folding it
                                // into the first triangle's plane. The distance to it is the
                                // flattened rest length of the cross spring.
                                Vector3 crossPosition = VectorMath.RotatePointAroundAxis(other.Vertices[0].Position, line.Start.Vertices[0].Position, line.End.Vertices[0].Position - line.Start.Vertices[0].Position, -VectorMath.SignedAngle(VectorMath.GetFaceNormal(triangle), VectorMath.GetFaceNormal(otherTriangle), line.End.Vertices[0].Position - line.Start.Vertices[0].Position));
                                float length = Vector3.Distance(anotherVertexUV.Vertices[0].Position, crossPosition);
                                springObject.relaxSprings.Add(new PELTETRARelaxSpring (false, anotherVertexUV, other, length, line));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs setup on the first MoveNext and then loops until stopped. Each pass works group by
        /// group, and every move in a group comes from forces on that group's current positions.
        /// </summary>
        public override IEnumerator<float> Run()
        {
            init();

            while (!stopped)
            {
                wait.Reset();

                float currentLength = 0;
                float totalLength = 0;

                for (int i = springObjects.Count - 1; i >= 0; i--)
                {
                    PELTETRARelaxSpringObject springObject = springObjects[i];

                    Dictionary<ControlPoint, PELTETRARelaxForce> forces = springObject.forces;
                    List<PELTETRARelaxSpring> relaxSprings = springObject.relaxSprings;

                    HashSet<ControlPoint> edgePoints = springObject.edgePoints;
                    
                    //Set forces to zero
                    foreach (KeyValuePair<ControlPoint, PELTETRARelaxForce> item in forces)
                        item.Value.force.Set(0, 0);

                    //Calculate force from springs
                    for (int j = relaxSprings.Count - 1; j >= 0; j--)
                    {
                        PELTETRARelaxSpring relaxSpring = relaxSprings[j];

                        Vector2 direction = (relaxSpring.uvPoint2.Position - relaxSpring.uvPoint1.Position);

                        // Coincident points get a small offset on uvPoint1 so the spring has a
                        // direction from the next pass on. In this pass its direction is zero and
                        // it adds no force.
                        if (relaxSpring.uvPoint2.Position == relaxSpring.uvPoint1.Position) relaxSpring.uvPoint1.Move(new Vector2(0.01f * relaxSpring.targetDistance, 0));

                        float distance = direction.magnitude;
                        // Positive when stretched, so each end is pulled toward the other. For
                        // example, length 1.2, target 1.0 and forceAmount 0.1 add 0.02 to each
                        // end.
                        float delta = distance - relaxSpring.targetDistance * springObject.scale;
                        direction.Normalize();

                        if (forces.ContainsKey(relaxSpring.uvPoint1)) forces[relaxSpring.uvPoint1].force += forceAmount * direction * delta;
                        if (forces.ContainsKey(relaxSpring.uvPoint2)) forces[relaxSpring.uvPoint2].force -= forceAmount * direction * delta;

                        currentLength += distance;
                        totalLength += relaxSpring.targetDistance * springObject.scale;

                        // Cross springs are built only on edges with at least two triangles, so
                        // Triangles[0] and Triangles[1] are present.
                        if (!relaxSpring.springType)
                        {
                            Triangle triangleA = relaxSpring.line.Triangles[0];
                            Triangle triangleB = relaxSpring.line.Triangles[1];
                            float crossA = VectorMath.SignedAngle2D(triangleA.Corner1.Position - triangleA.Corner0.Position, triangleA.Corner2.Position - triangleA.Corner0.Position);
                            float crossB = VectorMath.SignedAngle2D(triangleB.Corner1.Position - triangleB.Corner0.Position, triangleB.Corner2.Position - triangleB.Corner0.Position);
                            // Differing winding signs mean one triangle is flipped in UV. The edge
                            // endpoints are then pushed 10% toward the midpoint of the opposite
                            // corners and along the edge toward twice its scaled 3D length.
                            if (!Mathf.Sign(crossA).Equals(Mathf.Sign(crossB)))
                            {
                                Vector2 anotherPos = (relaxSpring.uvPoint1.Position + relaxSpring.uvPoint2.Position) / 2;
                                Vector2 lineCenterPos = (relaxSpring.line.Start.Position + relaxSpring.line.End.Position) / 2;
                                Vector2 distanceDirection = (anotherPos - lineCenterPos) * 0.1f;
                                float UVPosDist = Vector2.Distance(relaxSpring.line.Start.Position, relaxSpring.line.End.Position);
                                float posDist = Vector3.Distance(relaxSpring.line.Start.Vertices[0].Position, relaxSpring.line.End.Vertices[0].Position) * 2 * springObject.scale;
                                float forceRate = (posDist - UVPosDist) * 0.5f * forceAmount;
                                Vector2 forceDirection = (relaxSpring.line.End.Position - relaxSpring.line.Start.Position).normalized;
                                if (forces.ContainsKey(relaxSpring.line.Start)) forces[relaxSpring.line.Start].force += distanceDirection - forceDirection * forceRate;
                                if (forces.ContainsKey(relaxSpring.line.End)) forces[relaxSpring.line.End].force += distanceDirection + forceDirection * forceRate;
                            }
                        }
                    }
                    
                    //Set points position
                    foreach (var f in forces)
                    {
                        // Moves are applied only after all forces in the group are summed, so
                        // spring order does not change the result; held boundary points stay put.
                        if (!preserveOutsideEdge || !edgePoints.Contains(f.Key)) f.Key.Move(f.Value.force);
                    }
                }

                // Keeps yielding while the wait reports more steps, and at least once per pass.
                // The value is 1 - |1 - current/target|, so 9 over 10 and 11 over 10 both give
                // 0.9, and it is 1 when there is no target length.
                if (wait.MoveNext())
                {
                    while (wait.MoveNext())
                        yield return totalLength == 0 ? 1 : (1 - Mathf.Abs(1 - currentLength / totalLength));
                }
                else
                {
                    yield return totalLength == 0 ? 1 : (1 - Mathf.Abs(1 - currentLength / totalLength));
                }
            }
        }

        /// <summary>
        /// Restores every recorded starting UV; the records exist only after Run has called init.
        /// </summary>
        public override void Execute()
        {
            for (int i = relaxRecords.Count - 1; i >= 0; i--)
            {
                PELTETRARelaxRecord item = relaxRecords[i];
                item.point.SetPosition(item.uv);
            }
        }

        /// <summary>
        /// Stops the loop in Run rather than starting anything.
        /// </summary>
        public override void Begin()
        {
            stopped = true;
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2 | SelectionFlags.Value4;
        }

        public override bool IsFinished()
        {
            return true;
        }
        
        /// <summary>
        /// Returns the triangle corner that is neither edge endpoint, or null if all three corners
        /// are endpoints.
        /// </summary>
        private ControlPoint getOppositePoint(Triangle triangle, Edge line)
        {
            for (int i = 0; i < 3; i++)
            {
                ControlPoint uvPointA = triangle.GetCorner(i);
                if (!(line.Start == uvPointA) && !(line.End == uvPointA))
                {
                    return uvPointA;
                }
            }
            return null;
        }
    }
}
