/*
 * Builds edge-level UV commands and queries over the MeshEditSession list held by the base class.
 * Many operations read each session's Points edges, often narrowed with FilterEdgesByFlags to the
 * Value2 flag, and wrap them in a UvCommand. The per-object work is done by a small private state
 * class: its fields carry the call's arguments into a UvObjectSelector delegate, which is passed
 * to ExecuteForEach or ExecuteFirstMatch. Queries such as GetCenter, GetBounds and the face
 * getters walk the same sessions and fold the results into one value. Invalidate rebuilds each
 * session's SelectedPoints, and ProjectPoint and NudgeBy read that list, so those two see the
 * edges found by the last Invalidate call. The ApplyWith, ApplyAt and ApplyBetween methods can
 * take an already built composite and update its children in place.
 */
using System;
using System.Collections.Generic;
using App.Widgets;
using Core;
using UnityEditor;
using UnityEngine;

namespace UvEditing {
public class SelectionCommands : UvSelectionBase {
   public SelectionCommands(ref List<MeshEditSession> uvGameObjects) : base(ref uvGameObjects) {
   }
   /// <summary>
   /// Finds a U and/or V coordinate shared by every edge whose Flags equal Value2, across all
   /// sessions. needX and needY say which axes are still candidates, and result holds the value
   /// found so far, with NaN meaning not yet seeded or given up.
   /// </summary>
   private sealed class AlignmentSearch {
      public Vector2 result;
      public bool needX;
      public bool needY;
      public void CollectAlignment(MeshEditSession gameObject) {
         // Once both axes are given up, later sessions passed in by ForEachObject return here at
         // once, so the result stays fixed.
         if (!this.needX && !this.needY) return;
         List<Edge> uvTriangles = gameObject.Points;
         // The edges are scanned from last to first. The order only matters for which edge seeds
         // the value, because every later edge must match that value approximately.
         for (int i = uvTriangles.Count - 1; i >= 0; i--) {
            Edge uvTriangle = uvTriangles[i];
            // This is an exact equality test on Flags, not a call to FilterEdgesByFlags, so an
            // edge with any other flag combination is skipped.
            if (uvTriangle.Flags == LayoutOptions.Value2) {
               if (this.needX) {
                  // An edge whose two ends differ in X rules out a shared X. Example: an edge from
                  // (0.5, 0) to (0.5, 1) keeps X at 0.5, but it also sets Y to NaN because its Y
                  // ends differ.
                  if (!Mathf.Approximately(uvTriangle.Start.PosX, uvTriangle.End.PosX)) {
                     this.needX = false;
                     this.result.x = float.NaN;
                     if (!this.needX && !this.needY) return;
                  } else {
                     // The first qualifying edge seeds the value. Each later one must match it
                     // within Mathf.Approximately, or the axis is abandoned and set to NaN for
                     // good.
                     if (float.IsNaN(this.result.x)) {
                        this.result.x = uvTriangle.Start.PosX;
                     } else if (!Mathf.Approximately(this.result.x, uvTriangle.Start.PosX)) {
                        this.needX = false;
                        this.result.x = float.NaN;
                        if (!this.needX && !this.needY) return;
                     }
                  }
               }
               // The same test as for X, applied independently to Y, so one axis can survive while
               // the other is dropped.
               if (this.needY) {
                  if (!Mathf.Approximately(uvTriangle.Start.PosY, uvTriangle.End.PosY)) {
                     this.needY = false;
                     this.result.y = float.NaN;
                     if (!this.needX && !this.needY) return;
                  } else {
                     if (float.IsNaN(this.result.y)) {
                        this.result.y = uvTriangle.Start.PosY;
                     } else if (!Mathf.Approximately(this.result.y, uvTriangle.Start.PosY)) {
                        this.needY = false;
                        this.result.y = float.NaN;
                        if (!this.needX && !this.needY) return;
                     }
                  }
               }
            }
         }
      }
   }
   
   /// <summary>
   /// Returns the hit from the first session in Objects order that yields a non-null edge, using
   /// the caller's side flag. Later sessions are not tested even if they hold a closer edge.
   /// </summary>
   public override SelectableBase HitTest(Vector4 mousePosition, LayoutOptions side) {
      SelectableBase uvVertex = null;
      foreach (MeshEditSession uvGameObject in this.Objects) {
         uvVertex = SegmentMath.FindNearestFlaggedEdge(uvGameObject.Points, mousePosition, side);
         if (uvVertex != null) {
            break;
         }
      }
      return uvVertex;
   }
   
   /// <summary>
   /// Unions the bounds of each session's Value2 edges with GeometryUtility.Encompass. Sessions
   /// with no bounds are skipped, and the result stays null when no session has any.
   /// </summary>
   public override Nullable<Rect> GetBounds() {
      Nullable<Rect> bounds = null;
      foreach (MeshEditSession uvGameObject in this.Objects) {
         Nullable<Rect> objectBounds = SegmentMath.GetEdgesBounds(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2));
         if (bounds.HasValue && objectBounds.HasValue) bounds = Core.GeometryUtility.Encompass(bounds.Value, objectBounds.Value);
         else if (objectBounds.HasValue) bounds = objectBounds;
      }
      return bounds;
   }
   
   /// <summary>
   /// Sums the Value2 edge counts over all sessions. An edge shared between sessions would be
   /// counted once per session.
   /// </summary>
   public override int GetElementCount() {
      int count = 0;
      foreach (MeshEditSession uvGameObject in this.Objects) count += SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2).Count;
      return count;
   }
   
   /// <summary>
   /// Holds the mouse position and the fullObject switch for MoveAt. It looks for the nearest edge
   /// carrying Value3 and builds a SetElementFlagsCommand with Value1 then Value2.
   /// </summary>
   private sealed class PointPickState {
      public Vector4 mousePosition;
      public bool fullObject;
      public UvCommand PickCommandTarget(MeshEditSession uvGameObject) {
         Edge uvTriangle = SegmentMath.FindNearestFlaggedEdge(uvGameObject.Points, this.mousePosition, LayoutOptions.Value3);
         // No edge near the cursor in this session gives null, not an empty command.
         if (uvTriangle == null) return null;
         List<Edge> uvFaces = new List<Edge>();
         uvFaces.Add(uvTriangle);
         // With fullObject, the single hit edge is widened to every edge connected to it before
         // the command is built.
         if (this.fullObject) uvFaces = SegmentMath.GetConnectedEdges(uvFaces);
         return new SetElementFlagsCommand<Edge>(uvFaces, LayoutOptions.Value1, LayoutOptions.Value2);
      }
   }
   
   /// <summary>
   /// Scene-view form of PointPickState. It finds the edge with FindEdgeUnderCursor using the
   /// session's Source and the SceneView, taking a 2D mouse position instead of a Vector4.
   /// </summary>
   private sealed class SceneViewPointPickState {
      public SceneView sceneView;
      public Vector2 mousePosition;
      public bool fullObject;
      public UvCommand PickCommandTargetInView(MeshEditSession uvGameObject) {
         Edge uvTriangle = SegmentMath.FindEdgeUnderCursor(uvGameObject.Source, this.sceneView, uvGameObject.Points, this.mousePosition, LayoutOptions.Value3);
         if (uvTriangle == null) return null;
         List<Edge> uvFaces = new List<Edge>();
         uvFaces.Add(uvTriangle);
         if (this.fullObject) uvFaces = SegmentMath.GetConnectedEdges(uvFaces);
         return new SetElementFlagsCommand<Edge>(uvFaces, LayoutOptions.Value1, LayoutOptions.Value2);
      }
   }
   
   /// <summary>
   /// The same picking as PointPickState, but the flag arguments are passed in the opposite order,
   /// Value2 then Value1.
   /// </summary>
   private sealed class PointPickAltState {
      public Vector4 mousePosition;
      public bool fullObject;
      public UvCommand PickAltCommandTarget(MeshEditSession uvGameObject) {
         Edge uvTriangle = SegmentMath.FindNearestFlaggedEdge(uvGameObject.Points, this.mousePosition, LayoutOptions.Value3);
         if (uvTriangle == null) return null;
         List<Edge> uvFaces = new List<Edge>();
         uvFaces.Add(uvTriangle);
         if (this.fullObject) uvFaces = SegmentMath.GetConnectedEdges(uvFaces);
         return new SetElementFlagsCommand<Edge>(uvFaces, LayoutOptions.Value2, LayoutOptions.Value1);
      }
   }
   
   /// <summary>
   /// Scene-view counterpart of PointPickAltState, with the same reversed Value2, Value1 argument
   /// order.
   /// </summary>
   private sealed class SceneViewPointPickAltState {
      public SceneView sceneView;
      public Vector2 mousePosition;
      public bool fullObject;
      public UvCommand PickAltCommandTargetInView(MeshEditSession uvGameObject) {
         Edge uvTriangle = SegmentMath.FindEdgeUnderCursor(uvGameObject.Source, this.sceneView, uvGameObject.Points, this.mousePosition, LayoutOptions.Value3);
         if (uvTriangle == null) return null;
         List<Edge> uvFaces = new List<Edge>();
         uvFaces.Add(uvTriangle);
         if (this.fullObject) uvFaces = SegmentMath.GetConnectedEdges(uvFaces);
         return new SetElementFlagsCommand<Edge>(uvFaces, LayoutOptions.Value2, LayoutOptions.Value1);
      }
   }
   
   /// <summary>
   /// Collects the Value1 edges inside the rect and builds a Value1, Value2 command. Unlike the
   /// point pickers it never returns null, so an empty rect still yields a command over an empty
   /// list.
   /// </summary>
   private sealed class RectPickState {
      public Rect rect;
      public bool fullObject;
      public UvCommand SelectRectTarget(MeshEditSession uvGameObject) {
         List<Edge> uvFaces = SegmentMath.FilterEdgesInBounds(uvGameObject.Points, this.rect, LayoutOptions.Value1);
         if (this.fullObject) uvFaces = SegmentMath.GetConnectedEdges(uvFaces);
         return new SetElementFlagsCommand<Edge>(uvFaces, LayoutOptions.Value1, LayoutOptions.Value2);
      }
   }
   
   /// <summary>
   /// Same as RectPickState, but the rect is tested in screen space through the session's Source
   /// and the given SceneView.
   /// </summary>
   private sealed class SceneViewRectPickState {
      public SceneView sceneView;
      public Rect rect;
      public bool fullObject;
      public UvCommand SelectRectTargetInView(MeshEditSession uvGameObject) {
         List<Edge> uvFaces = SegmentMath.FilterEdgesInScreenRect(uvGameObject.Source, this.sceneView, uvGameObject.Points, this.rect, LayoutOptions.Value1);
         if (this.fullObject) uvFaces = SegmentMath.GetConnectedEdges(uvFaces);
         return new SetElementFlagsCommand<Edge>(uvFaces, LayoutOptions.Value1, LayoutOptions.Value2);
      }
   }
   
   /// <summary>
   /// The rect filter here uses Value2 instead of Value1, and the command flags are reversed to
   /// Value2, Value1.
   /// </summary>
   private sealed class RectPickAltState {
      public Rect rect;
      public bool fullObject;
      public UvCommand SelectRectAltTarget(MeshEditSession uvGameObject) {
         List<Edge> uvFaces = SegmentMath.FilterEdgesInBounds(uvGameObject.Points, this.rect, LayoutOptions.Value2);
         if (this.fullObject) uvFaces = SegmentMath.GetConnectedEdges(uvFaces);
         return new SetElementFlagsCommand<Edge>(uvFaces, LayoutOptions.Value2, LayoutOptions.Value1);
      }
   }
   
   /// <summary>
   /// Screen-space form of RectPickAltState, with the same Value2 filter and reversed argument
   /// order.
   /// </summary>
   private sealed class SceneViewRectPickAltState {
      public SceneView sceneView;
      public Rect rect;
      public bool fullObject;
      public UvCommand SelectRectAltTargetInView(MeshEditSession uvGameObject) {
         List<Edge> uvFaces = SegmentMath.FilterEdgesInScreenRect(uvGameObject.Source, this.sceneView, uvGameObject.Points, this.rect, LayoutOptions.Value2);
         if (this.fullObject) uvFaces = SegmentMath.GetConnectedEdges(uvFaces);
         return new SetElementFlagsCommand<Edge>(uvFaces, LayoutOptions.Value2, LayoutOptions.Value1);
      }
   }
   
   /// <summary>
   /// ScaleBy uses this state. It passes the value to an OffsetCommand over the session's Value2
   /// edges.
   /// </summary>
   private sealed class ValueScaleState {
      public float value;
      public UvCommand CreateScaleTarget(MeshEditSession uvGameObject) {
         return new OffsetCommand(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2), this.value);
      }
   }
   
   /// <summary>
   /// OffsetBy uses this state. It passes the value to a SizeCommand over the session's Value2
   /// edges.
   /// </summary>
   private sealed class ValueOffsetState {
      public float value;
      public UvCommand CreateOffsetTarget(MeshEditSession uvGameObject) {
         return new SizeCommand(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2), this.value);
      }
   }
   
   /// <summary>
   /// ApplyWith uses this state in two ways: CreateMoveTarget builds a fresh MoveCommand per
   /// session, and ApplyMove pushes the same vector into an existing one.
   /// </summary>
   private sealed class MoveState {
      public Vector2 moveVector;
      /// <summary>
      /// The cast requires every child of the composite to be a MoveCommand; any other child type
      /// throws InvalidCastException.
      /// </summary>
      public void ApplyMove(UvCommand prevConcreteCommand) {
         ((MoveCommand)prevConcreteCommand).MoveBy(this.moveVector);
      }
      public UvCommand CreateMoveTarget(MeshEditSession uvGameObject) {
         return new MoveCommand(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2), this.moveVector);
      }
   }
   
   /// <summary>
   /// ApplyRotation forwards only the angle to the existing commands. The aspect and pivot are used
   /// only when CreateRotateTarget builds new commands.
   /// </summary>
   private sealed class RotateState {
      public float angle;
      public float aspect;
      public Vector2 pivotPoint;
      public void ApplyRotation(UvCommand prevConcreteCommand) {
         ((RotateUvCommand)prevConcreteCommand).Rotate(this.angle);
      }
      public UvCommand CreateRotateTarget(MeshEditSession uvGameObject) {
         return new RotateUvCommand(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2), this.angle, this.aspect, this.pivotPoint);
      }
   }
   
   /// <summary>
   /// ApplyScale forwards only the scale. The pivot is used only when CreateScaleTarget builds new
   /// commands.
   /// </summary>
   private sealed class ScaleState {
      public Vector2 scale;
      public Vector2 pivotPoint;
      public void ApplyScale(UvCommand prevConcreteCommand) {
         ((ScaleEdgesCommand)prevConcreteCommand).ScaleBy(this.scale);
      }
      public UvCommand CreateScaleTarget(MeshEditSession uvGameObject) {
         return new ScaleEdgesCommand(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2), this.scale, this.pivotPoint);
      }
   }
   
   /// <summary>
   /// Gathers edges from the element kind named by the from field. Vertices, edges and triangles
   /// carrying Value2 are each turned into edges. Any other EditMode gives null for the session.
   /// </summary>
   private sealed class SourceState {
      public EditMode from;
      public UvCommand CreateSourceTarget(MeshEditSession uvGameObject) {
         List<Edge> uvFaces;
         switch (this.from) {
         case EditMode.Value0:
             uvFaces = VertexPicking.GetVertexEdges(VertexPicking.FilterVerticesByFlags(uvGameObject.Edges, LayoutOptions.Value2));
             break;
         case EditMode.Value1:
             uvFaces = SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2);
             break;
         case EditMode.Locked:
             uvFaces = TriangleSelection.GetUniqueEdges(TriangleSelection.FilterByFlags(uvGameObject.Triangles, LayoutOptions.Value2));
             break;
         default:
             return null;
         }
         // The composite first holds a command over all of the session's edges with Value2,
         // Value1. It then holds one over just the gathered edges with Value1, Value2. The
         // gathered edges appear in both children.
         CompositeCommand root = new CompositeCommand();
         root.Add(new SetElementFlagsCommand<Edge>(uvGameObject.Points, LayoutOptions.Value2, LayoutOptions.Value1));
         root.Add(new SetElementFlagsCommand<Edge>(uvFaces, LayoutOptions.Value1, LayoutOptions.Value2));
         return root;
      }
   }
   
   /// <summary>
   /// Collects the vertices of the session's Value2 edges and passes them, with allPoints, lerp and
   /// weldRadius unchanged, to a WeldPointsCommand for that session.
   /// </summary>
   private sealed class WeldState {
      public float lerp;
      public bool allPoints;
      public float weldRadius;
      public UvCommand CreateWeldTarget(MeshEditSession uvGameObject) {
         return new WeldPointsCommand(uvGameObject, SegmentMath.GetEdgeVertices(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2)), this.allPoints, this.lerp, this.weldRadius);
      }
   }
   
   /// <summary>
   /// Maps each session to the faces of its Value2 edges. Sessions with no such faces get no entry.
   /// Dictionary.Add throws if the same session appears twice in Objects.
   /// </summary>
   private sealed class ElementMapState {
      public Dictionary<MeshEditSession, List<Triangle>> result;
      public void MapElementsByObject(MeshEditSession uvGameObject) {
         List<Triangle> contour = SegmentMath.GetEdgeFaces(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2));
         if (contour.Count > 0) this.result.Add(uvGameObject, contour);
      }
   }
   
   /// <summary>
   /// Appends every session's faces to one flat list without removing duplicates across sessions.
   /// </summary>
   private sealed class ElementListState {
      public List<Triangle> result;
      public void AddElements(MeshEditSession uvGameObject) {
         this.result.AddRange(SegmentMath.GetEdgeFaces(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2)));
      }
   }
   
   /// <summary>
   /// Keeps one face list per session and skips the empty ones, so the group count can be smaller
   /// than the session count.
   /// </summary>
   private sealed class ElementGroupState {
      public List<List<Triangle>> result;
      public void AddElementGroup(MeshEditSession uvGameObject) {
         List<Triangle> contour = SegmentMath.GetEdgeFaces(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2));
         if (contour.Count > 0) this.result.Add(contour);
      }
   }
   
   /// <summary>
   /// Builds a rotation only when the session has exactly one Value2 edge; any other count gives
   /// null. The rotation turns that edge to the nearest axis direction about its midpoint.
   /// </summary>
   private sealed class AngleState {
      public float aspect;
      public UvCommand CreateAngleTarget(MeshEditSession uvGameObject) {
         var uvTriangles = SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2);
         if (uvTriangles.Count == 1) {
            Edge uvTriangle = uvTriangles[0];
            ControlPoint uvVertex0 = uvTriangle.Start;
            ControlPoint uvVertex2 = uvTriangle.End;
            Vector2 direction = new Vector2(uvVertex2.PosX - uvVertex0.PosX, uvVertex2.PosY - uvVertex0.PosY);
            // Atan2 gives the edge direction in degrees in the range -180 to 180. Each DeltaAngle
            // call below gives the signed shortest turn, between -180 and 180, from that direction
            // to one axis.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            float delta0 = Mathf.DeltaAngle(angle, 0f);
            float delta90 = Mathf.DeltaAngle(angle, 90f);
            float delta180 = Mathf.DeltaAngle(angle, 180f);
            float delta270 = Mathf.DeltaAngle(angle, 270f);
            // The smallest turn wins. Example: an edge from (0,0) to (1,0.2) is at about 11.31
            // degrees, with deltas -11.31, 78.69, 168.69 and -101.31, so it is turned by -11.31.
            // At exactly 45 degrees the strict less-than picks the 90 degree delta, and later ties
            // keep the earlier choice.
            if (Mathf.Abs(delta0) < Mathf.Abs(delta90)) angle = delta0; else angle = delta90;
            if (Mathf.Abs(angle) > Mathf.Abs(delta180)) angle = delta180;
            if (Mathf.Abs(angle) > Mathf.Abs(delta270)) angle = delta270;
            // The rotation is applied to every edge connected to the measured edge, not just that
            // edge. The angle is converted to radians and the pivot is the edge midpoint.
            uvTriangles = SegmentMath.GetConnectedEdges(uvTriangles);
            return new RotateUvCommand(uvTriangles, angle * Mathf.Deg2Rad, this.aspect, new Vector2((uvVertex0.PosX + uvVertex2.PosX) / 2f, (uvVertex0.PosY + uvVertex2.PosY) / 2f));
         }
         return null;
      }
   }
   
   /// <summary>
   /// Each component is the shared coordinate found by AlignmentSearch. A component is NaN when the
   /// edges disagree on that axis or when no edge has Flags equal to Value2.
   /// </summary>
   public override Vector2 GetCenter() {
      AlignmentSearch state = new AlignmentSearch();
      state.result = new Vector2(float.NaN, float.NaN);
      state.needX = true;
      state.needY = true;
      this.ForEachObject(state.CollectAlignment);
      return state.result;
   }
   
   /// <summary>
   /// Stores the edges adjacent to each session's Value2 edges in SelectedPoints. ProjectPoint and
   /// NudgeBy search that list.
   /// </summary>
   public override void Invalidate() {
      foreach (MeshEditSession item in this.Objects) item.SelectedPoints = SegmentMath.FindAdjacentEdges(SegmentMath.FilterEdgesByFlags(item.Points, LayoutOptions.Value2));
   }
   
   /// <summary>
   /// The distance is shared by reference across sessions, but the loop stops at the first session
   /// that returns an offset.
   /// </summary>
   public override Nullable<Vector2> ProjectPoint(Vector4 mousePosition) {
      Nullable<Vector2> result = null;
      float distance = float.MaxValue;
      foreach (MeshEditSession uvGameObject in this.Objects) {
         result = SegmentMath.GetSnapOffsetToEdge(uvGameObject.SelectedPoints, mousePosition, ref distance);
         if (result.HasValue) {
            break;
         }
      }
      return result;
   }
   
   public override UvCommand MoveAt(Vector4 mousePosition, bool fullObject) {
      PointPickState state = new PointPickState();
      state.mousePosition = mousePosition;
      state.fullObject = fullObject;
      // MoveAt builds its picking state and hands its PickCommandTarget to ExecuteFirstMatch with
      // true.
      return this.ExecuteFirstMatch(new UvSelectionBase.UvObjectSelector(state.PickCommandTarget), true);
   }
   
   public override UvCommand MoveInView(SceneView sceneView, Vector2 mousePosition, bool fullObject) {
      SceneViewPointPickState state = new SceneViewPointPickState();
      state.sceneView = sceneView;
      state.mousePosition = mousePosition;
      state.fullObject = fullObject;
      return this.ExecuteFirstMatch(new UvSelectionBase.UvObjectSelector(state.PickCommandTargetInView), true);
   }
   
   public override UvCommand ResetPosition() {
      // Every edge of each session gets a Value1, Value2 flag command, with no filtering. This is
      // passed to ExecuteFirstMatch with false, unlike the picking methods.
      return this.ExecuteFirstMatch(new UvSelectionBase.UvObjectSelector(delegate (MeshEditSession uvGameObject) {
               return new SetElementFlagsCommand<Edge>(uvGameObject.Points, LayoutOptions.Value1, LayoutOptions.Value2);
            }), false);
   }
   
   /// <summary>
   /// RotateAt does not rotate anything. It runs the reversed-flag point pick through
   /// PointPickAltState.
   /// </summary>
   public override UvCommand RotateAt(Vector4 mousePosition, bool fullObject) {
      PointPickAltState state = new PointPickAltState();
      state.mousePosition = mousePosition;
      state.fullObject = fullObject;
      return this.ExecuteFirstMatch(new UvSelectionBase.UvObjectSelector(state.PickAltCommandTarget), true);
   }
   
   public override UvCommand RotateInView(SceneView sceneView, Vector2 mousePosition, bool fullObject) {
      SceneViewPointPickAltState state = new SceneViewPointPickAltState();
      state.sceneView = sceneView;
      state.mousePosition = mousePosition;
      state.fullObject = fullObject;
      return this.ExecuteFirstMatch(new UvSelectionBase.UvObjectSelector(state.PickAltCommandTargetInView), true);
   }
   
   /// <summary>
   /// ScaleToRect performs the rect pick through RectPickState, and FitToRect below uses the
   /// reversed variant.
   /// </summary>
   public override UvCommand ScaleToRect(Rect rect, bool fullObject) {
      RectPickState state = new RectPickState();
      state.rect = rect;
      state.fullObject = fullObject;
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.SelectRectTarget));
   }
   
   public override UvCommand ScaleToRectInView(SceneView sceneView, Rect rect, bool fullObject) {
      SceneViewRectPickState state = new SceneViewRectPickState();
      state.sceneView = sceneView;
      state.rect = rect;
      state.fullObject = fullObject;
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.SelectRectTargetInView));
   }
   
   public override UvCommand FitToRect(Rect rect, bool fullObject) {
      RectPickAltState state = new RectPickAltState();
      state.rect = rect;
      state.fullObject = fullObject;
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.SelectRectAltTarget));
   }
   
   public override UvCommand FitToRectInView(SceneView sceneView, Rect rect, bool fullObject) {
      SceneViewRectPickAltState state = new SceneViewRectPickAltState();
      state.sceneView = sceneView;
      state.rect = rect;
      state.fullObject = fullObject;
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.SelectRectAltTargetInView));
   }
   
   /// <summary>
   /// MirrorHorizontal wraps all of each session's edges in a SelectionFlipper.
   /// </summary>
   public override UvCommand MirrorHorizontal() {
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(delegate (MeshEditSession uvGameObject) {
               return new SelectionFlipper<Edge>(uvGameObject.Points);
            }));
   }
   
   /// <summary>
   /// MirrorVertical builds a Value2, Value1 flag command over all edges of each session.
   /// </summary>
   public override UvCommand MirrorVertical() {
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(delegate (MeshEditSession uvGameObject) {
               return new SetElementFlagsCommand<Edge>(uvGameObject.Points, LayoutOptions.Value2, LayoutOptions.Value1);
            }));
   }
   
   /// <summary>
   /// RotateClockwise and RotateCounterClockwise build a LineSelectCommand and a
   /// MarkLoneEdgesCommand over the Value2 edges.
   /// </summary>
   public override UvCommand RotateClockwise() {
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(delegate (MeshEditSession uvGameObject) {
               return new LineSelectCommand(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2));
            }));
   }
   
   public override UvCommand RotateCounterClockwise() {
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(delegate (MeshEditSession uvGameObject) {
               return new MarkLoneEdgesCommand(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2));
            }));
   }
   
   /// <summary>
   /// Widens each session's Value2 edges to every edge connected to them before applying the
   /// Value1, Value2 flag command.
   /// </summary>
   public override UvCommand Reverse() {
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(delegate (MeshEditSession uvGameObject) {
               return new SetElementFlagsCommand<Edge>(SegmentMath.GetConnectedEdges(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2)), LayoutOptions.Value1, LayoutOptions.Value2);
            }));
   }
   
   public override UvCommand ScaleBy(float value) {
      ValueScaleState state = new ValueScaleState();
      state.value = value;
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.CreateScaleTarget));
   }
   
   public override UvCommand OffsetBy(float value) {
      ValueOffsetState state = new ValueOffsetState();
      state.value = value;
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.CreateOffsetTarget));
   }
   
   public override UvCommand ApplyWith(Vector2 moveVector, UvCommand concreteCommand) {
      MoveState state = new MoveState();
      state.moveVector = moveVector;
      // A non-null command is updated in place and returned unchanged. It must be a
      // CompositeCommand whose children are MoveCommand, or a cast throws. A null command builds
      // new per-session MoveCommands instead.
      if (concreteCommand != null) {
         ((CompositeCommand) concreteCommand).ForEachCommand(new Action<UvCommand>(state.ApplyMove));
         return concreteCommand;
      }
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.CreateMoveTarget));
   }
   
   /// <summary>
   /// Works like ApplyWith. Reuse needs a CompositeCommand of RotateUvCommand children and only
   /// changes the angle; the aspect and pivot apply only when new commands are built.
   /// </summary>
   public override UvCommand ApplyAt(float angle, float aspect, Vector2 pivotPoint, UvCommand concreteCommand) {
      RotateState state = new RotateState();
      state.angle = angle;
      state.aspect = aspect;
      state.pivotPoint = pivotPoint;
      if (concreteCommand != null) {
         ((CompositeCommand) concreteCommand).ForEachCommand(new Action<UvCommand>(state.ApplyRotation));
         return concreteCommand;
      }
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.CreateRotateTarget));
   }
   
   /// <summary>
   /// Works like ApplyWith. Reuse needs a CompositeCommand of ScaleEdgesCommand children and only
   /// changes the scale; the pivot applies only when new commands are built.
   /// </summary>
   public override UvCommand ApplyBetween(Vector2 scale, Vector2 pivotPoint, UvCommand concreteCommand) {
      ScaleState state = new ScaleState();
      state.scale = scale;
      state.pivotPoint = pivotPoint;
      if (concreteCommand != null) {
         ((CompositeCommand) concreteCommand).ForEachCommand(new Action<UvCommand>(state.ApplyScale));
         return concreteCommand;
      }
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.CreateScaleTarget));
   }
   
   /// <summary>
   /// SnapToGrid builds a Value2, Value4 flag command over all edges of each session.
   /// </summary>
   public override UvCommand SnapToGrid() {
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(delegate (MeshEditSession uvGameObject) {
               return new SetElementFlagsCommand<Edge>(uvGameObject.Points, LayoutOptions.Value2, LayoutOptions.Value4);
            }));
   }
   
   /// <summary>
   /// Flags the Value2 edges with Value2, Value8, then their vertices with Value7, Value8, and
   /// passes false to the vertex command. Both commands are added to one composite per session.
   /// </summary>
   public override UvCommand AlignToAxis() {
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(delegate (MeshEditSession uvGameObject) {
               List<Edge> uvFaces = SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2);
               List<ControlPoint> uvVertexes = SegmentMath.GetEdgeVertices(uvFaces);
               CompositeCommand root = new CompositeCommand();
               root.Add(new SetElementFlagsCommand<Edge>(uvFaces, LayoutOptions.Value2, LayoutOptions.Value8));
               root.Add(new SetElementFlagsCommand<ControlPoint>(uvVertexes, LayoutOptions.Value7, LayoutOptions.Value8, false));
               return root;
            }));
   }
   
   public override UvCommand ApplyPivot(EditMode from) {
      SourceState state = new SourceState();
      state.from = from;
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.CreateSourceTarget));
   }
   
   /// <summary>
   /// One bounding rect is computed over the vertices of every session's connected Value2 groups.
   /// That rect and the full list of groups go to a single AlignCommand. The groups within each
   /// session are added in reverse order.
   /// </summary>
   public override UvCommand ApplySnap(DisplayMode border) {
      var contour = new List<ControlPoint>();
      var allBorders = new List<List<ControlPoint>>();
      foreach (var uvGameObject in this.Objects) {
         var borders = VertexPicking.GetConnectedVertexGroups(SegmentMath.GetEdgeVertices(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2)));
         for (int s = borders.Count - 1; s >= 0; s--) {
            var border2 = borders[s];
            contour.AddRange(border2);
            allBorders.Add(border2);
         }
      }
      var rectNullable = VertexPicking.GetVerticesBounds(contour);
      // If GetVerticesBounds yields no rect for the collected vertices, no command is built.
      if (!rectNullable.HasValue) return null;
      return new AlignCommand(allBorders, rectNullable.Value, border);
   }
   
   /// <summary>
   /// When no edge is selected on any object, every edge of every object is used instead. The faces
   /// are then split into connected groups, and those groups are handed to TriangleScaler.
   /// </summary>
   public override UvCommand SplitEdges() {
      List<Edge> toAssemble = new List<Edge>();
      foreach (var uvGameObject in this.Objects) {
         toAssemble.AddRange(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2));
      }
      if (toAssemble.Count == 0) {
         foreach (var uvGameObject in this.Objects) {
            toAssemble.AddRange(uvGameObject.Points);
         }
      }
      // The gathered edges are first widened to everything connected to them, then turned into
      // faces. The faces are split into connected groups across all sessions at once.
      var points = TriangleSelection.GetConnectedGroups(SegmentMath.GetEdgeFaces(SegmentMath.GetConnectedEdges(toAssemble)));
      return new TriangleScaler(points);
   }
   
   /// <summary>
   /// JoinEdges builds a BreakLinesCommand per session over its Value2 edges.
   /// </summary>
   public override UvCommand JoinEdges() {
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(delegate (MeshEditSession uvGameObject) {
               return new BreakLinesCommand(uvGameObject, SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2));
            }));
   }
   
   /// <summary>
   /// ShiftBy forwards its three arguments unchanged through WeldState to a WeldPointsCommand per
   /// session.
   /// </summary>
   public override UvCommand ShiftBy(float lerp, bool allPoints, float weldRadius) {
      WeldState state = new WeldState();
      state.lerp = lerp;
      state.allPoints = allPoints;
      state.weldRadius = weldRadius;
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.CreateWeldTarget));
   }
   
   /// <summary>
   /// Only the first session, in Objects order, that has both a Value2 edge and a SelectedPoints
   /// edge within 64 of the mouse gets a command. Later sessions are not examined, and null is
   /// returned if none qualifies.
   /// </summary>
   public override UvCommand NudgeBy(Vector4 mousePosition) {
      foreach (MeshEditSession uvGameObject in this.Objects) {
         List<Edge> faces = SegmentMath.FilterEdgesByFlags(uvGameObject.Points, LayoutOptions.Value2);
         Edge vertex = SegmentMath.FindNearestEdgeWithin(uvGameObject.SelectedPoints, mousePosition, 64f);
         if (vertex != null && faces.Count > 0) {
            var newFaces = new List<Edge>();
            newFaces.Add(vertex);
            // Only the first Value2 edge is paired with the edge near the cursor. The vertices of
            // these two edges are then passed to WeldPointsCommand with false, 1 and -1.
            newFaces.Add(faces[0]);
            var vertexes = SegmentMath.GetEdgeVertices(newFaces);
            return new WeldPointsCommand(uvGameObject, vertexes, false, 1f, -1f);
         }
      }
      return null;
   }
   
   public override Dictionary<MeshEditSession, List<Triangle>> GetFacesByObject() {
      ElementMapState state = new ElementMapState();
      // The capacity is set to the session count because each session adds at most one entry.
      state.result = new Dictionary<MeshEditSession, List<Triangle>>(this.Objects.Count);
      this.ForEachObject(state.MapElementsByObject);
      return state.result;
   }
   
   public override List<Triangle> GetFaces() {
      ElementListState state = new ElementListState();
      state.result = new List<Triangle>();
      this.ForEachObject(state.AddElements);
      return state.result;
   }
   
   public override List<List<Triangle>> GetFaceGroups() {
      ElementGroupState state = new ElementGroupState();
      state.result = new List<List<Triangle>>();
      this.ForEachObject(state.AddElementGroup);
      return state.result;
   }
   
   /// <summary>
   /// Sessions without exactly one Value2 edge give null from AngleState, so only sessions with a
   /// single such edge contribute a rotation.
   /// </summary>
   public UvCommand CreateRotationCommand(float aspect) {
      AngleState state = new AngleState();
      state.aspect = aspect;
      return this.ExecuteForEach(new UvSelectionBase.UvObjectSelector(state.CreateAngleTarget));
   }
   
   /// <summary>
   /// Unlike ProjectPoint, this searches edges matching the caller's flags and does not stop at the
   /// first hit. The shared distance is carried across sessions, and the last non-null offset is
   /// kept.
   /// </summary>
   public Nullable<Vector2> FindNearestPointFromVector3(Vector3 point, LayoutOptions flags) {
      Nullable<Vector2> result = null;
      float distance = float.MaxValue;
      foreach (MeshEditSession uvGameObject in this.Objects) {
         Nullable<Vector2> offset = SegmentMath.GetSnapOffsetToEdge(SegmentMath.FilterEdgesByFlags(uvGameObject.Points, flags), point, ref distance);
         if (offset.HasValue) result = offset;
      }
      return result;
   }
}
}
