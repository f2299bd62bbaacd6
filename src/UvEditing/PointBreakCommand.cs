/*
 * Splits mesh points apart so that each given group of triangles gets its own point, and records
 * every change so Execute can put the mesh back. Run handles one ControlPoint per step in three
 * phases. First it gives each triangle its own copy of the point's vertices. Then it moves every
 * group except the last onto a cloned point, splitting or rehoming edges. Last, it welds vertices
 * that still coincide. Each phase writes into a QBreakRecord, and Execute walks those records
 * backwards, undoing welds, then point splits, then vertex copies.
 */
using App.Widgets;
using Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UvEditing
{
    public class PointBreakCommand : UvCommand
    {
        /// <summary>
        /// Pairs an edge touched by a split with the edge created for the moved triangle;
        /// newTriangleLine is null when the whole edge was moved to the new point instead.
        /// </summary>
        private class QBreakRecordLines
        {
            public Edge triangleLine;
            public Edge newTriangleLine;
            public QBreakRecordLines(Edge line, Edge newLine)
            {
                this.triangleLine = line;
                this.newTriangleLine = newLine;
            }
        }
        /// <summary>
        /// One cloned point, the triangle group moved onto it, and for each triangle the list of
        /// edge changes made while moving it.
        /// </summary>
        private class QBreakRecordBreakPoints
        {
            public ControlPoint newPoint;
            public List<Triangle> triangleList;
            /// <summary>
            /// One inner list per triangle, added as Run walks triangleList from its end.
            /// </summary>
            public List<List<PointBreakCommand.QBreakRecordLines>> lines = new List<List<PointBreakCommand.QBreakRecordLines>>();
            public QBreakRecordBreakPoints(ControlPoint point, List<Triangle> triangleList)
            {
                this.newPoint = point;
                this.triangleList = triangleList;
            }
        }
        /// <summary>
        /// A vertex copy made so that one triangle stops sharing modelPoint; Execute hands the
        /// triangle back to modelPoint and drops the copy.
        /// </summary>
        private class QBreakRecordBreakModelPoints
        {
            public Vertex2 modelPoint;
            public Vertex2 newModelPoint;
            public Triangle triangle;
            public QBreakRecordBreakModelPoints(Vertex2 modelPoint, Vertex2 newModelPoint, Triangle triangle)
            {
                this.modelPoint = modelPoint;
                this.newModelPoint = newModelPoint;
                this.triangle = triangle;
            }
        }
        /// <summary>
        /// A vertex merged away during the weld phase, and the vertex that took over its triangles.
        /// </summary>
        private class QBreakRecordWeldModelPoints
        {
            public Vertex2 deletedModelPoint;
            public Vertex2 remainingModelPoint;
            public QBreakRecordWeldModelPoints(Vertex2 deletedModelPoint, Vertex2 remainingModelPoint)
            {
                this.deletedModelPoint = deletedModelPoint;
                this.remainingModelPoint = remainingModelPoint;
            }
        }
        /// <summary>
        /// Everything Run changed for one input point, kept in three lists so Execute can reverse
        /// the phases in the opposite order.
        /// </summary>
        private class QBreakRecord
        {
            public ControlPoint breakedPoint;
            public List<PointBreakCommand.QBreakRecordWeldModelPoints> weldModelPoints = new List<PointBreakCommand.QBreakRecordWeldModelPoints>();
            public List<PointBreakCommand.QBreakRecordBreakModelPoints> breakModelPoints = new List<PointBreakCommand.QBreakRecordBreakModelPoints>();
            public List<PointBreakCommand.QBreakRecordBreakPoints> breakPoints = new List<PointBreakCommand.QBreakRecordBreakPoints>();
            public QBreakRecord(ControlPoint breakedPoint)
            {
                this.breakedPoint = breakedPoint;
            }
        }
        /// <summary>
        /// Maps each point to break to its triangle groups; every group but the last gets a new
        /// point, and the last stays on the original.
        /// </summary>
        private Dictionary<ControlPoint, List<List<Triangle>>> pointRelation;
        private MeshEditSession uvGameObject;
        /// <summary>
        /// Filled by Run, with one record per flagged point; it is null before the first Run.
        /// </summary>
        private List<PointBreakCommand.QBreakRecord> breakRecords;
        /// <summary>
        /// Uses the caller's point-to-groups map as given.
        /// </summary>
        public PointBreakCommand(MeshEditSession uvGameObject, Dictionary<ControlPoint, List<List<Triangle>>> pointList)
        {
            this.pointRelation = pointList;
            this.uvGameObject = uvGameObject;
        }
        /// <summary>
        /// Builds one single-triangle group per neighbour, so every triangle around each point ends
        /// up on its own point. Example: a point with 4 neighbours yields 4 groups; Run clones it 3
        /// times and leaves the fourth triangle on the original.
        /// </summary>
        public PointBreakCommand(MeshEditSession uvGameObject, List<ControlPoint> points)
        {
            this.uvGameObject = uvGameObject;
            this.pointRelation = new Dictionary<ControlPoint, List<List<Triangle>>>(points.Count);
            for (int i = points.Count - 1; i >= 0; i--)
            {
                ControlPoint point = points[i];
                List<List<Triangle>> list = new List<List<Triangle>>();
                this.pointRelation.Add(point, list);
                List<Triangle> iTriangles = point.Neighbours;
                for (int j = iTriangles.Count - 1; j >= 0; j--)
                {
                    Triangle item = iTriangles[j];
                    List<Triangle> list2 = new List<Triangle>();
                    list2.Add(item);
                    list.Add(list2);
                }
            }
        }
        public override IEnumerator<float> Run()
        {
            // The records are rebuilt on every Run, so Execute only ever reverses the latest Run.
            this.breakRecords = new List<PointBreakCommand.QBreakRecord>();
            int total = this.pointRelation.Count;
            int processed = 0;
            using (Dictionary<ControlPoint, List<List<Triangle>>>.Enumerator enumerator = this.pointRelation.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<ControlPoint, List<List<Triangle>>> current = enumerator.Current;
                    ControlPoint key = current.Key;
                    // Only points whose Flags include LayoutOptions.Value3 are broken; other
                    // points get no record and no progress step, although they still count in
                    // total.
                    if ((key.Flags & LayoutOptions.Value3) != 0)
                    {
                        PointBreakCommand.QBreakRecord qBreakRecord = new PointBreakCommand.QBreakRecord(key);
                        this.breakRecords.Add(qBreakRecord);
                        List<Vertex2> xModels = key.Vertices;
                        List<List<Triangle>> value = current.Value;
                        // Phase one: for each vertex of this point, every triangle after the first
                        // receives its own Duplicate, so those triangles stop sharing the vertex.
                        // Example: a vertex used by 3 triangles keeps the triangle at index 0, and
                        // copies are made for the triangles at indices 2 and 1.
                        for (int i = xModels.Count - 1; i >= 0; i--)
                        {
                            Vertex2 vertex = xModels[i];
                            if (!(vertex.Point != key))
                            {
                                // Counting down to 1 lets RemoveAt(j) run without shifting entries
                                // that have not been visited yet.
                                for (int j = vertex.Triangles.Count - 1; j >= 1; j--)
                                {
                                    Triangle item = vertex.Triangles[j];
                                    Vertex2 newVertex = vertex.Duplicate();
                                    newVertex.Triangles.Add(item);
                                    vertex.Triangles.RemoveAt(j);
                                    // The three vertex slots are checked in order, and only the
                                    // first match is replaced.
                                    if (item.Vertex0 == vertex)
                                    {
                                        item.Vertex0 = newVertex;
                                    }
                                    else
                                    {
                                        if (item.Vertex1 == vertex)
                                        {
                                            item.Vertex1 = newVertex;
                                        }
                                        else
                                        {
                                            if (item.Vertex2 == vertex)
                                            {
                                                item.Vertex2 = newVertex;
                                            }
                                        }
                                    }
                                    qBreakRecord.breakModelPoints.Add(new PointBreakCommand.QBreakRecordBreakModelPoints(vertex, newVertex, item));
                                }
                            }
                        }
                        // Phase two starts at Count - 2, so the last group keeps the original
                        // point and each earlier non-empty group gets a clone registered in
                        // uvGameObject.Edges.
                        for (int i = value.Count - 2; i >= 0; i--)
                        {
                            List<Triangle> list = value[i];
                            // Empty groups are skipped, so no clone is created without triangles.
                            if (list.Count != 0)
                            {
                                ControlPoint newPoint = key.Clone();
                                this.uvGameObject.Edges.Add(newPoint);
                                PointBreakCommand.QBreakRecordBreakPoints qBreakRecordBreakPoints = new PointBreakCommand.QBreakRecordBreakPoints(newPoint, list);
                                qBreakRecord.breakPoints.Add(qBreakRecordBreakPoints);
                                for (int k = list.Count - 1; k >= 0; k--)
                                {
                                    Triangle triangle = list[k];
                                    // Rewires the triangle to newPoint through its vertex Point,
                                    // its Neighbours membership and its corner slot, checking the
                                    // slots in order each time.
                                    if (triangle.Vertex0.Point == key)
                                    {
                                        triangle.Vertex0.Point = newPoint;
                                    }
                                    else
                                    {
                                        if (triangle.Vertex1.Point == key)
                                        {
                                            triangle.Vertex1.Point = newPoint;
                                        }
                                        else
                                        {
                                            if (triangle.Vertex2.Point == key)
                                            {
                                                triangle.Vertex2.Point = newPoint;
                                            }
                                        }
                                    }
                                    key.Neighbours.Remove(triangle);
                                    if (triangle.Corner0 == key)
                                    {
                                        triangle.Corner0 = newPoint;
                                    }
                                    else
                                    {
                                        if (triangle.Corner1 == key)
                                        {
                                            triangle.Corner1 = newPoint;
                                        }
                                        else
                                        {
                                            if (triangle.Corner2 == key)
                                            {
                                                triangle.Corner2 = newPoint;
                                            }
                                        }
                                    }
                                    newPoint.Neighbours.Add(triangle);
                                    // One edge-change list is added for every triangle in the
                                    // group, so the lines list grows in step with the walk over
                                    // triangles.
                                    List<PointBreakCommand.QBreakRecordLines> list2 = new List<PointBreakCommand.QBreakRecordLines>();
                                    qBreakRecordBreakPoints.lines.Add(list2);
                                    // Only the edges of this triangle that end at the original
                                    // point are changed.
                                    for (int l = 0; l < 3; l++)
                                    {
                                        Edge edge = triangle.GetEdge(l);
                                        if (edge.Start == key || edge.End == key)
                                        {
                                            // An edge shared with a triangle outside this group
                                            // must stay on the original point, so this triangle
                                            // gets a fresh edge from newPoint to the far end; only
                                            // Triangles[0] and Triangles[1] are checked. Otherwise
                                            // the edge belongs wholly to this group, and only its
                                            // endpoint is moved.
                                            if (edge.Triangles.Count > 1 && (!list.Contains(edge.Triangles[0]) || !list.Contains(edge.Triangles[1])))
                                            {
                                                ControlPoint otherPoint;
                                                if (edge.Start == key)
                                                {
                                                    otherPoint = edge.End;
                                                }
                                                else
                                                {
                                                    otherPoint = edge.Start;
                                                }
                                                // The new edge holds only this triangle. It is
                                                // registered in uvGameObject.Points and on both
                                                // endpoints, and it replaces the old edge in
                                                // whichever slot of the triangle held it.
                                                Edge newEdge = new Edge(newPoint, otherPoint);
                                                newEdge.Triangles.Add(triangle);
                                                edge.Triangles.Remove(triangle);
                                                this.uvGameObject.Points.Add(newEdge);
                                                if (triangle.Edge0 == edge)
                                                {
                                                    triangle.Edge0 = newEdge;
                                                }
                                                else
                                                {
                                                    if (triangle.Edge1 == edge)
                                                    {
                                                        triangle.Edge1 = newEdge;
                                                    }
                                                    else
                                                    {
                                                        if (triangle.Edge2 == edge)
                                                        {
                                                            triangle.Edge2 = newEdge;
                                                        }
                                                    }
                                                }
                                                newPoint.Edges.Add(newEdge);
                                                otherPoint.Edges.Add(newEdge);
                                                list2.Add(new PointBreakCommand.QBreakRecordLines(edge, newEdge));
                                            }
                                            else
                                            {
                                                // Moving the endpoint keeps the same edge object, so
                                                // only the two points' edge lists change.
                                                if (edge.Start == key)
                                                {
                                                    edge.Start = newPoint;
                                                }
                                                else
                                                {
                                                    edge.End = newPoint;
                                                }
                                                newPoint.Edges.Add(edge);
                                                key.Edges.Remove(edge);
                                                list2.Add(new PointBreakCommand.QBreakRecordLines(edge, null));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Phase three: any two vertices left in this point's list that share a
                        // Point and HasSameAttributes are welded, and the later-indexed one gives
                        // its triangles to the earlier one. The welded vertex keeps its own
                        // Triangles list, which Execute later uses to find the triangles to give
                        // back.
                        for (int first = xModels.Count - 1; first >= 0; first--)
                        {
                            for (int i = xModels.Count - 1; i > first; i--)
                            {
                                Vertex2 keptVertex = xModels[first];
                                Vertex2 otherVertex = xModels[i];
                                // This runs after phase two, so a vertex whose Point was moved to
                                // a clone no longer matches a vertex left on the original point.
                                if (keptVertex.Point == otherVertex.Point && keptVertex.HasSameAttributes(otherVertex))
                                {
                                    List<Triangle> otherTriangles = otherVertex.Triangles;
                                    for (int m = otherTriangles.Count - 1; m >= 0; m--)
                                    {
                                        Triangle item = otherTriangles[m];
                                        if (item.Vertex0 == otherVertex)
                                        {
                                            item.Vertex0 = keptVertex;
                                        }
                                        else
                                        {
                                            if (item.Vertex1 == otherVertex)
                                            {
                                                item.Vertex1 = keptVertex;
                                            }
                                            else
                                            {
                                                if (item.Vertex2 == otherVertex)
                                                {
                                                    item.Vertex2 = keptVertex;
                                                }
                                            }
                                        }
                                        keptVertex.Triangles.Add(item);
                                    }
                                    // Execute reverses this by re-adding the vertex to
                                    // breakedPoint.Vertices and to its owner's Vertices.
                                    otherVertex.Owner.Vertices.Remove(otherVertex);
                                    xModels.Remove(otherVertex);
                                    qBreakRecord.weldModelPoints.Add(new PointBreakCommand.QBreakRecordWeldModelPoints(otherVertex, keptVertex));
                                }
                            }
                        }
                        // Progress is yielded before processed is incremented, so the values start
                        // at 0 and never reach 1. With 4 flagged points out of 4, they are 0,
                        // 0.25, 0.5 and 0.75.
                        yield return (float)processed / (float)total;
                        processed++;
                    }
                }
            }
        }
        /// <summary>
        /// Reverses Run from its last record back to its first. Within each record it undoes welds,
        /// then point splits, then vertex copies, the opposite of the order Run made them.
        /// </summary>
        public override void Execute()
        {
            // Without a prior Run there is nothing to reverse.
            if (this.breakRecords == null)
            {
                return;
            }
            for (int index = this.breakRecords.Count - 1; index >= 0; index--)
            {
                PointBreakCommand.QBreakRecord qBreakRecord = this.breakRecords[index];
                ControlPoint breakedPoint = qBreakRecord.breakedPoint;
                // Hands each welded vertex's triangles back from the remaining vertex, then puts
                // the vertex back into its point's and its owner's vertex lists.
                for (int i = qBreakRecord.weldModelPoints.Count - 1; i >= 0; i--)
                {
                    Vertex2 deletedModelPoint = qBreakRecord.weldModelPoints[i].deletedModelPoint;
                    Vertex2 remainingModelPoint = qBreakRecord.weldModelPoints[i].remainingModelPoint;
                    List<Triangle> deletedTriangles = deletedModelPoint.Triangles;
                    for (int j = deletedTriangles.Count - 1; j >= 0; j--)
                    {
                        Triangle triangle = deletedTriangles[j];
                        if (triangle.Vertex0 == remainingModelPoint)
                        {
                            triangle.Vertex0 = deletedModelPoint;
                        }
                        else
                        {
                            if (triangle.Vertex1 == remainingModelPoint)
                            {
                                triangle.Vertex1 = deletedModelPoint;
                            }
                            else
                            {
                                if (triangle.Vertex2 == remainingModelPoint)
                                {
                                    triangle.Vertex2 = deletedModelPoint;
                                }
                            }
                        }
                        remainingModelPoint.Triangles.Remove(triangle);
                    }
                    breakedPoint.Vertices.Add(deletedModelPoint);
                    deletedModelPoint.Owner.Vertices.Add(deletedModelPoint);
                }
                // Moves each group's triangles and edges from its clone back to the original
                // point, then unregisters the clone from uvGameObject.Edges.
                for (int i = qBreakRecord.breakPoints.Count - 1; i >= 0; i--)
                {
                    ControlPoint newPoint = qBreakRecord.breakPoints[i].newPoint;
                    List<Triangle> list = qBreakRecord.breakPoints[i].triangleList;
                    for (int k = list.Count - 1; k >= 0; k--)
                    {
                        Triangle item = list[k];
                        List<PointBreakCommand.QBreakRecordLines> list2 = qBreakRecord.breakPoints[i].lines[k];
                        for (int l = list2.Count - 1; l >= 0; l--)
                        {
                            Edge edge = list2[l].triangleLine;
                            Edge newEdge = list2[l].newTriangleLine;
                            // A split edge is dissolved: it leaves both endpoints' lists and
                            // uvGameObject.Points, and every triangle using it is switched back to
                            // the original edge through SetEdge. A moved edge only has its
                            // endpoint set back.
                            if (newEdge != null)
                            {
                                newEdge.End.Edges.Remove(newEdge);
                                newEdge.Start.Edges.Remove(newEdge);
                                for (int m = newEdge.Triangles.Count - 1; m >= 0; m--)
                                {
                                    Triangle edgeTriangle = newEdge.Triangles[m];
                                    for (int n = 0; n < 3; n++)
                                    {
                                        if (edgeTriangle.GetEdge(n) == newEdge)
                                        {
                                            edgeTriangle.SetEdge(n, edge);
                                        }
                                    }
                                    edge.Triangles.Add(edgeTriangle);
                                }
                                this.uvGameObject.Points.Remove(newEdge);
                            }
                            else
                            {
                                if (edge.Start == newPoint)
                                {
                                    edge.Start = breakedPoint;
                                }
                                else
                                {
                                    edge.End = breakedPoint;
                                }
                                newPoint.Edges.Remove(edge);
                                breakedPoint.Edges.Add(edge);
                            }
                        }
                        // The triangle's Neighbours membership, corner slot and vertex Point are
                        // all pointed back at breakedPoint.
                        newPoint.Neighbours.Remove(item);
                        if (item.Corner0 == newPoint)
                        {
                            item.Corner0 = breakedPoint;
                        }
                        else
                        {
                            if (item.Corner1 == newPoint)
                            {
                                item.Corner1 = breakedPoint;
                            }
                            else
                            {
                                if (item.Corner2 == newPoint)
                                {
                                    item.Corner2 = breakedPoint;
                                }
                            }
                        }
                        breakedPoint.Neighbours.Add(item);
                        if (item.Vertex0.Point == newPoint)
                        {
                            item.Vertex0.Point = breakedPoint;
                        }
                        else
                        {
                            if (item.Vertex1.Point == newPoint)
                            {
                                item.Vertex1.Point = breakedPoint;
                            }
                            else
                            {
                                if (item.Vertex2.Point == newPoint)
                                {
                                    item.Vertex2.Point = breakedPoint;
                                }
                            }
                        }
                    }
                    this.uvGameObject.Edges.Remove(newPoint);
                }
                // Finally, each per-triangle vertex copy is undone: the triangle returns to the
                // original vertex, and the copy leaves uvGameObject.Vertices and its point's
                // Vertices.
                for (int i = qBreakRecord.breakModelPoints.Count - 1; i >= 0; i--)
                {
                    Vertex2 modelPoint = qBreakRecord.breakModelPoints[i].modelPoint;
                    Vertex2 newModelPoint = qBreakRecord.breakModelPoints[i].newModelPoint;
                    Triangle triangle = qBreakRecord.breakModelPoints[i].triangle;
                    newModelPoint.Triangles.Remove(triangle);
                    modelPoint.Triangles.Add(triangle);
                    if (triangle.Vertex0 == newModelPoint)
                    {
                        triangle.Vertex0 = modelPoint;
                    }
                    else
                    {
                        if (triangle.Vertex1 == newModelPoint)
                        {
                            triangle.Vertex1 = modelPoint;
                        }
                        else
                        {
                            if (triangle.Vertex2 == newModelPoint)
                            {
                                triangle.Vertex2 = modelPoint;
                            }
                        }
                    }
                    this.uvGameObject.Vertices.Remove(newModelPoint);
                    newModelPoint.Point.Vertices.Remove(newModelPoint);
                }
            }
        }
        /// <summary>
        /// Returns a fixed combination of three SelectionFlags values, whatever Run changed.
        /// </summary>
        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value1 | SelectionFlags.Value2 | SelectionFlags.Value4;
        }
    }
}
