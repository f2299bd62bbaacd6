/*
 * Works out which edges to break from a triangle selection, then hands them to a BreakLinesCommand
 * that does all the work. Run, Execute, GetKind and GetResult only forward to that command. The
 * edge list is computed once, in the constructor, so the mesh as it is at construction decides
 * which edges get broken.
 */
using App.Widgets;
using Core;
using System;
using System.Collections.Generic;

namespace UvEditing
{
    public class LineBreakCommand : UvCommand
    {
        private BreakLinesCommand breakCommand;
        public LineBreakCommand(MeshEditSession uvGameObject, List<Triangle> triangles)
        {
            this.breakCommand = new BreakLinesCommand(uvGameObject, this.breaksTrianglesByLines(triangles));
        }
        public override IEnumerator<float> Run()
        {
            return this.breakCommand.Run();
        }
        public override void Execute()
        {
            this.breakCommand.Execute();
        }
        public override SelectionFlags GetKind()
        {
            return this.breakCommand.GetKind();
        }
        public override EventPhase GetResult()
        {
            return this.breakCommand.GetResult();
        }
        /// <summary>
        /// Keeps edges from GetUniqueEdges whose Flags include LayoutOptions.Value3 and that border
        /// geometry outside the selection. An edge with two or more triangles qualifies when at
        /// least one of them is unselected. An edge with one triangle qualifies only when its two
        /// endpoints together touch more than two triangles and one of those is unselected.
        /// Example: a lone edge whose ends touch 1 and 1 triangles (sum 2) is skipped outright.
        /// </summary>
        private List<Edge> breaksTrianglesByLines(List<Triangle> triangles)
        {
            // A set gives constant-time membership tests in the loops below.
            HashSet<Triangle> breakedTriangles = new HashSet<Triangle>(triangles);
            List<Edge> iBreakedLines = TriangleSelection.GetUniqueEdges(triangles);
            List<Edge> list = new List<Edge>();
            for (int i = iBreakedLines.Count - 1; i >= 0; i--)
            {
                Edge edge = iBreakedLines[i];
                if ((edge.Flags & LayoutOptions.Value3) != 0)
                {
                    if (edge.Triangles.Count > 1)
                    {
                        bool flag = false;
                        for (int j = edge.Triangles.Count - 1; j >= 0; j--)
                        {
                            if (!breakedTriangles.Contains(edge.Triangles[j]))
                            {
                                flag = true;
                            }
                        }
                        if (flag)
                        {
                            list.Add(edge);
                        }
                    }
                    else
                    {
                        // A single-triangle edge has no triangle across it, so the triangles
                        // around its endpoints decide whether it still joins unselected geometry.
                        List<Triangle> list2 = edge.Start.Neighbours;
                        List<Triangle> list3 = edge.End.Neighbours;
                        if (list2.Count + list3.Count > 2)
                        {
                            bool flag = false;
                            for (int j = list2.Count - 1; j >= 0; j--)
                            {
                                if (!breakedTriangles.Contains(list2[j]))
                                {
                                    flag = true;
                                    break;
                                }
                            }
                            if (!flag)
                            {
                                for (int j = list3.Count - 1; j >= 0; j--)
                                {
                                    if (!breakedTriangles.Contains(list3[j]))
                                    {
                                        flag = true;
                                        break;
                                    }
                                }
                            }
                            if (flag)
                            {
                                list.Add(edge);
                            }
                        }
                    }
                }
            }
            return list;
        }
    }
}
