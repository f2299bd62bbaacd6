/*
 * Undoable UV editing operations built on UvCommand. Each Run changes control points, edges,
 * triangles, flags, the edit mode or UV channels, and keeps whatever Execute later needs. The
 * geometry and flag commands call SetResult with Value1 when something changed and with Value0
 * otherwise. Execute reads state saved by Run, so it has to follow Run on unchanged input lists.
 * It puts the earlier state back, except in the marking commands, where it sets the marked
 * elements to Value2. Face and edge variants build a point list and forward every call to an inner
 * point command, and only the weld command's Run is an iterator that yields progress.
 */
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
    /// Rotates a list of control points about pivotPoint through RotateAndScale, passing aspect on
    /// every call. angle holds the total applied so far, so one call with -angle covers every step.
    /// </summary>
    public class RotatePointsCommand : UvCommand
    {
        List<ControlPoint> points;
        float angle;
        float aspect;
        Vector2 pivotPoint;

        public RotatePointsCommand(List<ControlPoint> points, float angle, float aspect, Vector2 pivotPoint)
        {
            this.points = points;
            this.angle = angle;
            this.aspect = aspect;
            this.pivotPoint = pivotPoint;
        }

        /// <summary>
        /// This Run is not an iterator, so the whole rotation happens during the call and null is
        /// returned instead of progress values. An empty list leaves everything unchanged and
        /// reports Value0.
        /// </summary>
        public override IEnumerator<float> Run()
        {
            //update elements
            int i;

            for (i = points.Count - 1; i >= 0; i--)
            {
                points[i].RotateAndScale(angle, aspect, pivotPoint);
            }

            SetResult(points.Count > 0 ? EventPhase.Value1 : EventPhase.Value0);

            return null;
        }

        /// <summary>
        /// Applies the negated accumulated angle to every point, which covers both the constructor
        /// angle and each later RotateBy increment, then asks CommandRunner to repaint.
        /// </summary>
        public override void Execute()
        {
            for (int i = points.Count - 1; i >= 0; i--)
            {
                points[i].RotateAndScale(-angle, aspect, pivotPoint);
            }

            CommandRunner.Instance().Repaint();
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2;
        }

        /// <summary>
        /// Adds an increment to a rotation that has already run. Only the increment is applied to
        /// the points, while angle grows so Execute still reverses the total. Example: built with
        /// 10, then RotateBy(5) leaves angle at 15 and Execute rotates by -15.
        /// </summary>
        public void RotateBy(float angle)
        {
            this.angle += angle;

            for (int i = points.Count - 1; i >= 0; i--)
            {
                points[i].RotateAndScale(angle, aspect, pivotPoint);
            }
        }
    }


    /// <summary>
    /// Rotates the corner points of a set of triangles by building a point list with
    /// TriangleSelection.GetUniquePoints and forwarding all work to an inner RotatePointsCommand.
    /// </summary>
    public class RotateFacesCommand : UvCommand
    {
        RotatePointsCommand rotateCommand;

        public RotateFacesCommand(List<Triangle> triangles, float angle, float aspect, Vector2 pivotPoint)
        {
            List<ControlPoint> points = TriangleSelection.GetUniquePoints(triangles);
            rotateCommand = new RotatePointsCommand(points, angle, aspect, pivotPoint);
        }

        public override IEnumerator<float> Run()
        {
            return rotateCommand.Run();
        }

        public override void Execute()
        {
            rotateCommand.Execute();
        }

        public override SelectionFlags GetKind()
        {
            return rotateCommand.GetKind();
        }

        /// <summary>
        /// SetResult is called on the inner command during its Run, so the result has to be read
        /// from there.
        /// </summary>
        public override EventPhase GetResult()
        {
            return rotateCommand.GetResult();
        }

        public void RotateBy(float angle)
        {
            rotateCommand.RotateBy(angle);
        }
    }

    /// <summary>
    /// Scales control points about pivotPoint via ScaleAround, and undoes by restoring saved
    /// positions rather than by applying an inverse scale.
    /// </summary>
    public class ScalePointsCommand : UvCommand
    {
        List<ControlPoint> points;
        /// <summary>
        /// Positions captured by Run before scaling, index-aligned with points; null until Run has
        /// been called.
        /// </summary>
        List<Vector2> sourceUV;
        Vector2 scale;
        Vector2 pivotPoint;

        public ScalePointsCommand(List<ControlPoint> points, Vector2 scale, Vector2 pivotPoint)
        {
            this.points = points;
            this.scale = scale;
            this.pivotPoint = pivotPoint;
        }

        /// <summary>
        /// Each point's position is stored just before it is scaled, so sourceUV[i] is the
        /// pre-scale position of points[i]. Calling Run again replaces the saved positions with the
        /// already scaled ones.
        /// </summary>
        public override IEnumerator<float> Run()
        {
            //update elements
            int i;
            int pointsCount;

            sourceUV = new List<Vector2>(points.Count);
            pointsCount = points.Count;

            for (i = 0; i < pointsCount; i++)
            {
                sourceUV.Add(points[i].Position);
                points[i].ScaleAround(scale, pivotPoint);
            }

            SetResult(points.Count > 0 ? EventPhase.Value1 : EventPhase.Value0);
            return null;
        }

        /// <summary>
        /// Writes the saved positions back by index, which needs points to hold the same elements
        /// in the same order as during Run. Before Run it does nothing.
        /// </summary>
        public override void Execute()
        {
            if (sourceUV != null)
            {
                for (int i = sourceUV.Count - 1; i >= 0; i--)
                {
                    points[i].SetPosition(sourceUV[i]);
                }
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2;
        }

        /// <summary>
        /// Multiplies the stored scale per axis and scales the points by only the increment.
        /// Example: scale (2,1) followed by ScaleBy((1.5,3)) stores (3,3). Execute still restores
        /// the positions saved by Run, so the increments are undone too.
        /// </summary>
        public void ScaleBy(Vector2 scale)
        {
            this.scale.x *= scale.x;
            this.scale.y *= scale.y;

            for (int i = points.Count - 1; i >= 0; i--)
            {
                points[i].ScaleAround(scale, pivotPoint);
            }
        }
    }

    /// <summary>
    /// Collects the vertices of the given edges with SegmentMath.GetEdgeVertices and hands scaling,
    /// undo and the result to an inner ScalePointsCommand. Only GetKind differs from the inner
    /// command's.
    /// </summary>
    public class ScaleEdgesCommand : UvCommand
    {
        ScalePointsCommand scaleCommand;

        public ScaleEdgesCommand(List<Edge> edges, Vector2 scale, Vector2 pivotPoint)
        {
            List<ControlPoint> points = SegmentMath.GetEdgeVertices(edges);
            scaleCommand = new ScalePointsCommand(points, scale, pivotPoint);
        }

        public override IEnumerator<float> Run()
        {
            return scaleCommand.Run();
        }

        public override void Execute()
        {
            scaleCommand.Execute();
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2 | SelectionFlags.Value4;
        }

        public override EventPhase GetResult()
        {
            return scaleCommand.GetResult();
        }

        public void ScaleBy(Vector2 scale)
        {
            scaleCommand.ScaleBy(scale);
        }
    }

    /// <summary>
    /// Same delegation as the edge variant, with the point list taken from
    /// TriangleSelection.GetUniquePoints for the given triangles.
    /// </summary>
    public class ScaleFacesCommand : UvCommand
    {
        ScalePointsCommand scaleCommand;

        public ScaleFacesCommand(List<Triangle> triangles, Vector2 scale, Vector2 pivotPoint)
        {
            List<ControlPoint> points = TriangleSelection.GetUniquePoints(triangles);
            scaleCommand = new ScalePointsCommand(points, scale, pivotPoint);
        }

        public override IEnumerator<float> Run()
        {
            return scaleCommand.Run();
        }

        public override void Execute()
        {
            scaleCommand.Execute();
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2 | SelectionFlags.Value4;
        }

        public override EventPhase GetResult()
        {
            return scaleCommand.GetResult();
        }

        public void ScaleBy(Vector2 scale)
        {
            scaleCommand.ScaleBy(scale);
        }
    }

    /// <summary>
    /// Switches the editor's EditModeSetting: Run writes the target mode and Execute writes the
    /// source mode back. No result is set.
    /// </summary>
    public class SwapSelectionTypesCommand : UvCommand
    {
        EditMode sourceSelectionType;
        EditMode targetSelectionType;

        public SwapSelectionTypesCommand(EditMode sourceSelectionType, EditMode targetSelectionType)
        {
            this.sourceSelectionType = sourceSelectionType;
            this.targetSelectionType = targetSelectionType;
        }

        public override IEnumerator<float> Run()
        {
            EditorSettings.Instance().SetSetting<EditMode>(SettingKey.EditModeSetting, targetSelectionType);
            return null;
        }

        public override void Execute()
        {
            EditorSettings.Instance().SetSetting<EditMode>(SettingKey.EditModeSetting, sourceSelectionType);
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value1 | SelectionFlags.Value4;
        }
    }

    /// <summary>
    /// Replaces the Flags of matching elements with toState and records each changed element with
    /// its previous Flags, so Execute can restore exact values. In strict mode an element matches
    /// only when its Flags equal fromState; otherwise any shared bit is enough.
    /// </summary>
    public class SetElementFlagsCommand<ElementType> : UvCommand where ElementType : SelectableBase
    {
        /// <summary>
        /// Snapshot of one element and the Flags it had when the record was built, taken before Run
        /// overwrites them.
        /// </summary>
        private class PELTETRASetFlagRecord
        {
            public ElementType element;
            public LayoutOptions flag;

            public PELTETRASetFlagRecord(ElementType element)
            {
                this.element = element;
                this.flag = element.Flags;
            }
        }

        List<PELTETRASetFlagRecord> records;
        List<ElementType> elements;
        LayoutOptions toState;
        LayoutOptions fromState;
        bool strictMode;

        /// <summary>
        /// Defaults to strict matching.
        /// </summary>
        public SetElementFlagsCommand(List<ElementType> elements,
                            LayoutOptions fromState,
                            LayoutOptions toState)
            : this(elements, fromState, toState, true)
        {
        }


        public SetElementFlagsCommand(List<ElementType> elements,
                            LayoutOptions fromState,
                            LayoutOptions toState,
                            bool strictMode)
        {
            this.elements = elements;
            this.fromState = fromState;
            this.toState = toState;
            this.strictMode = strictMode;
        }

        public List<ElementType> GetElements()
        {
            return this.elements;
        }

        /// <summary>
        /// records is rebuilt on each Run, so Execute restores only what the latest Run changed.
        /// Example: with fromState = A|B, an element flagged A alone is changed in non-strict mode
        /// but skipped in strict mode.
        /// </summary>
        public override IEnumerator<float> Run()
        {
            records = new List<PELTETRASetFlagRecord>();
            for (int i = elements.Count - 1; i >= 0; i--)
            {
                ElementType element = elements[i];
                if ((strictMode && element.Flags == fromState) ||
                   (!strictMode && (element.Flags & fromState) != 0))
                {
                    //save record
                    records.Add(new PELTETRASetFlagRecord(element));

                    //set flags
                    element.Flags = toState;
                }
            }

            // Value1 only when at least one element matched.
            SetResult(records.Count > 0 ? EventPhase.Value1 : EventPhase.Value0);
            return null;
        }

        /// <summary>
        /// Walks records from last to first. If an element appears twice in elements and was
        /// recorded twice, the earlier record, which holds its original Flags, is written last and
        /// wins. Before Run nothing happens.
        /// </summary>
        public override void Execute()
        {
            if (records != null)
            {
                for (int i = records.Count - 1; i >= 0; i--)
                {
                    records[i].element.Flags = records[i].flag;
                }
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value1 | SelectionFlags.Value4;
        }
    }

    /// <summary>
    /// Grows a set of Value1-flagged edges by one step. An edge is chosen when it borders exactly
    /// one triangle, or when any edge at its Start or End point already has Flags equal to Value1.
    /// </summary>
    public class MarkLoneEdgesCommand : UvCommand
    {
        List<Edge> lines;
        List<Edge> resultLines;

        public MarkLoneEdgesCommand(List<Edge> lines)
        {
            this.lines = lines;
        }

        /// <summary>
        /// Choosing and marking are two separate passes, so edges marked in this run do not make
        /// their neighbours qualify in the same run.
        /// </summary>
        public override IEnumerator<float> Run()
        {
            resultLines = new List<Edge>();

            int linesCount = lines.Count - 1;

            for (int i = linesCount; i >= 0; i--)
            {
                Edge line = lines[i];

                // An edge with exactly one adjacent triangle qualifies at once, without a
                // neighbour check.
                if (line.Triangles.Count == 1)
                {
                    resultLines.Add(line);
                }
                else
                {
                    List<Edge> startPointList = line.Start.Edges;

                    int j;

                    for (j = startPointList.Count - 1; j >= 0; j--)
                    {
                        Edge lineJ = startPointList[j];
                        if (lineJ.Flags == LayoutOptions.Value1)
                        {
                            resultLines.Add(line);
                            break;
                        }
                    }

                    // j stays at the matching index after break and reaches -1 when the loop runs
                    // out. So j >= 0 means the edge was already added, and the End point check is
                    // skipped to avoid a second entry.
                    if (j >= 0) continue;

                    List<Edge> endPointList = line.End.Edges;

                    for (j = endPointList.Count - 1; j >= 0; j--)
                    {
                        Edge lineJ = endPointList[j];
                        if (lineJ.Flags == LayoutOptions.Value1)
                        {
                            resultLines.Add(line);
                            break;
                        }
                    }
                }
            }

            // Marking happens only after every edge has been tested.
            for (int i = resultLines.Count - 1; i >= 0; i--)
            {
                resultLines[i].Flags = LayoutOptions.Value1;
            }

            SetResult(resultLines.Count > 0 ? EventPhase.Value1 : EventPhase.Value0);

            return null;
        }

        /// <summary>
        /// Sets every chosen edge to Value2, not to the Flags it had before Run, and needs
        /// resultLines from Run.
        /// </summary>
        public override void Execute()
        {
            for (int i = resultLines.Count - 1; i >= 0; i--)
            {
                resultLines[i].Flags = LayoutOptions.Value2;
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value1 | SelectionFlags.Value4;
        }
    }

    /// <summary>
    /// Chooses points that lie on an edge with fewer than two triangles, or that are joined by an
    /// edge to a point whose Flags equal Value1. All of them are marked Value1 after the scan.
    /// </summary>
    public class MarkPointsCommand : UvCommand
    {
        List<ControlPoint> points;
        List<ControlPoint> resultPoints;

        public MarkPointsCommand(List<ControlPoint> points)
        {
            this.points = points;
        }

        public override IEnumerator<float> Run()
        {
            resultPoints = new List<ControlPoint>();

            int pointsCount = points.Count - 1;

            for (int i = pointsCount; i >= 0; i--)
            {
                ControlPoint point = points[i];

                List<Edge> lines = point.Edges;

                for (int j = lines.Count - 1; j >= 0; j--)
                {
                    Edge line = lines[j];

                    // Each edge is read from this point's side: the far endpoint is End when this
                    // point is Start, and Start when it is End. An edge with zero or one triangle
                    // qualifies regardless of flags.
                    if ((line.Start == point && line.End.Flags == LayoutOptions.Value1) ||
                        (line.End == point && line.Start.Flags == LayoutOptions.Value1) ||
                        line.Triangles.Count < 2)
                    {
                        resultPoints.Add(point);
                        // break stops at the first qualifying edge, so a point is added once per
                        // occurrence in points.
                        break;
                    }
                }
            }

            for (int i = resultPoints.Count - 1; i >= 0; i--)
            {
                resultPoints[i].Flags = LayoutOptions.Value1;
            }

            SetResult(resultPoints.Count > 0 ? EventPhase.Value1 : EventPhase.Value0);

            return null;
        }

        /// <summary>
        /// Sets the chosen points to Value2; it needs resultPoints from Run.
        /// </summary>
        public override void Execute()
        {
            for (int i = resultPoints.Count - 1; i >= 0; i--)
            {
                resultPoints[i].Flags = LayoutOptions.Value2;
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value1 | SelectionFlags.Value4;
        }
    }

    /// <summary>
    /// Chooses triangles that have an edge with at most one triangle, or that share an edge with
    /// another triangle whose Flags equal Value1. They are marked Value1 after the scan.
    /// </summary>
    public class MarkFacesCommand : UvCommand
    {
        List<Triangle> triangles;
        List<Triangle> resultTriangles;

        public MarkFacesCommand(List<Triangle> triangles)
        {
            this.triangles = triangles;
        }

        public override IEnumerator<float> Run()
        {
            resultTriangles = new List<Triangle>();

            int trianglesCount = triangles.Count - 1;

            for (int i = trianglesCount; i >= 0; i--)
            {
                Triangle triangle = triangles[i];

                for (int j = 0; j < 3; j++)
                {
                    // The triangles on edge j of this triangle; more than one means the edge is
                    // shared and its other triangles must be checked.
                    List<Triangle> pointTriangle = triangle.GetEdge(j).Triangles;

                    if (pointTriangle.Count > 1)
                    {
                        for (int k = pointTriangle.Count - 1; k >= 0; k--)
                        {
                            Triangle triangleNeighborhood = pointTriangle[k];
                            // The triangle appears in its own edge's list and is passed over.
                            if (triangleNeighborhood == triangle)
                            {
                                continue;
                            }
                            else if (triangleNeighborhood.Flags == LayoutOptions.Value1)
                            {
                                resultTriangles.Add(triangle);
                                // Setting j to 3 together with break ends both loops, so the
                                // triangle is added only once.
                                j = 3;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // An edge with one or no triangle makes the triangle qualify straight
                        // away.
                        resultTriangles.Add(triangle);
                        break;
                    }
                }
            }

            for (int i = resultTriangles.Count - 1; i >= 0; i--)
            {
                resultTriangles[i].Flags = LayoutOptions.Value1;
            }
            
            SetResult(resultTriangles.Count > 0 ? EventPhase.Value1 : EventPhase.Value0);

            return null;
        }

        /// <summary>
        /// Sets the chosen triangles to Value2; it needs resultTriangles from Run.
        /// </summary>
        public override void Execute()
        {
            for (int i = resultTriangles.Count - 1; i >= 0; i--)
            {
                resultTriangles[i].Flags = LayoutOptions.Value2;
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value1 | SelectionFlags.Value4;
        }
    }

    /// <summary>
    /// Merges pairs of control points that share the same Vertices list. The surviving point moves
    /// by lerp toward the other and takes over its edges, triangles and vertices, and duplicate
    /// edges and vertices are spliced out. Every change is logged in a QWeldRecord so Execute can
    /// rebuild the removed elements.
    /// </summary>
    public class WeldPointsCommand : UvCommand
    {
        /// <summary>
        /// A vertex removed as a duplicate, and the vertex that took over its triangles.
        /// </summary>
        class QWeldRecordModelPoints
        {
            public Vertex2 deletedModelPoint;
            public Vertex2 remainingModelPoint;

            public QWeldRecordModelPoints(Vertex2 deletedModelPoint, Vertex2 remainingModelPoint)
            {
                this.deletedModelPoint = deletedModelPoint;
                this.remainingModelPoint = remainingModelPoint;
            }
        }

        /// <summary>
        /// The removed point, the point it was merged into, and that point's position before it
        /// moved.
        /// </summary>
        class QWeldRecordPoints
        {
            public ControlPoint deletedPoint;
            public ControlPoint remainingPoint;
            public Vector2 pointInitPosition;

            public QWeldRecordPoints(ControlPoint deletedPoint, ControlPoint remainingPoint, Vector2 pointInitPosition)
            {
                this.deletedPoint = deletedPoint;
                this.remainingPoint = remainingPoint;
                this.pointInitPosition = pointInitPosition;
            }
        }


        /// <summary>
        /// A null deletedLine means remainingLine was only re-attached from the removed point to
        /// the survivor. Otherwise deletedLine was removed as a duplicate of remainingLine.
        /// </summary>
        class QWeldRecordLines
        {
            public Edge deletedLine;
            public Edge remainingLine;

            public QWeldRecordLines(Edge deletedLine, Edge remainingLine)
            {
                this.deletedLine = deletedLine;
                this.remainingLine = remainingLine;
            }
        }

        /// <summary>
        /// Everything one successful TryWeld changed. deletedPointModelPointList holds the vertices
        /// whose Point was switched from the removed point to the survivor.
        /// </summary>
        class QWeldRecord
        {
            public QWeldRecordPoints points;
            public List<QWeldRecordModelPoints> modelPoints = new List<QWeldRecordModelPoints>();
            public List<QWeldRecordLines> lines = new List<QWeldRecordLines>();
            public List<Vertex2> deletedPointModelPointList = new List<Vertex2>();

            public QWeldRecord(QWeldRecordPoints points)
            {
                this.points = points;
            }
        }

        /// <summary>
        /// Session whose Edges list holds control points and whose Points list holds edges; welding
        /// removes from both lists and Execute adds back.
        /// </summary>
        MeshEditSession uvGameObject;
        List<ControlPoint> points;
        List<QWeldRecord> weldRecords;

        /// <summary>
        /// When true, each given point is tested against every point in uvGameObject.Edges; when
        /// false, only pairs inside points are tested.
        /// </summary>
        bool checkAll;

        float lerp;
        /// <summary>
        /// A value of -1 turns off the distance test in TryWeld.
        /// </summary>
        float weldRadius;

        public WeldPointsCommand(MeshEditSession uvGameObject,
            List<ControlPoint> points, bool checkAll, float lerp, float weldRadius)
        {
            this.uvGameObject = uvGameObject;
            this.points = points;
            this.checkAll = checkAll;
            this.lerp = lerp;
            this.weldRadius = weldRadius;
        }

        /// <summary>
        /// Contains yield, so nothing runs until the returned enumerator is stepped, and
        /// weldRecords stays null until then. Each outer step yields 1 - i/Count. Example: four
        /// points in the checkAll branch yield 0.25, 0.5, 0.75, 1.
        /// </summary>
        public override IEnumerator<float> Run()
        {
            weldRecords = new List<QWeldRecord>();

            // This is the session's own list rather than a copy, so the RemoveAt and Remove calls
            // below take welded points out of the session.
            List<ControlPoint> selectedPointList = uvGameObject.Edges;
            // Points already merged into another point. They are skipped as partners, and in the
            // checkAll branch also as main points.
            HashSet<ControlPoint> skipPointHashSet = new HashSet<ControlPoint>();

            if (checkAll)
            {

                for (int i = points.Count - 1; i >= 0; i--)
                {
                    ControlPoint mainPoint = points[i];

                    if (skipPointHashSet.Contains(mainPoint)) continue;

                    // Iterating backwards keeps RemoveAt(k) from shifting entries that are still
                    // to be visited.
                    for (int k = selectedPointList.Count - 1; k >= 0; k--)
                    {
                        ControlPoint sPoint = selectedPointList[k];

                        if (!skipPointHashSet.Contains(sPoint))
                        {
                            if (TryWeld(mainPoint, sPoint, lerp, weldRadius))
                            {
                                skipPointHashSet.Add(sPoint);
                                selectedPointList.RemoveAt(k);
                            }
                        }
                    }

                    yield return 1 - (float)i / (float)points.Count;
                }
            }
            else
            {
                // Starts at Count - 2 because each point is paired only with the points after it,
                // so a list with fewer than two points welds nothing. Example: three points test
                // the pairs (1,2), (0,2), (0,1).
                for (int i = points.Count - 2; i >= 0; i--)
                {
                    ControlPoint mainPoint = points[i];

                    for (int j = points.Count - 1; j > i; j--)
                    {
                        ControlPoint sPoint = points[j];

                        if (!skipPointHashSet.Contains(sPoint))
                        {
                            if (TryWeld(mainPoint, sPoint, lerp, weldRadius))
                            {
                                skipPointHashSet.Add(sPoint);
                                selectedPointList.Remove(sPoint);
                            }
                        }
                    }

                    // Example with four points: i runs 2, 1, 0 and yields 0.5, 0.75, 1.
                    yield return 1 - (float)i / (float)points.Count;
                }
            }

            SetResult(weldRecords.Count > 0 ? EventPhase.Value1 : EventPhase.Value0);
        }

        /// <summary>
        /// Undoes welds from the last record to the first, so each weld is reversed against the
        /// state it produced rather than a later one.
        /// </summary>
        public override void Execute()
        {
            if (weldRecords == null) return;

            for (int k = weldRecords.Count - 1; k >= 0; k--)
            {
                QWeldRecord record = weldRecords[k];

                int i;
                for (i = record.modelPoints.Count - 1; i >= 0; i--)
                {
                    Vertex2 deletedModelPoint = record.modelPoints[i].deletedModelPoint;
                    Vertex2 remainingModelPoint = record.modelPoints[i].remainingModelPoint;
                    // TryWeld moved these triangles to the survivor without clearing the removed
                    // vertex's own list, so that list still names the triangles to hand back.
                    List<Triangle> triList = deletedModelPoint.Triangles;

                    for (int j = triList.Count - 1; j >= 0; j--)
                    {
                        Triangle triangle = triList[j];

                        if (triangle.Vertex0 == remainingModelPoint)
                            triangle.Vertex0 = deletedModelPoint;
                        else if (triangle.Vertex1 == remainingModelPoint)
                            triangle.Vertex1 = deletedModelPoint;
                        else if (triangle.Vertex2 == remainingModelPoint)
                            triangle.Vertex2 = deletedModelPoint;

                        remainingModelPoint.Triangles.Remove(triangle);
                    }

                    // Puts the removed vertex back into the point's Vertices list and into its
                    // Owner's Vertices.
                    record.points.deletedPoint.Vertices.Add(deletedModelPoint);
                    deletedModelPoint.Owner.Vertices.Add(deletedModelPoint);
                }

                // TryWeld left the removed point's Neighbours list intact, so it still lists the
                // triangles whose corner has to point back to it.
                List<Triangle> triangleList = record.points.deletedPoint.Neighbours;
                for (i = triangleList.Count - 1; i >= 0; i--)
                {
                    Triangle triangle = triangleList[i];

                    if (triangle.Corner0 == record.points.remainingPoint)
                        triangle.Corner0 = record.points.deletedPoint;
                    else if (triangle.Corner1 == record.points.remainingPoint)
                        triangle.Corner1 = record.points.deletedPoint;
                    else if (triangle.Corner2 == record.points.remainingPoint)
                        triangle.Corner2 = record.points.deletedPoint;

                    record.points.remainingPoint.Neighbours.Remove(triangle);
                }

                for (i = record.lines.Count - 1; i >= 0; i--)
                {
                    QWeldRecordLines recordLine = record.lines[i];

                    // Re-attached edge: it is detached from the survivor and its endpoint is
                    // pointed back at the removed point.
                    if (recordLine.deletedLine == null)
                    {
                        record.points.remainingPoint.Edges.Remove(recordLine.remainingLine);

                        if (recordLine.remainingLine.Start == record.points.remainingPoint)
                            recordLine.remainingLine.Start = record.points.deletedPoint;
                        else if (recordLine.remainingLine.End == record.points.remainingPoint)
                            recordLine.remainingLine.End = record.points.deletedPoint;
                    }
                    else
                    {
                        // A spliced duplicate still holds its original endpoints, so it only needs
                        // re-adding to their Edges lists. Contains prevents a second entry.
                        if (!recordLine.deletedLine.Start.Edges.Contains(recordLine.deletedLine))
                            recordLine.deletedLine.Start.Edges.Add(recordLine.deletedLine);

                        if (!recordLine.deletedLine.End.Edges.Contains(recordLine.deletedLine))
                            recordLine.deletedLine.End.Edges.Add(recordLine.deletedLine);

                        // The triangles the duplicate used to border get their edge slot switched
                        // back and are removed from remainingLine's list.
                        for (int j = 0; j < recordLine.deletedLine.Triangles.Count; j++)
                        {
                            Triangle triangle = recordLine.deletedLine.Triangles[j];

                            if (triangle.Edge0 == recordLine.remainingLine)
                                triangle.Edge0 = recordLine.deletedLine;
                            else if (triangle.Edge1 == recordLine.remainingLine)
                                triangle.Edge1 = recordLine.deletedLine;
                            else if (triangle.Edge2 == recordLine.remainingLine)
                                triangle.Edge2 = recordLine.deletedLine;


                            recordLine.remainingLine.Triangles.Remove(triangle);
                        }

                        uvGameObject.Points.Add(recordLine.deletedLine);

                    }
                }

                // Vertices that TryWeld re-pointed to the survivor are pointed back at the removed
                // point.
                for (i = record.deletedPointModelPointList.Count - 1; i >= 0; i--)
                {
                    record.deletedPointModelPointList[i].Point = record.points.deletedPoint;
                }


                // Moves the survivor back to where it was before the lerp.
                record.points.remainingPoint.SetPosition(record.points.pointInitPosition);
                record.points.deletedPoint.SetPosition(record.points.deletedPoint.Position);

                // Adds the removed point back to uvGameObject.Edges.
                uvGameObject.Edges.Add(record.points.deletedPoint);
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value1 | SelectionFlags.Value2 | SelectionFlags.Value4;
        }


        /// <summary>
        /// Welds bPoint into aPoint when all of these hold: they are different points, they share
        /// the same Vertices list instance, bPoint has Value1 or Value2 set, and weldRadius is -1
        /// or they lie within weldRadius. Otherwise it returns false and changes nothing.
        /// </summary>
        public bool TryWeld(ControlPoint aPoint, ControlPoint bPoint, float lerp, float weldRadius)
        {
            if (aPoint != bPoint &&
                aPoint.Vertices == bPoint.Vertices &&
                (bPoint.Flags & (LayoutOptions.Value1 | LayoutOptions.Value2)) > 0 &&
                (weldRadius == -1 || (aPoint.Position - bPoint.Position).magnitude <= weldRadius))
            {

                // bPoint is recorded as the removed point and aPoint as the remaining one,
                // together with aPoint's position before the lerp.
                QWeldRecord record = new QWeldRecord(new QWeldRecordPoints(bPoint, aPoint, aPoint.Position));

                weldRecords.Add(record);

                //weld points
                List<Vertex2> modelPointList = aPoint.Vertices;

                // Because both points share this list, it also holds bPoint's vertices; those are
                // re-pointed to aPoint and logged.
                for (int indx = modelPointList.Count - 1; indx >= 0; indx--)
                {
                    Vertex2 modelPoint = modelPointList[indx];
                    if (modelPoint.Point == bPoint)
                    {
                        modelPoint.Point = aPoint;
                        record.deletedPointModelPointList.Add(modelPoint);
                    }
                }

                // A lerp of 0 keeps aPoint in place and 1 moves it onto bPoint. Example: aPoint
                // (0,0), bPoint (2,4) and lerp 0.5 give (1,2).
                aPoint.SetX(Mathf.Lerp(aPoint.PosX, bPoint.PosX, lerp));
                aPoint.SetY(Mathf.Lerp(aPoint.PosY, bPoint.PosY, lerp));

                //weld lines
                for (int i = 0; i < bPoint.Edges.Count; i++)
                {
                    // Each of bPoint's edges is either a duplicate of an aPoint edge with the same
                    // far endpoint, or it is moved over to aPoint.
                    Edge line = bPoint.Edges[i];

                    bool skipLine = false;

                    for (int j = 0; j < aPoint.Edges.Count; j++)
                    {
                        Edge remainingLine = aPoint.Edges[j];

                        // True when remainingLine joins aPoint to the same other endpoint that
                        // line joins to bPoint, in any mix of Start and End.
                        if ((line.Start == bPoint && aPoint == remainingLine.Start && line.End == remainingLine.End) ||
                            (line.End == bPoint && line.Start == remainingLine.Start && aPoint == remainingLine.End) ||
                            (line.End == bPoint && aPoint == remainingLine.Start && line.Start == remainingLine.End) ||
                            (line.Start == bPoint && line.End == remainingLine.Start && aPoint == remainingLine.End))
                        {
                            //skip line
                            skipLine = true;
                            // line is about to be removed from bPoint.Edges, which shifts later
                            // entries down one place. Stepping i back makes the loop's i++ land on
                            // the entry that slides into its slot.
                            int lineIndexInBPoint = bPoint.Edges.IndexOf(line);
                            if (lineIndexInBPoint >= 0 && lineIndexInBPoint <= i) i--;

                            //splice line
                            line.Start.Edges.Remove(line);
                            line.End.Edges.Remove(line);

                            List<Triangle> triangleList = line.Triangles;

                            // The duplicate's triangles are switched to remainingLine.
                            // line.Triangles itself is kept so Execute can use it.
                            for (int k = triangleList.Count - 1; k >= 0; k--)
                            {
                                Triangle triangle = triangleList[k];
                                if (triangle.Edge0 == line)
                                    triangle.Edge0 = remainingLine;
                                else if (triangle.Edge1 == line)
                                    triangle.Edge1 = remainingLine;
                                else if (triangle.Edge2 == line)
                                    triangle.Edge2 = remainingLine;

                                remainingLine.Triangles.Add(triangle);
                            }

                            record.lines.Add(new QWeldRecordLines(line, remainingLine));
                            // The duplicate edge leaves the session; Execute adds it back.
                            uvGameObject.Points.Remove(line);

                            break;
                        }
                    }

                    if (!skipLine)
                    {
                        // No duplicate was found, so the edge keeps its triangles and only its
                        // bPoint end moves to aPoint. bPoint.Edges is not changed here, so the
                        // index loop continues normally.
                        if (line.Start == bPoint)
                            line.Start = aPoint;
                        else if (line.End == bPoint)
                            line.End = aPoint;

                        aPoint.Edges.Add(line);
                        record.lines.Add(new QWeldRecordLines(null, line));
                    }
                }

                //weld triangles
                foreach (Triangle tri in bPoint.Neighbours)
                {
                    // bPoint.Neighbours is read but never changed, which keeps the foreach valid
                    // and leaves the list for Execute.
                    if (tri.Corner0 == bPoint)
                        tri.Corner0 = aPoint;
                    else if (tri.Corner1 == bPoint)
                        tri.Corner1 = aPoint;
                    else if (tri.Corner2 == bPoint)
                        tri.Corner2 = aPoint;

                    aPoint.Neighbours.Add(tri);
                }


                //delete double model references in model point list and in model
                for (int i = modelPointList.Count - 1; i >= 0; i--)
                {
                    // After re-pointing, two vertices in the shared list may name the same point
                    // with equal attributes. In that case the later one (index j) is merged into
                    // the earlier one (index i).
                    Vertex2 mPointI = modelPointList[i];

                    for (int j = modelPointList.Count - 1; j > i; j--)
                    {
                        Vertex2 mPointJ = modelPointList[j];
                        if (mPointJ.Point == mPointI.Point && mPointI.HasSameAttributes(mPointJ))
                        {
                            //merge triangles
                            List<Triangle> triangles = mPointJ.Triangles;
                            for (int k = triangles.Count - 1; k >= 0; k--)
                            {
                                Triangle tri = triangles[k];

                                if (tri.Vertex0 == mPointJ)
                                    tri.Vertex0 = mPointI;
                                else if (tri.Vertex1 == mPointJ)
                                    tri.Vertex1 = mPointI;
                                else if (tri.Vertex2 == mPointJ)
                                    tri.Vertex2 = mPointI;

                                mPointI.Triangles.Add(tri);
                            }

                            // The duplicate leaves its owner and the shared list, but its own
                            // Triangles list is kept for Execute. Because j runs downward,
                            // removing index j leaves the lower entries still to visit in place.
                            mPointJ.Owner.Vertices.Remove(mPointJ);
                            modelPointList.Remove(mPointJ);

                            record.modelPoints.Add(new QWeldRecordModelPoints(mPointJ, mPointI));
                        }
                    }
                }

                return true;
            }

            return false;
        }
    }


    /// <summary>
    /// Copies UVs from channelFrom into channelTo on each session through PushChannelToVertices.
    /// channelTo is backed up first so Execute can write the old values back.
    /// </summary>
    public class SwapUvChannelCommand : UvCommand
    {
        List<MeshEditSession> gameObjects;
        List<Vector2[]> uvBackup;
        int channelFrom;
        int channelTo;

        public SwapUvChannelCommand(List<MeshEditSession> gameObjects, int channelFrom, int channelTo)
        {
            this.gameObjects = gameObjects;
            this.channelFrom = channelFrom;
            this.channelTo = channelTo;
        }

        public override IEnumerator<float> Run()
        {
            uvBackup = new List<Vector2[]>();

            // Sessions are walked from last to first, so uvBackup[0] belongs to the last session,
            // and Execute maps back with Count - 1 - i. Example: with three sessions, session 2 is
            // saved at index 0 and restored from 3 - 1 - 2 = 0.
            for (int i = gameObjects.Count - 1; i >= 0; i--)
            {
                MeshEditSession uvGameObj = gameObjects[i];

                List<Vertex2> mPoints = uvGameObj.Vertices;
                Vector2[] uvArray = new Vector2[mPoints.Count];
                for (int kk = 0; kk < mPoints.Count; kk++)
                    uvArray[kk] = mPoints[kk].GetUV(channelTo);

                uvBackup.Add(uvArray);

                uvGameObj.PushChannelToVertices(channelFrom, channelTo);
            }

            return null;
        }

        public override void Execute()
        {
            for (int i = gameObjects.Count - 1; i >= 0; i--)
            {
                MeshEditSession uvGameObj = gameObjects[i];

                List<Vertex2> mPoints = uvGameObj.Vertices;
                // Backups are matched by list position and vertex index, so the session list and
                // each Vertices list must be unchanged since Run.
                Vector2[] uvArray = uvBackup[gameObjects.Count - 1 - i];

                for (int kk = 0; kk < mPoints.Count; kk++)
                    mPoints[kk].SetUV(channelTo, uvArray[kk]);
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value0;
        }
    }

    /// <summary>
    /// Enables one UV channel on every session in Run and disables it in Execute. No UVs are saved
    /// and no result is set.
    /// </summary>
    public class ShowUvChannelCommand : UvCommand
    {
        List<MeshEditSession> gameObjects;
        int channel;

        public ShowUvChannelCommand(List<MeshEditSession> gameObjects, int channel)
        {
            this.gameObjects = gameObjects;
            this.channel = channel;
        }

        public override IEnumerator<float> Run()
        {
            for (int i = 0; i < gameObjects.Count; i++)
                gameObjects[i].EnableUvChannel(channel);

            return null;
        }

        public override void Execute()
        {
            for (int i = 0; i < gameObjects.Count; i++)
                gameObjects[i].DisableUvChannel(channel);
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value0;
        }
    }


    /// <summary>
    /// Saves a channel's UVs and then disables that channel on every session. Execute writes the
    /// UVs back and enables the channel again.
    /// </summary>
    public class HideUvChannelCommand : UvCommand
    {
        List<MeshEditSession> gameObjects;
        List<Vector2[]> uvBackup;
        int channel;

        public HideUvChannelCommand(List<MeshEditSession> gameObjects, int channel)
        {
            this.gameObjects = gameObjects;
            this.channel = channel;
        }

        public override IEnumerator<float> Run()
        {
            uvBackup = new List<Vector2[]>();

            // Uses the same reversed walk and Count - 1 - i backup indexing as the swap command.
            for (int i = gameObjects.Count - 1; i >= 0; i--)
            {
                MeshEditSession uvGameObj = gameObjects[i];

                List<Vertex2> mPoints = uvGameObj.Vertices;
                Vector2[] uvArray = new Vector2[mPoints.Count];
                for (int kk = 0; kk < mPoints.Count; kk++)
                    uvArray[kk] = mPoints[kk].GetUV(channel);

                uvBackup.Add(uvArray);

                uvGameObj.DisableUvChannel(channel);
            }

            return null;
        }

        public override void Execute()
        {
            for (int i = gameObjects.Count - 1; i >= 0; i--)
            {
                MeshEditSession uvGameObj = gameObjects[i];

                List<Vertex2> mPoints = uvGameObj.Vertices;
                // Needs the session list and vertex counts to be unchanged since Run, because
                // backups are matched by position.
                Vector2[] uvArray = uvBackup[gameObjects.Count - 1 - i];

                for (int kk = 0; kk < mPoints.Count; kk++)
                    mPoints[kk].SetUV(channel, uvArray[kk]);

                uvGameObj.EnableUvChannel(channel);
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2;
        }
    }
}
