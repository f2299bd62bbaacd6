/*
 * Answers selection queries and builds editing commands over the triangles of every
 * MeshEditSession in Objects. Queries filter each object's triangles by LayoutOptions.Value2 and
 * combine the per-object results. The command builders wrap per-object work in lambdas passed to
 * ExecuteForEach, ExecuteFirstMatch or ForEachObject from the base class. Picking builders take a
 * triangle flagged Value3 under the pointer and can widen it to its connected triangles. The Apply
 * methods either build fresh commands or update the children of a CompositeCommand returned by an
 * earlier call.
 */
using Core;
using App.Widgets;
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace UvEditing
{
    public class CommandFactory : UvSelectionBase
    {
        public CommandFactory(ref List<MeshEditSession> objects) : base(ref objects)
        {
        }

        public override SelectableBase HitTest(Vector4 mousePosition, LayoutOptions flags)
        {
            // Objects are tried in order and the first hit wins. Null is returned when no object
            // has a matching triangle at the pointer.
            SelectableBase result = null;
            foreach (MeshEditSession uvGameObject in Objects)
            {
                result = TriangleSelection.PickTriangleByFlags(uvGameObject.Triangles, mousePosition, flags);
                if (result != null)
                    break;
            }
            return result;
        }

        public override Rect? GetBounds()
        {
            // Starts empty, and each object's bounds are merged in with Encompass. Objects without
            // bounds are skipped, and null comes back when none of them had any.
            Rect? bounds = null;
            foreach (MeshEditSession uvGameObject in Objects)
            {
                Rect? objectBounds = TriangleSelection.GetBounds(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2));
                if (bounds.HasValue && objectBounds.HasValue)
                    bounds = new Rect?(global::Core.GeometryUtility.Encompass(bounds.Value, objectBounds.Value));
                else if (objectBounds.HasValue)
                    bounds = objectBounds;
            }
            return bounds;
        }

        public override int GetElementCount()
        {
            int num = 0;
            foreach (MeshEditSession uvGameObject in Objects)
                num += TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2).Count;
            return num;
        }

        public override Vector2 GetCenter()
        {
            // An axis gets a value only when every triangle whose flags equal Value2 has all three
            // corners at about the same coordinate on that axis, and all such triangles share that
            // coordinate. Otherwise, or when no triangle matches, the axis stays NaN. Example: two
            // triangles with every corner at x 0.5 give x 0.5, but corners at 0.5, 0.5 and 0.6
            // give NaN.
            Vector2 result = new Vector2(float.NaN, float.NaN);
            // These flags persist across objects: once an axis fails it stays NaN, and once both
            // axes fail the early return skips every later object.
            bool needX = true;
            bool needY = true;
            ForEachObject(uvGameObject =>
            {
                if (!needX && !needY)
                    return;
                List<Triangle> triangles = uvGameObject.Triangles;
                for (int index = triangles.Count - 1; index >= 0; --index)
                {
                    Triangle triangle = triangles[index];
                    // Flags must equal Value2 exactly here, so a triangle that carries further
                    // bits is ignored.
                    if (triangle.Flags == LayoutOptions.Value2)
                    {
                        if (needX)
                        {
                            if (!Mathf.Approximately(triangle.Corner0.PosX, triangle.Corner1.PosX) || !Mathf.Approximately(triangle.Corner1.PosX, triangle.Corner2.PosX))
                            {
                                needX = false;
                                result.x = float.NaN;
                                // This break leaves only the current object's loop; the early
                                // return at the top of the lambda handles the remaining objects.
                                if (!needX && !needY)
                                    break;
                            }
                            else
                            {
                                if (float.IsNaN(result.x))
                                {
                                    result.x = triangle.Corner0.PosX;
                                }
                                else if (!Mathf.Approximately(result.x, triangle.Corner0.PosX))
                                {
                                    needX = false;
                                    result.x = float.NaN;
                                    if (!needX && !needY)
                                        break;
                                }
                            }
                        }
                        if (needY)
                        {
                            if (!Mathf.Approximately(triangle.Corner0.PosY, triangle.Corner1.PosY) || !Mathf.Approximately(triangle.Corner1.PosY, triangle.Corner2.PosY))
                            {
                                needY = false;
                                result.y = float.NaN;
                                if (!needX && !needY)
                                    break;
                            }
                            else
                            {
                                if (float.IsNaN(result.y))
                                {
                                    result.y = triangle.Corner0.PosY;
                                }
                                else if (!Mathf.Approximately(result.y, triangle.Corner0.PosY))
                                {
                                    needY = false;
                                    result.y = float.NaN;
                                    if (!needX && !needY)
                                        break;
                                }
                            }
                        }
                    }
                }
            });
            return result;
        }

        public override void Invalidate()
        {
            // Each object's HiddenPoints is replaced with the result of GetEdgesOutside for its
            // filtered triangles.
            foreach (MeshEditSession uvGameObject in Objects)
                uvGameObject.HiddenPoints = TriangleSelection.GetEdgesOutside(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2));
        }

        public override Vector2? ProjectPoint(Vector4 mousePosition)
        {
            // Always returns an empty value, so this selection projects no point.
            return new Vector2?();
        }

        public override UvCommand MoveAt(Vector4 mousePosition, bool fullObject)
        {
            return ExecuteFirstMatch(uvGameObject =>
            {
                // Returns null for an object that has no Value3 triangle under the pointer.
                Triangle triangle = TriangleSelection.PickTriangleByFlags(uvGameObject.Triangles, mousePosition, LayoutOptions.Value3);
                if (triangle == null)
                    return null;
                List<Triangle> list = new List<Triangle>();
                list.Add(triangle);
                // With fullObject set, the single picked triangle is widened to all triangles
                // connected to it.
                if (fullObject)
                    list = TriangleSelection.GetConnectedTriangles(list);
                // Flags Value1 and Value2 are passed in this order; RotateAt and RotateInView pass
                // them swapped.
                return new SetElementFlagsCommand<Triangle>(list, LayoutOptions.Value1, LayoutOptions.Value2);
            }, true);
        }

        public override UvCommand MoveInView(SceneView sceneView, Vector2 mousePosition, bool fullObject)
        {
            return ExecuteFirstMatch(uvGameObject =>
            {
                // Same as MoveAt, except that picking goes through the scene view and also
                // receives the object's Source.
                Triangle triangle = TriangleSelection.PickTriangleAtPoint(uvGameObject.Source, sceneView, uvGameObject.Triangles, mousePosition, LayoutOptions.Value3);
                if (triangle == null)
                    return null;
                List<Triangle> list = new List<Triangle>();
                list.Add(triangle);
                if (fullObject)
                    list = TriangleSelection.GetConnectedTriangles(list);
                return new SetElementFlagsCommand<Triangle>(list, LayoutOptions.Value1, LayoutOptions.Value2);
            }, true);
        }

        public override UvCommand ResetPosition()
        {
            // Covers every triangle of the object, not only the filtered ones.
            return ExecuteFirstMatch(uvGameObject => new SetElementFlagsCommand<Triangle>(uvGameObject.Triangles, LayoutOptions.Value1, LayoutOptions.Value2), false);
        }

        public override UvCommand RotateAt(Vector4 mousePosition, bool fullObject)
        {
            return ExecuteFirstMatch(uvGameObject =>
            {
                Triangle triangle = TriangleSelection.PickTriangleByFlags(uvGameObject.Triangles, mousePosition, LayoutOptions.Value3);
                if (triangle == null)
                    return null;
                List<Triangle> list = new List<Triangle>();
                list.Add(triangle);
                if (fullObject)
                    list = TriangleSelection.GetConnectedTriangles(list);
                return new SetElementFlagsCommand<Triangle>(list, LayoutOptions.Value2, LayoutOptions.Value1);
            }, true);
        }

        public override UvCommand RotateInView(SceneView sceneView, Vector2 mousePosition, bool fullObject)
        {
            return ExecuteFirstMatch(uvGameObject =>
            {
                Triangle triangle = TriangleSelection.PickTriangleAtPoint(uvGameObject.Source, sceneView, uvGameObject.Triangles, mousePosition, LayoutOptions.Value3);
                if (triangle == null)
                    return null;
                List<Triangle> list = new List<Triangle>();
                list.Add(triangle);
                if (fullObject)
                    list = TriangleSelection.GetConnectedTriangles(list);
                return new SetElementFlagsCommand<Triangle>(list, LayoutOptions.Value2, LayoutOptions.Value1);
            }, true);
        }

        public override UvCommand ScaleToRect(Rect rect, bool fullObject)
        {
            return ExecuteForEach(uvGameObject =>
            {
                // Triangles are taken by rectangle with Value1, and the command receives Value1
                // then Value2. FitToRect uses Value2 both for the filter and as the first
                // argument.
                List<Triangle> list = TriangleSelection.FilterByRect(uvGameObject.Triangles, rect, LayoutOptions.Value1);
                if (fullObject)
                    list = TriangleSelection.GetConnectedTriangles(list);
                return new SetElementFlagsCommand<Triangle>(list, LayoutOptions.Value1, LayoutOptions.Value2);
            });
        }

        public override UvCommand ScaleToRectInView(SceneView sceneView, Rect rect, bool fullObject)
        {
            return ExecuteForEach(uvGameObject =>
            {
                // Screen-space variant: the rectangle is tested through the scene view, with the
                // object's Source passed along.
                List<Triangle> list = TriangleSelection.FilterByScreenRect(uvGameObject.Source, sceneView, uvGameObject.Triangles, rect, LayoutOptions.Value1);
                if (fullObject)
                    list = TriangleSelection.GetConnectedTriangles(list);
                return new SetElementFlagsCommand<Triangle>(list, LayoutOptions.Value1, LayoutOptions.Value2);
            });
        }

        public override UvCommand FitToRect(Rect rect, bool fullObject)
        {
            return ExecuteForEach(uvGameObject =>
            {
                List<Triangle> list = TriangleSelection.FilterByRect(uvGameObject.Triangles, rect, LayoutOptions.Value2);
                if (fullObject)
                    list = TriangleSelection.GetConnectedTriangles(list);
                return new SetElementFlagsCommand<Triangle>(list, LayoutOptions.Value2, LayoutOptions.Value1);
            });
        }

        public override UvCommand FitToRectInView(SceneView sceneView, Rect rect, bool fullObject)
        {
            return ExecuteForEach(uvGameObject =>
            {
                List<Triangle> list = TriangleSelection.FilterByScreenRect(uvGameObject.Source, sceneView, uvGameObject.Triangles, rect, LayoutOptions.Value2);
                if (fullObject)
                    list = TriangleSelection.GetConnectedTriangles(list);
                return new SetElementFlagsCommand<Triangle>(list, LayoutOptions.Value2, LayoutOptions.Value1);
            });
        }

        public override UvCommand MirrorHorizontal()
        {
            // Acts on all of the object's triangles rather than a filtered subset.
            return ExecuteForEach(uvGameObject => new SelectionFlipper<Triangle>(uvGameObject.Triangles));
        }

        public override UvCommand MirrorVertical()
        {
            return ExecuteForEach(uvGameObject => new SetElementFlagsCommand<Triangle>(uvGameObject.Triangles, LayoutOptions.Value2, LayoutOptions.Value1));
        }

        public override UvCommand RotateClockwise()
        {
            // Passes only the filtered triangles; RotateCounterClockwise does the same with
            // MarkFacesCommand.
            return ExecuteForEach(uvGameObject => new TriangleSelectCommand(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2)));
        }

        public override UvCommand RotateCounterClockwise()
        {
            return ExecuteForEach(uvGameObject => new MarkFacesCommand(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2)));
        }

        public override UvCommand Reverse()
        {
            // The filtered triangles are widened to their connected triangles before the flag
            // command is built.
            return ExecuteForEach(uvGameObject => new SetElementFlagsCommand<Triangle>(TriangleSelection.GetConnectedTriangles(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2)), LayoutOptions.Value1, LayoutOptions.Value2));
        }

        public override UvCommand ScaleBy(float value)
        {
            return ExecuteForEach(uvGameObject => new UniformScaleCommand(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2), value));
        }

        public override UvCommand OffsetBy(float value)
        {
            return ExecuteForEach(uvGameObject => new AmountCommand(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2), value));
        }

        public override UvCommand ApplyWith(Vector2 moveVector, UvCommand previousCommand)
        {
            // A non-null previousCommand must be a CompositeCommand whose children are all
            // MoveCommand2, or the casts throw InvalidCastException. Its children are moved
            // further by moveVector, and the same instance is returned instead of a new one.
            if (previousCommand != null)
            {
                ((CompositeCommand)previousCommand).ForEachCommand(prevConcreteCommand => ((MoveCommand2)prevConcreteCommand).MoveBy(moveVector));
                return previousCommand;
            }
            // On the first call, one MoveCommand2 is built per object over its filtered triangles.
            return ExecuteForEach(uvGameObject => new MoveCommand2(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2), moveVector));
        }

        public override UvCommand ApplyAt(float angle, float aspect, Vector2 pivotPoint, UvCommand previousCommand)
        {
            // When reusing, only angle reaches RotateBy; aspect and pivotPoint keep the values
            // given when the commands were first built.
            if (previousCommand != null)
            {
                ((CompositeCommand)previousCommand).ForEachCommand(prevConcreteCommand => ((RotateFacesCommand)prevConcreteCommand).RotateBy(angle));
                return previousCommand;
            }
            return ExecuteForEach(uvGameObject => new RotateFacesCommand(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2), angle, aspect, pivotPoint));
        }

        public override UvCommand ApplyBetween(Vector2 scale, Vector2 pivotPoint, UvCommand previousCommand)
        {
            // When reusing, only scale reaches ScaleBy; the pivot stays the one from the first
            // call.
            if (previousCommand != null)
            {
                ((CompositeCommand)previousCommand).ForEachCommand(prevConcreteCommand => ((ScaleFacesCommand)prevConcreteCommand).ScaleBy(scale));
                return previousCommand;
            }
            return ExecuteForEach(uvGameObject => new ScaleFacesCommand(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2), scale, pivotPoint));
        }

        public override UvCommand SnapToGrid()
        {
            // Applies to all triangles of the object.
            return ExecuteForEach(uvGameObject => new SetElementFlagsCommand<Triangle>(uvGameObject.Triangles, LayoutOptions.Value2, LayoutOptions.Value4));
        }

        public override UvCommand AlignToAxis()
        {
            return ExecuteForEach(uvGameObject =>
            {
                // The filtered triangles, their unique edges and their unique points each get
                // their own flag command, gathered into one composite per object.
                List<Triangle> triangles = TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2);
                List<Edge> edges = TriangleSelection.GetUniqueEdges(triangles);
                List<ControlPoint> points = TriangleSelection.GetUniquePoints(triangles);
                CompositeCommand command = new CompositeCommand();
                command.Add(new SetElementFlagsCommand<Triangle>(triangles, LayoutOptions.Value2, LayoutOptions.Value8));
                command.Add(new SetElementFlagsCommand<Edge>(edges, LayoutOptions.Value7, LayoutOptions.Value8, false));
                command.Add(new SetElementFlagsCommand<ControlPoint>(points, LayoutOptions.Value7, LayoutOptions.Value8, false));
                return command;
            });
        }

        public override UvCommand ApplyPivot(EditMode from)
        {
            return ExecuteForEach(uvGameObject =>
            {
                List<Triangle> triangles;
                // The source set depends on the mode. Value1 goes through the object's Points and
                // SegmentMath, Value0 goes through its Edges and VertexPicking, and Locked uses
                // the filtered triangles directly. Any other mode gives null for that object.
                switch (from)
                {
                    case EditMode.Value1:
                        triangles = SegmentMath.GetEdgeFaces(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2));
                        break;
                    case EditMode.Value0:
                        triangles = VertexPicking.GetVertexFaces(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2));
                        break;
                    case EditMode.Locked:
                        triangles = TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2);
                        break;
                    default:
                        return null;
                }
                CompositeCommand command = new CompositeCommand();
                // The first command covers every triangle of the object with Value2 then Value1.
                // The second covers only the chosen triangles, with the arguments swapped.
                command.Add(new SetElementFlagsCommand<Triangle>(uvGameObject.Triangles, LayoutOptions.Value2, LayoutOptions.Value1));
                command.Add(new SetElementFlagsCommand<Triangle>(triangles, LayoutOptions.Value1, LayoutOptions.Value2));
                return command;
            });
        }

        public override UvCommand ApplySnap(DisplayMode align)
        {
            // Point groups from all objects are collected so that one shared bounding box is
            // computed over every group together. AlignCommand then aligns each group against that
            // box.
            List<ControlPoint> allPoints = new List<ControlPoint>();
            List<List<ControlPoint>> groups = new List<List<ControlPoint>>();
            foreach (MeshEditSession uvGameObject in Objects)
            {
                List<ControlPoint> points = TriangleSelection.GetUniquePoints(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2));
                List<List<ControlPoint>> pointGroups = VertexPicking.GetConnectedVertexGroups(points);
                for (int index = pointGroups.Count - 1; index >= 0; --index)
                {
                    List<ControlPoint> group = pointGroups[index];
                    allPoints.AddRange(group);
                    groups.Add(group);
                }
            }
            Rect? bounds = VertexPicking.GetVerticesBounds(allPoints);
            // Without bounds no command is built, and null is returned.
            if (!bounds.HasValue)
                return null;
            return new AlignCommand(groups, bounds.Value, align);
        }

        public override UvCommand SplitEdges()
        {
            List<Triangle> triangles = new List<Triangle>();
            foreach (MeshEditSession uvGameObject in Objects)
                triangles.AddRange(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2));
            // When no object has filtered triangles, every triangle of every object is used
            // instead.
            if (triangles.Count == 0)
            {
                foreach (MeshEditSession uvGameObject in Objects)
                    triangles.AddRange(uvGameObject.Triangles);
            }
            // A single TriangleScaler receives the connected groups from all objects, rather than
            // one command per object.
            return new TriangleScaler(TriangleSelection.GetConnectedGroups(triangles));
        }

        public override UvCommand JoinEdges()
        {
            return ExecuteForEach(uvGameObject => new LineBreakCommand(uvGameObject, TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2)));
        }

        public override UvCommand ShiftBy(float lerp, bool allPoints, float weldRadius)
        {
            // The arguments are reordered for WeldPointsCommand: allPoints, then lerp, then
            // weldRadius.
            return ExecuteForEach(uvGameObject => new WeldPointsCommand(uvGameObject, TriangleSelection.GetUniquePoints(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2)), allPoints, lerp, weldRadius));
        }

        public override UvCommand NudgeBy(Vector4 offset)
        {
            // Always returns null; no nudge command is built.
            return null;
        }

        public override Dictionary<MeshEditSession, List<Triangle>> GetFacesByObject()
        {
            // Capacity is the object count, but objects with no filtered triangles are left out,
            // so the map may hold fewer entries.
            Dictionary<MeshEditSession, List<Triangle>> result = new Dictionary<MeshEditSession, List<Triangle>>(Objects.Count);
            ForEachObject(uvGameObject =>
            {
                List<Triangle> triangles = TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2);
                if (triangles.Count <= 0)
                    return;
                result.Add(uvGameObject, triangles);
            });
            return result;
        }

        public override List<Triangle> GetFaces()
        {
            List<Triangle> result = new List<Triangle>();
            // Filtered triangles of all objects, in one flat list.
            ForEachObject(uvGameObject => result.AddRange(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2)));
            return result;
        }

        public override List<List<Triangle>> GetFaceGroups()
        {
            // One list per object that has filtered triangles. Objects without any add no entry,
            // and the lists carry no reference back to their object.
            List<List<Triangle>> result = new List<List<Triangle>>();
            ForEachObject(uvGameObject =>
            {
                List<Triangle> triangles = TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2);
                if (triangles.Count <= 0)
                    return;
                result.Add(triangles);
            });
            return result;
        }
    }
}
