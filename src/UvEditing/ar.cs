/*
 * Three commands that grow a selection by one step: lines through shared endpoints, points along
 * their edges, and triangles across shared edges. Each Run finds neighbours whose Flags equal
 * LayoutOptions.Value1 next to items whose Flags equal LayoutOptions.Value2. It sets every item
 * found to Value2, then reports Value1 through SetResult if any were found, or Value0 if none
 * were. Execute sets the found items back to Value1, so it needs Run to have filled the result
 * list first. Run returns null, so there are no progress steps.
 */
using App.Widgets;
using Core;
using System;
using System.Collections.Generic;

namespace UvEditing
{
    public class LineSelectCommand : UvCommand
    {
        private List<Edge> lines;
        private List<Edge> resultLines;
        public LineSelectCommand(List<Edge> lines)
        {
            this.lines = lines;
        }
        public override IEnumerator<float> Run()
        {
            this.resultLines = new List<Edge>();
            for (int i = this.lines.Count - 1; i >= 0; i--)
            {
                Edge edge = this.lines[i];
                // Exact equality is used, so an edge with other flag bits set alongside Value2 is
                // not grown from.
                if (edge.Flags == LayoutOptions.Value2)
                {
                    List<Edge> startEdges = edge.Start.Edges;
                    for (int j = startEdges.Count - 1; j >= 0; j--)
                    {
                        Edge neighbour = startEdges[j];
                        if (neighbour != edge && neighbour.Flags == LayoutOptions.Value1)
                        {
                            this.resultLines.Add(neighbour);
                        }
                    }
                    List<Edge> endEdges = edge.End.Edges;
                    for (int j = endEdges.Count - 1; j >= 0; j--)
                    {
                        Edge neighbour = endEdges[j];
                        if (neighbour != edge && neighbour.Flags == LayoutOptions.Value1)
                        {
                            this.resultLines.Add(neighbour);
                        }
                    }
                }
            }
            // Flags change only after the whole scan, so items found in this Run do not spread
            // further until the next Run. A neighbour reached from two selected edges appears
            // twice in resultLines, and setting its flag twice gives the same result.
            for (int i = this.resultLines.Count - 1; i >= 0; i--)
            {
                this.resultLines[i].Flags = LayoutOptions.Value2;
            }
            // The result reflects whether at least one edge was collected.
            base.SetResult((this.resultLines.Count > 0) ? EventPhase.Value1 : EventPhase.Value0);
            return null;
        }
        /// <summary>
        /// Throws if called before Run, because resultLines is only created there.
        /// </summary>
        public override void Execute()
        {
            for (int i = this.resultLines.Count - 1; i >= 0; i--)
            {
                this.resultLines[i].Flags = LayoutOptions.Value1;
            }
        }
        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value1 | SelectionFlags.Value4;
        }
    }
    public class PointSelectCommand : UvCommand
    {
        private List<ControlPoint> points;
        private List<ControlPoint> resultPoints;
        public PointSelectCommand(List<ControlPoint> points)
        {
            this.points = points;
        }
        public override IEnumerator<float> Run()
        {
            this.resultPoints = new List<ControlPoint>();
            for (int i = this.points.Count - 1; i >= 0; i--)
            {
                ControlPoint point = this.points[i];
                if (point.Flags == LayoutOptions.Value2)
                {
                    List<Edge> edges = point.Edges;
                    for (int j = edges.Count - 1; j >= 0; j--)
                    {
                        Edge edge = edges[j];
                        // The edge may list this point as either end, so the opposite endpoint is
                        // the one tested.
                        if (edge.Start == point)
                        {
                            if (edge.End.Flags == LayoutOptions.Value1)
                            {
                                this.resultPoints.Add(edge.End);
                            }
                        }
                        else
                        {
                            if (edge.Start.Flags == LayoutOptions.Value1)
                            {
                                this.resultPoints.Add(edge.Start);
                            }
                        }
                    }
                }
            }
            // As with lines, flags are set after the scan, so growth is one step per Run.
            for (int i = this.resultPoints.Count - 1; i >= 0; i--)
            {
                this.resultPoints[i].Flags = LayoutOptions.Value2;
            }
            base.SetResult((this.resultPoints.Count > 0) ? EventPhase.Value1 : EventPhase.Value0);
            return null;
        }
        /// <summary>
        /// Like the other two commands, this assumes Run has already filled resultPoints.
        /// </summary>
        public override void Execute()
        {
            for (int i = this.resultPoints.Count - 1; i >= 0; i--)
            {
                this.resultPoints[i].Flags = LayoutOptions.Value1;
            }
        }
        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value1 | SelectionFlags.Value4;
        }
    }
    public class TriangleSelectCommand : UvCommand
    {
        private List<Triangle> triangles;
        private List<Triangle> resultTriangles;
        public TriangleSelectCommand(List<Triangle> triangles)
        {
            this.triangles = triangles;
        }
        public override IEnumerator<float> Run()
        {
            this.resultTriangles = new List<Triangle>();
            for (int i = this.triangles.Count - 1; i >= 0; i--)
            {
                Triangle triangle = this.triangles[i];
                if (triangle.Flags == LayoutOptions.Value2)
                {
                    // All three edges are checked, and a triangle across any of them with Value1
                    // is collected, possibly more than once.
                    for (int j = 2; j >= 0; j--)
                    {
                        Edge edge = triangle.GetEdge(j);
                        List<Triangle> neighbours = edge.Triangles;
                        for (int k = neighbours.Count - 1; k >= 0; k--)
                        {
                            Triangle neighbour = neighbours[k];
                            if (neighbour != triangle && neighbour.Flags == LayoutOptions.Value1)
                            {
                                this.resultTriangles.Add(neighbour);
                            }
                        }
                    }
                }
            }
            for (int i = this.resultTriangles.Count - 1; i >= 0; i--)
            {
                this.resultTriangles[i].Flags = LayoutOptions.Value2;
            }
            base.SetResult((this.resultTriangles.Count > 0) ? EventPhase.Value1 : EventPhase.Value0);
            return null;
        }
        /// <summary>
        /// Returns every collected triangle, duplicates included, to Value1.
        /// </summary>
        public override void Execute()
        {
            for (int i = this.resultTriangles.Count - 1; i >= 0; i--)
            {
                this.resultTriangles[i].Flags = LayoutOptions.Value1;
            }
        }
        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value1 | SelectionFlags.Value4;
        }
    }
}
