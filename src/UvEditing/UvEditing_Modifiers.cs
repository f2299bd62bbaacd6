/*
 * Holds two undoable UV commands. SelectionFlipper swaps the Value1 and Value2 flags, and because
 * the swap is its own inverse, undoing simply runs it again. UvFlattenMapper splits the selected
 * triangles into groups whose normals fit within a cone, breaks and welds them, and projects each
 * group along the centre found by WelzlSolver. It records every sub-command it runs so that
 * Execute can undo them in reverse order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UvEditing {
  /// <summary>
  /// invert the flags of the elements.
  /// </summary>
  public class SelectionFlipper<T0> : Core.UvCommand where T0 : Core.SelectableBase {
    List<T0> elements;

    /// <summary>
    /// constructor.
    /// </summary>
    public SelectionFlipper(List<T0> elements) {
      this.elements = elements;
    }

    /// <summary>
    /// execute.
    /// </summary>
    public override IEnumerator<float> Run() {
      for (var i = elements.Count - 1; i >= 0; --i) {
        var element = elements[i];
        // Flags other than Value1 and Value2 are left unchanged, so running this twice restores
        // the original state.
        if (element.Flags == Core.LayoutOptions.Value2) element.Flags = Core.LayoutOptions.Value1;
        else if (element.Flags == Core.LayoutOptions.Value1) element.Flags = Core.LayoutOptions.Value2;
      }

      // Reports Value1 only for a non-empty list; no enumerator is returned because all the work
      // happens during this call.
      SetResult(elements.Count > 0 ? Core.EventPhase.Value1 : Core.EventPhase.Value0);
      return null;
    }

    /// <summary>
    /// 工程を取り消す。
    /// </summary>
    public override void Execute() {
      // Undo repeats the swap, which restores every Value1 and Value2 flag.
      Run();
    }

    /// <summary>
    /// 始動条件。
    /// </summary>
    public override Core.SelectionFlags GetKind() {
      return Core.SelectionFlags.Value1 | Core.SelectionFlags.Value4;
    }

  }

  /// <summary>
  /// flatten mapping.
  /// </summary>
  public class UvFlattenMapper : Core.UvCommand {
    Core.MeshEditSession uvGameObject;
    List<App.Widgets.Triangle> triangles;
    float halfAngleThreshold;
    Core.WelzlSolver welzl;
    float maxCenterDistance;
    bool normalize;

    PELTETRAFlattenMappingRecord record;

    /// <summary>
    /// constructor.
    /// </summary>
    public UvFlattenMapper(List<App.Widgets.Triangle> triangles, float thresholdAngle, bool normalize) {
      // The session is taken from the first triangle, so an empty list throws here and all the
      // triangles are expected to belong to that session.
      uvGameObject = triangles[0].Vertex0.Owner;
      this.triangles = triangles;
      // halfAngleThreshold is in degrees and is compared with Vector3.Angle, which also returns
      // degrees.
      this.halfAngleThreshold = thresholdAngle * 0.5f;
      this.normalize = normalize;
      this.welzl = new Core.WelzlSolver();
      // The cosine of the half angle, squared: a threshold of 60 degrees gives cos 30 = 0.866,
      // squared 0.75, which is the smallest allowed sqrMagnitude of a Welzl centre.
      this.maxCenterDistance = Mathf.Pow(Mathf.Cos(thresholdAngle * 0.5f * Mathf.Deg2Rad), 2);
    }

    /// <summary>
    /// execute.
    /// </summary>
    public override IEnumerator<float> Run() {
      record = new PELTETRAFlattenMappingRecord();

      var triangleAreas = new List<PELTETRATriangleArea>(triangles.Count);
      var triangleAreaDict = new Dictionary<App.Widgets.Triangle, PELTETRATriangleArea>(triangles.Count);
      // Area and normal are computed once per triangle; the dictionary lets neighbour lookups find
      // them and also limits growth to the selected triangles.
      for (var triangleIndex = triangles.Count - 1; triangleIndex >= 0; --triangleIndex) {
        var triangle = triangles[triangleIndex];
        var triangleArea = new PELTETRATriangleArea(triangle);
        triangleAreas.Add(triangleArea);
        triangleAreaDict.Add(triangle, triangleArea);
      }

      // Sorted by ascending area, and the loop below walks from the end, so the largest unassigned
      // triangle seeds each group.
      triangleAreas.Sort(new PELTETRATriangleAreaComparer());

      // The whole selection is broken first (progress 0 to 0.2) and then welded (0.2 to 0.4)
      // before any grouping.
      record.breakTriangle = new LineBreakCommand(uvGameObject, triangles);
      var breakA = record.breakTriangle.Run();
      while (breakA.MoveNext()) {
        yield return 0.2f * breakA.Current;
      }

      record.weldPoint = new WeldPointsCommand(uvGameObject, Core.TriangleSelection.GetUniquePoints(triangles), false, 0.5f, -1f);
      var weldA = record.weldPoint.Run();
      while (weldA.MoveNext()) {
        yield return 0.2f + 0.2f * weldA.Current;
      }

      record.objectRecords = new List<PELTETRAFlattenMappingObjectRecord>();
      var addedTriangleHash = new HashSet<App.Widgets.Triangle>();

      for (var triangleAreaIndex = triangleAreas.Count - 1; triangleAreaIndex >= 0; --triangleAreaIndex) {
        var triangleArea = triangleAreas[triangleAreaIndex];

        if (addedTriangleHash.Contains(triangleArea.triangle)) continue;

        var resultTriangles = new List<App.Widgets.Triangle>();
        resultTriangles.Add(triangleArea.triangle);

        var normals = new List<Vector3>();
        normals.Add(triangleArea.normal);

        var queue = new Queue<PELTETRATriangleArea>();
        queue.Enqueue(triangleArea);

        // The cone starts at the seed's own normal with radius 0; findTriangleAreas widens it
        // through these refs as triangles are accepted.
        var lastCenter = triangleArea.normal;
        var lastRadius = 0f;

        // Breadth-first growth: every accepted neighbour is enqueued in turn and examined for its
        // own neighbours, until nothing more fits.
        while (queue.Count > 0) {
          var dummyTriangleAreas = findTriangleAreas(ref lastCenter, ref lastRadius, ref normals, queue.Dequeue(), ref resultTriangles, ref addedTriangleHash, ref triangleAreaDict);
          for (var areaIndex = 0; areaIndex < dummyTriangleAreas.Count; ++areaIndex) queue.Enqueue(dummyTriangleAreas[areaIndex]);
        }

        // The centre of the bounding circle of all the group's normals becomes the direction
        // passed to ForwardUpProjection.
        welzl.Solve(normals);
        var objectRecord = new PELTETRAFlattenMappingObjectRecord();
        // Each group is broken again on its own before it is projected.
        objectRecord.breakTriangle = new LineBreakCommand(uvGameObject, resultTriangles);
        var upcomingBreakA = objectRecord.breakTriangle.Run();
        while (upcomingBreakA.MoveNext()) {
          // Progress is 0.4 + 0.6 times the share of triangles assigned so far: 50 of 100 gives
          // 0.7.
          yield return 0.4f + 0.6f * addedTriangleHash.Count / triangleAreas.Count;
        }

        objectRecord.normalMapping = new App.Widgets.ForwardUpProjection(triangleArea.triangle.Vertex0.Owner, resultTriangles, normalize, false, welzl.GetCenter(), Vector3.back);
        var upcomingMappingA = objectRecord.normalMapping.Run();
        while (upcomingMappingA.MoveNext()) {
          yield return 0.4f + 0.6f * addedTriangleHash.Count / triangleAreas.Count;
        }

        this.record.objectRecords.Add(objectRecord);

        yield return 0.4f + 0.6f * addedTriangleHash.Count / triangleAreas.Count;
      }
    }

    /// <summary>
    /// 工程を取り消す。
    /// </summary>
    public override void Execute() {
      // Undo reverses Run: groups from last to first, each one's projection before its break, then
      // the weld, then the first break.
      if (record.objectRecords != null) {
        for (var objectRecordIndex = record.objectRecords.Count - 1; objectRecordIndex >= 0; --objectRecordIndex) {
          record.objectRecords[objectRecordIndex].normalMapping.Execute();
          record.objectRecords[objectRecordIndex].breakTriangle.Execute();
        }
      }
      if (record.weldPoint != null) record.weldPoint.Execute();
      if (record.breakTriangle != null) record.breakTriangle.Execute();
    }

    /// <summary>
    /// 始動条件。
    /// </summary>
    public override Core.SelectionFlags GetKind() {
      return Core.SelectionFlags.Value1 | Core.SelectionFlags.Value2 | Core.SelectionFlags.Value4;
    }

    /// <summary>
    /// Marks the checked triangle as taken and looks at every triangle sharing any of its corner
    /// points, not just its edges. It skips triangles that are already taken or outside the
    /// selection, and returns those it accepts so the caller can expand them next.
    /// </summary>
    List<PELTETRATriangleArea> findTriangleAreas(ref Vector3 lastCenter, ref float lastRadius, ref List<Vector3> vectors, PELTETRATriangleArea checkingTriangleArea, ref List<App.Widgets.Triangle> resultTriangleArea, ref HashSet<App.Widgets.Triangle> addedTriangleHash, ref Dictionary<App.Widgets.Triangle, PELTETRATriangleArea> triangleAreaDict) {
      var checkingTriangle = checkingTriangleArea.triangle;
      addedTriangleHash.Add(checkingTriangle);

      var addedAreas = new List<PELTETRATriangleArea>();

      for (var i = 0; i < 3; ++i) {
        var vertex = checkingTriangle.GetCorner(i);
        var connectedTriangles = vertex.Neighbours;

        for (var connectedIndex = connectedTriangles.Count - 1; connectedIndex >= 0; --connectedIndex) {
          var connectedTriangle = connectedTriangles[connectedIndex];

          if ((object)checkingTriangle == (object)connectedTriangle) continue;
          if (addedTriangleHash.Contains(connectedTriangle)) continue;
          if (!triangleAreaDict.ContainsKey(connectedTriangle)) continue;

          var connectedTriangleArea = triangleAreaDict[connectedTriangle];

          // A normal within the half angle of the current centre is accepted at once. Otherwise
          // the circle is recomputed with that normal added, and the triangle is rejected if the
          // new centre's sqrMagnitude falls below maxCenterDistance; if it passes, the centre
          // moves.
          if (Vector3.Angle(lastCenter, connectedTriangleArea.normal) > halfAngleThreshold) {
            var newVectors = new List<Vector3>(vectors);
            newVectors.Add(connectedTriangleArea.normal);
            welzl.Solve(newVectors);

            if (welzl.GetCenter().sqrMagnitude < maxCenterDistance) continue;

            lastCenter = welzl.GetCenter();
            lastRadius = welzl.GetRadius();
          }

          // A rejected triangle stays unassigned and can seed or join a later group.
          vectors.Add(connectedTriangleArea.normal);
          addedTriangleHash.Add(connectedTriangle);
          addedAreas.Add(connectedTriangleArea);
          resultTriangleArea.Add(connectedTriangleArea.triangle);
        }
      }

      return addedAreas;
    }

    class PELTETRATriangleArea {
      public App.Widgets.Triangle triangle;
      public float area;
      public Vector3 normal;

      public PELTETRATriangleArea(App.Widgets.Triangle triangle) {
        this.triangle = triangle;
        // Area and normal come from the triangle's three vertex positions.
        area = Core.TriangleSelection.TriangleArea(triangle.Vertex0.Position, triangle.Vertex1.Position, triangle.Vertex2.Position);
        normal = Core.VectorMath.ComputeTriangleNormal(triangle.Vertex0.Position, triangle.Vertex1.Position, triangle.Vertex2.Position, true);
      }
    }

    class PELTETRATriangleAreaComparer : IComparer<PELTETRATriangleArea> {
      public int Compare(PELTETRATriangleArea a, PELTETRATriangleArea b) {
        // Compares by area, which gives the ascending order the seeding loop relies on.
        return a.area.CompareTo(b.area);
      }
    }

    /// <summary>
    /// The sub-commands run for one group, kept so Execute can undo them.
    /// </summary>
    class PELTETRAFlattenMappingObjectRecord {
      public LineBreakCommand breakTriangle;
      public App.Widgets.ForwardUpProjection normalMapping;
    }

    /// <summary>
    /// breakTriangle and weldPoint undo the first pass over the whole selection, and objectRecords
    /// undo each group in the order it was made.
    /// </summary>
    class PELTETRAFlattenMappingRecord {
      public LineBreakCommand breakTriangle;
      public WeldPointsCommand weldPoint;
      public List<PELTETRAFlattenMappingObjectRecord> objectRecords;
    }
  }
}
