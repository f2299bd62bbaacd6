/*
 * Implements the selection queries and edit commands for a set of MeshEditSession objects, working
 * on each session's Edges list of ControlPoint values and mostly on the entries that
 * FilterVerticesByFlags returns for LayoutOptions.Value2. Queries such as hit testing, bounds,
 * count, center and face lookup scan Objects (from the base class) in order and combine
 * per-session results. Most commands are built per session through the base helpers ExecuteForEach
 * or ExecuteFirstMatch, and many are SetElementFlagsCommand instances built with two LayoutOptions
 * values. Invalidate stores a derived vertex list in each session's SelectedEdges, which
 * ProjectPoint and NudgeBy read later. The three Apply methods either build a new transform
 * command or update the one they were handed.
 */
using App.Widgets;
using Core;
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace UvEditing {
    public class UvSelectionSet : UvSelectionBase {
        /// <summary>
        /// Passes the session list on to the base constructor by reference; the Objects collection
        /// used throughout comes from the base.
        /// </summary>
        public UvSelectionSet(ref List<MeshEditSession> uvGameObjects) : base(ref uvGameObjects) { }

        /// <summary>
        /// Returns the first non-null result in Objects order, so a later session is never checked
        /// once an earlier one yields a vertex, even if the later one is closer; returns null when
        /// Objects is empty or nothing is found.
        /// </summary>
        public override SelectableBase HitTest(Vector4 mousePosition, LayoutOptions uvDomain) {
            SelectableBase uvElement = null;
            foreach(var uvGameObject in Objects) {
                uvElement = VertexPicking.FindNearestFlaggedVertex(uvGameObject.Edges, mousePosition, uvDomain);
                if(uvElement != null) {
                    break;
                }
            }
            return uvElement;
        }

        /// <summary>
        /// Merges each session's vertex bounds with Core.GeometryUtility.Encompass; sessions whose
        /// bounds are null are skipped, and the result stays null if every session gives null. For
        /// example, a first session with bounds and a second with null leaves the first session's
        /// rect as the result.
        /// </summary>
        public override Rect? GetBounds() {
            Rect? rect = null;
            Rect? rect2;
            foreach(var uvGameObject in Objects) {
                rect2 = VertexPicking.GetVerticesBounds(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2));
                if(rect != null && rect2 != null) rect = Core.GeometryUtility.Encompass(rect.Value, rect2.Value);
                else if(rect2 != null) rect = rect2;
            }
            return rect;
        }

        /// <summary>
        /// Sums the Value2-filtered list sizes across all sessions; 0 when Objects is empty.
        /// </summary>
        public override int GetElementCount() {
            int count = 0;
            foreach(var uvGameObject in Objects) count += VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2).Count;
            return count;
        }

        /// <summary>
        /// Finds a coordinate shared by all Value2-flagged vertices, per axis: an axis keeps the
        /// first value seen if every later vertex matches it by Mathf.Approximately, and becomes
        /// NaN on the first mismatch. For vertices (0.5, 0.2) and (0.5, 0.7) the result is (0.5,
        /// NaN); with no flagged vertices both axes stay NaN.
        /// </summary>
        public override Vector2 GetCenter() {
            var result = new Vector2(float.NaN, float.NaN);
            var needX = true;
            var needY = true;
            ForEachObject(delegate (MeshEditSession gameObject) {
                // The delegate's return only ends this session's callback, so this check is what
                // skips the remaining sessions once both axes are settled.
                if(!needX && !needY) return;
                var uvVertices = gameObject.Edges;
                for(var i = uvVertices.Count - 1; i >= 0; i--) {
                    var vertex = uvVertices[i];
                    if(vertex.Flags == LayoutOptions.Value2) {
                        if(needX) {
                            if(float.IsNaN(result.x)) {
                                result.x = vertex.PosX;
                            } else if(!Mathf.Approximately(result.x, vertex.PosX)) {
                                // Clearing needX stops the axis from being reseeded, which would
                                // otherwise happen because result.x is NaN again.
                                needX = false;
                                result.x = float.NaN;
                                if(!needX && !needY) return;
                            }
                        }
                        if(needY) {
                            if(float.IsNaN(result.y)) {
                                result.y = vertex.PosY;
                            } else if(!Mathf.Approximately(result.y, vertex.PosY)) {
                                needY = false;
                                result.y = float.NaN;
                                if(!needX && !needY) return;
                            }
                        }
                    }
                }
            });
            return result;
        }

        /// <summary>
        /// Recomputes SelectedEdges for every session from the current flags; ProjectPoint and
        /// NudgeBy read these lists, so their results reflect the flags as of the last call here.
        /// </summary>
        public override void Invalidate() {
            foreach(var uvGameObject in Objects) uvGameObject.SelectedEdges = VertexPicking.GetAdjacentVertices(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2));
        }

        /// <summary>
        /// Reads the cached SelectedEdges lists, not Edges. distanceMin is passed by reference so
        /// the helper can read and update it, and the loop stops at the first session that returns
        /// a non-null offset.
        /// </summary>
        public override Vector2? ProjectPoint(Vector4 mousePosition) {
            Vector2? uvVertex = null;
            var distanceMin = float.MaxValue;
            foreach(var uvGameObject in Objects) {
                uvVertex = VertexPicking.GetSnapOffsetToVertex(uvGameObject.SelectedEdges, mousePosition, ref distanceMin);
                if(uvVertex != null) {
                    break;
                }
            }
            return uvVertex;
        }

        /// <summary>
        /// Acts on the first session where FindNearestFlaggedVertex, given Value3, finds a vertex.
        /// With fullObject the single vertex is widened through GetConnectedVertices, and the
        /// command is built with Value1 then Value2.
        /// </summary>
        public override UvCommand MoveAt(Vector4 mousePosition, bool fullObject) {
            return ExecuteFirstMatch(delegate (MeshEditSession uvGameObject) {
                var vertex = VertexPicking.FindNearestFlaggedVertex(uvGameObject.Edges, mousePosition, LayoutOptions.Value3);
                if(vertex == null) return null;
                var uvVertices = new List<ControlPoint> { vertex };
                if(fullObject) uvVertices = VertexPicking.GetConnectedVertices(uvVertices);
                return new SetElementFlagsCommand<ControlPoint>(uvVertices, LayoutOptions.Value1, LayoutOptions.Value2);
            }, true);
        }
        /// <summary>
        /// Same as MoveAt, but the vertex is picked in scene-view screen space via the session's
        /// Source and the 2D mouse position.
        /// </summary>
        public override UvCommand MoveInView(SceneView sceneView, Vector2 mousePosition, bool fullObject) {
            return ExecuteFirstMatch(delegate (MeshEditSession uvGameObject) {
                var vertex = VertexPicking.FindVertexUnderCursor(uvGameObject.Source, sceneView, uvGameObject.Edges, mousePosition, LayoutOptions.Value3);
                if(vertex == null) return null;
                var uvVertices = new List<ControlPoint> { vertex };
                if(fullObject) uvVertices = VertexPicking.GetConnectedVertices(uvVertices);
                return new SetElementFlagsCommand<ControlPoint>(uvVertices, LayoutOptions.Value1, LayoutOptions.Value2);
            }, true);
        }

        /// <summary>
        /// Builds the command over the whole Edges list of the first matching session, passing
        /// false to ExecuteFirstMatch where the picking methods pass true.
        /// </summary>
        public override UvCommand ResetPosition() {
            return ExecuteFirstMatch(delegate (MeshEditSession uvGameObject) { return new SetElementFlagsCommand<ControlPoint>(uvGameObject.Edges, LayoutOptions.Value1, LayoutOptions.Value2); }, false);
        }

        /// <summary>
        /// Same picking as MoveAt, but the command gets the two flag values in reverse order,
        /// Value2 then Value1.
        /// </summary>
        public override UvCommand RotateAt(Vector4 mousePosition, bool fullObject) {
            return ExecuteFirstMatch(delegate (MeshEditSession uvGameObject) {
                var vertex = VertexPicking.FindNearestFlaggedVertex(uvGameObject.Edges, mousePosition, LayoutOptions.Value3);
                if(vertex == null) return null;
                var uvVertices = new List<ControlPoint> { vertex };
                if(fullObject) uvVertices = VertexPicking.GetConnectedVertices(uvVertices);
                return new SetElementFlagsCommand<ControlPoint>(uvVertices, LayoutOptions.Value2, LayoutOptions.Value1);
            }, true);
        }
        /// <summary>
        /// Scene-view picking as in MoveInView, with flag values ordered as in RotateAt.
        /// </summary>
        public override UvCommand RotateInView(SceneView sceneView, Vector2 mousePosition, bool fullObject) {
            return ExecuteFirstMatch(delegate (MeshEditSession uvGameObject) {
                var vertex = VertexPicking.FindVertexUnderCursor(uvGameObject.Source, sceneView, uvGameObject.Edges, mousePosition, LayoutOptions.Value3);
                if(vertex == null) return null;
                var uvVertices = new List<ControlPoint> { vertex };
                if(fullObject) uvVertices = VertexPicking.GetConnectedVertices(uvVertices);
                return new SetElementFlagsCommand<ControlPoint>(uvVertices, LayoutOptions.Value2, LayoutOptions.Value1);
            }, true);
        }

        /// <summary>
        /// Runs for every session: vertices inside rect that pass the Value1 filter (optionally
        /// widened to connected vertices) get a command built with Value1 then Value2.
        /// </summary>
        public override UvCommand ScaleToRect(Rect rect, bool fullObject) {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) {
                var uvVertices = VertexPicking.FilterVerticesInBounds(uvGameObject.Edges, rect, LayoutOptions.Value1);
                if(fullObject) uvVertices = VertexPicking.GetConnectedVertices(uvVertices);
                return new SetElementFlagsCommand<ControlPoint>(uvVertices, LayoutOptions.Value1, LayoutOptions.Value2);
            });
        }
        /// <summary>
        /// Same as ScaleToRect, but the rect is tested in scene-view screen space through the
        /// session's Source.
        /// </summary>
        public override UvCommand ScaleToRectInView(SceneView sceneView, Rect rect, bool fullObject) {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) {
                var uvVertices = VertexPicking.FilterVerticesInScreenRect(uvGameObject.Source, sceneView, uvGameObject.Edges, rect, LayoutOptions.Value1);
                if(fullObject) uvVertices = VertexPicking.GetConnectedVertices(uvVertices);
                return new SetElementFlagsCommand<ControlPoint>(uvVertices, LayoutOptions.Value1, LayoutOptions.Value2);
            });
        }
        /// <summary>
        /// Mirror of ScaleToRect: filters by Value2 and builds the command with Value2 then Value1.
        /// </summary>
        public override UvCommand FitToRect(Rect rect, bool fullObject) {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) {
                var uvVertices = VertexPicking.FilterVerticesInBounds(uvGameObject.Edges, rect, LayoutOptions.Value2);
                if(fullObject) uvVertices = VertexPicking.GetConnectedVertices(uvVertices);
                return new SetElementFlagsCommand<ControlPoint>(uvVertices, LayoutOptions.Value2, LayoutOptions.Value1);
            });
        }
        /// <summary>
        /// Screen-space variant of FitToRect.
        /// </summary>
        public override UvCommand FitToRectInView(SceneView sceneView, Rect rect, bool fullObject) {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) {
                var uvVertices = VertexPicking.FilterVerticesInScreenRect(uvGameObject.Source, sceneView, uvGameObject.Edges, rect, LayoutOptions.Value2);
                if(fullObject) uvVertices = VertexPicking.GetConnectedVertices(uvVertices);
                return new SetElementFlagsCommand<ControlPoint>(uvVertices, LayoutOptions.Value2, LayoutOptions.Value1);
            });
        }

        /// <summary>
        /// Passes each session's full Edges list, not a filtered one, to SelectionFlipper.
        /// </summary>
        public override UvCommand MirrorHorizontal() {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new SelectionFlipper<ControlPoint>(uvGameObject.Edges); });
        }

        /// <summary>
        /// Builds a flag command over every vertex of each session with Value2 then Value1.
        /// </summary>
        public override UvCommand MirrorVertical() {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new SetElementFlagsCommand<ControlPoint>(uvGameObject.Edges, LayoutOptions.Value2, LayoutOptions.Value1); });
        }

        /// <summary>
        /// Passes only the Value2-filtered vertices of each session to PointSelectCommand.
        /// </summary>
        public override UvCommand RotateClockwise() {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new PointSelectCommand(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2)); });
        }

        /// <summary>
        /// Same filtering as RotateClockwise, but builds a MarkPointsCommand.
        /// </summary>
        public override UvCommand RotateCounterClockwise() {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new MarkPointsCommand(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2)); });
        }

        /// <summary>
        /// Widens the Value2-filtered vertices to their connected vertices before building the
        /// command with Value1 then Value2.
        /// </summary>
        public override UvCommand Reverse() {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new SetElementFlagsCommand<ControlPoint>(VertexPicking.GetConnectedVertices(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2)), LayoutOptions.Value1, LayoutOptions.Value2); });
        }

        /// <summary>
        /// Each session's Value2-filtered vertices get a UniformScaleCommand with the same value.
        /// </summary>
        public override UvCommand ScaleBy(float value) {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new UniformScaleCommand(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2), value); });
        }

        /// <summary>
        /// Same per-session filtering as ScaleBy, building an OffsetPointsCommand.
        /// </summary>
        public override UvCommand OffsetBy(float value) {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new OffsetPointsCommand(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2), value); });
        }

        /// <summary>
        /// With a non-null concreteCommand the existing command is updated in place and returned,
        /// so a caller can pass back the previous result on each step of a drag; with null a new
        /// MovePointsCommand is built per session. The casts require a CompositeCommand whose
        /// children are all MovePointsCommand, otherwise InvalidCastException is thrown.
        /// </summary>
        public override UvCommand ApplyWith(Vector2 moveVector, UvCommand concreteCommand) {
            if(concreteCommand != null) {
                var concreteCommandScaleTranslateTogether = (CompositeCommand)concreteCommand;
                concreteCommandScaleTranslateTogether.ForEachCommand(delegate (UvCommand prevConcreteCommand) {
                    ((MovePointsCommand)prevConcreteCommand).MoveBy(moveVector);
                });
                return concreteCommand;
            }
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new MovePointsCommand(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2), moveVector); });
        }

        /// <summary>
        /// Update path calls only RotateBy(angle); aspect and pivotPoint take effect only when a
        /// new RotatePointsCommand is built. The casts require RotatePointsCommand children.
        /// </summary>
        public override UvCommand ApplyAt(float angle, float aspect, Vector2 pivotPoint, UvCommand concreteCommand) {
            if(concreteCommand != null) {
                var concreteCommandScaleTranslateTogether = (CompositeCommand)concreteCommand;
                concreteCommandScaleTranslateTogether.ForEachCommand(delegate (UvCommand prevConcreteCommand) {
                    ((RotatePointsCommand)prevConcreteCommand).RotateBy(angle);
                });
                return concreteCommand;
            }
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new RotatePointsCommand(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2), angle, aspect, pivotPoint); });
        }

        /// <summary>
        /// Update path calls only ScaleBy(scale); pivotPoint is used only when creating new
        /// ScalePointsCommand instances. The casts require ScalePointsCommand children.
        /// </summary>
        public override UvCommand ApplyBetween(Vector2 scale, Vector2 pivotPoint, UvCommand concreteCommand) {
            if(concreteCommand != null) {
                var concreteCommandScaleTranslateTogether = (CompositeCommand)concreteCommand;
                concreteCommandScaleTranslateTogether.ForEachCommand(delegate (UvCommand prevConcreteCommand) {
                    ((ScalePointsCommand)prevConcreteCommand).ScaleBy(scale);
                });
                return concreteCommand;
            }
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new ScalePointsCommand(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2), scale, pivotPoint); });
        }

        /// <summary>
        /// Builds a flag command over every vertex with Value2 then Value4.
        /// </summary>
        public override UvCommand SnapToGrid() {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new SetElementFlagsCommand<ControlPoint>(uvGameObject.Edges, LayoutOptions.Value2, LayoutOptions.Value4); });
        }

        /// <summary>
        /// Builds a flag command over every vertex with Value2 then Value8.
        /// </summary>
        public override UvCommand AlignToAxis() {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new SetElementFlagsCommand<ControlPoint>(uvGameObject.Edges, LayoutOptions.Value2, LayoutOptions.Value8); });
        }

        /// <summary>
        /// For each session, picks target vertices according to the given EditMode. It returns a
        /// composite that first applies Value2 then Value1 to every vertex, and then applies Value1
        /// then Value2 to the targets. Any other EditMode yields null for that session.
        /// </summary>
        public override UvCommand ApplyPivot(EditMode from) {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) {
                List<ControlPoint> targetVertices;
                switch(from) {
                    case EditMode.Value0: targetVertices = VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2); break; // vertices
                    case EditMode.Value1: targetVertices = SegmentMath.GetEdgeVertices(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2)); break; // edges
                    case EditMode.Locked: targetVertices = TriangleSelection.GetUniquePoints(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2)); break; // faces
                    default: return null;
                }
                // Order inside the composite matters: the whole-list command is added first so the
                // target command runs after it.
                var concreteCommandScaleTranslateTogether = new CompositeCommand();
                concreteCommandScaleTranslateTogether.Add(new SetElementFlagsCommand<ControlPoint>(uvGameObject.Edges, LayoutOptions.Value2, LayoutOptions.Value1));
                concreteCommandScaleTranslateTogether.Add(new SetElementFlagsCommand<ControlPoint>(targetVertices, LayoutOptions.Value1, LayoutOptions.Value2));
                return concreteCommandScaleTranslateTogether;
            });
        }

        /// <summary>
        /// Collects the connected groups of Value2-filtered vertices across all sessions. It builds
        /// one combined bounds rect over every group and hands the groups, that rect and the
        /// DisplayMode to a single AlignCommand. Returns null when the bounds are null, for example
        /// when no vertex is flagged.
        /// </summary>
        public override UvCommand ApplySnap(DisplayMode to) {
            var edgesOrFaces = new List<ControlPoint>();
            var lists = new List<List<ControlPoint>>();
            List<List<ControlPoint>> targetVertices;
            int i;
            List<ControlPoint> vertices;
            foreach(var uvGameObject in Objects) {
                targetVertices = VertexPicking.GetConnectedVertexGroups(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2));
                // Groups are walked backwards, so within each session they are added in reverse
                // order.
                for(i = targetVertices.Count - 1; i >= 0; i--) {
                    vertices = targetVertices[i];
                    edgesOrFaces.AddRange(vertices);
                    lists.Add(vertices);
                }
            }
            var uvRect = VertexPicking.GetVerticesBounds(edgesOrFaces);
            if(uvRect == null) return null;
            else return new AlignCommand(lists, uvRect.Value, to);
        }

        /// <summary>
        /// Builds one TriangleScaler across all sessions, not one command per session. The chain
        /// runs from the vertices to their connected vertices, to their faces, to groups of
        /// connected faces.
        /// </summary>
        public override UvCommand SplitEdges() {
            var vertices = new List<ControlPoint>();
            foreach(var uvGameObject in Objects) vertices.AddRange(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2));
            // Falls back to every vertex of every session when no vertex passes the Value2 filter,
            // so the command then covers whole meshes.
            if(vertices.Count == 0) foreach(var uvGameObject in Objects) vertices.AddRange(uvGameObject.Edges);
            return new TriangleScaler(TriangleSelection.GetConnectedGroups(VertexPicking.GetVertexFaces(VertexPicking.GetConnectedVertices(vertices))));
        }

        public override UvCommand JoinEdges() {
            // Passes the session itself plus its Value2-filtered vertices to PointBreakCommand.
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new PointBreakCommand(uvGameObject, VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2)); });
        }

        /// <summary>
        /// WeldPointsCommand takes its arguments in the order allPoints, lerp, weldRadius, which
        /// differs from this method's parameter order.
        /// </summary>
        public override UvCommand ShiftBy(float lerp, bool allPoints, float weldRadius) {
            return ExecuteForEach(delegate (MeshEditSession uvGameObject) { return new WeldPointsCommand(uvGameObject, VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2), allPoints, lerp, weldRadius); });
        }
        /// <summary>
        /// Returns a weld for the first session that has both a SelectedEdges vertex found with
        /// limit 64f and at least one Value2-filtered vertex. It pairs the first filtered vertex
        /// with the found one, and passes false, 1f and -1f for allPoints, lerp and weldRadius.
        /// Returns null if no session qualifies.
        /// </summary>
        public override UvCommand NudgeBy(Vector4 mousePosition) {
            foreach(var uvGameObject in Objects) {
                var uvVertices = VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2);
                var cache = VertexPicking.FindNearestVertexWithin(uvGameObject.SelectedEdges, mousePosition, 64f);
                if(cache != null && uvVertices.Count > 0) {
                    var uvVertices2 = new List<ControlPoint> { uvVertices[0], cache };
                    return new WeldPointsCommand(uvGameObject, uvVertices2, false, 1f, -1f);
                }
            }
            return null;
        }

        /// <summary>
        /// Maps each session to the faces of its Value2-filtered vertices, leaving out sessions
        /// with none. Dictionary.Add throws ArgumentException if the same session appears twice in
        /// Objects.
        /// </summary>
        public override Dictionary<MeshEditSession, List<Triangle>> GetFacesByObject() {
            var result = new Dictionary<MeshEditSession, List<Triangle>>(Objects.Count);
            ForEachObject(delegate (MeshEditSession uvGameObject) {
                var uvEdges = VertexPicking.GetVertexFaces(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2));
                if(uvEdges.Count > 0) result.Add(uvGameObject, uvEdges);
            });
            return result;
        }

        /// <summary>
        /// Flattens the faces of every session into one list, without grouping by session.
        /// </summary>
        public override List<Triangle> GetFaces() {
            var result = new List<Triangle>();
            ForEachObject(delegate (MeshEditSession uvGameObject) { result.AddRange(VertexPicking.GetVertexFaces(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2))); });
            return result;
        }

        /// <summary>
        /// One face list per session, in Objects order; sessions with no faces add no entry.
        /// </summary>
        public override List<List<Triangle>> GetFaceGroups() {
            var result = new List<List<Triangle>>();
            ForEachObject(delegate (MeshEditSession uvGameObject) {
                var guEdges = VertexPicking.GetVertexFaces(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2));
                if(guEdges.Count > 0) result.Add(guEdges);
            });
            return result;
        }

        /// <summary>
        /// Unlike ProjectPoint, this scans every session and reads Edges filtered by uvDomain
        /// rather than SelectedEdges. distanceMin is shared by reference across sessions, and the
        /// result is the last non-null offset returned. The Vector3 mouse position is widened to
        /// Vector4 by Unity's implicit conversion.
        /// </summary>
        public Vector2? FindNearestPointFromVertex(Vector3 mousePosition, LayoutOptions uvDomain) {
            Vector2? result = null;
            var distanceMin = float.MaxValue;
            Vector2? uvResult;
            foreach(var uvGameObject in Objects) {
                uvResult = VertexPicking.GetSnapOffsetToVertex(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, uvDomain), mousePosition, ref distanceMin);
                if(uvResult != null) result = uvResult;
            }
            return result;
        }
    }
}
