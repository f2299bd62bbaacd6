/*
 * Turns a list of edges into a partition of the triangles around each endpoint of the flagged
 * edges, and hands that partition to a PointBreakCommand that does all the work. The inner command
 * is built once in the constructor, and running, executing, the kind and the result are all
 * forwarded to it. In the partition, triangles that meet across an edge outside the list end up in
 * the same group. An edge in the list keeps the triangles on its two sides apart, unless they
 * connect some other way around the point.
 */
using Core;
using App.Widgets;
using System.Collections.Generic;

namespace UvEditing
{
    public class BreakLinesCommand : UvCommand
    {
        /// <summary>
        /// Created in the constructor and the only holder of state; every override delegates to it.
        /// </summary>
        private PointBreakCommand breakCommand;

        public BreakLinesCommand(MeshEditSession uvGameObject, List<Edge> lines)
        {
            breakCommand = new PointBreakCommand(uvGameObject, convertToPointRelation(lines));
        }

        public override IEnumerator<float> Run()
        {
            return breakCommand.Run();
        }

        public override void Execute()
        {
            breakCommand.Execute();
        }

        public override SelectionFlags GetKind()
        {
            return breakCommand.GetKind();
        }

        public override EventPhase GetResult()
        {
            return breakCommand.GetResult();
        }

        /// <summary>
        /// Only edges with LayoutOptions.Value3 set in their flags contribute points, and each
        /// point is processed once even when several edges share it. For each point, the triangles
        /// in point.Neighbours are grouped by linking across the point's edges. groupOf maps a
        /// triangle to its index in groups, and -1 means the current triangle has no group yet.
        /// Points whose neighbours form just one group are dropped from the result.
        /// </summary>
        private Dictionary<ControlPoint, List<List<Triangle>>> convertToPointRelation(List<Edge> lines)
        {
            // The whole list goes into a set, including edges without the Value3 flag, so
            // membership tests against the lines are constant time.
            HashSet<Edge> lineSet = new HashSet<Edge>(lines);
            Dictionary<ControlPoint, List<List<Triangle>>> relations = new Dictionary<ControlPoint, List<List<Triangle>>>();
            for (int lineIndex = lines.Count - 1; lineIndex >= 0; --lineIndex)
            {
                Edge line = lines[lineIndex];
                if ((line.Flags & LayoutOptions.Value3) != 0)
                {
                    for (int pointIndex = 0; pointIndex < 2; ++pointIndex)
                    {
                        ControlPoint point = line.GetPoint(pointIndex);
                        // Skips points already partitioned through an earlier edge.
                        if (!relations.ContainsKey(point))
                        {
                            List<List<Triangle>> groups = new List<List<Triangle>>();
                            relations.Add(point, groups);
                            Dictionary<Triangle, int> groupOf = new Dictionary<Triangle, int>();
                            List<Triangle> neighbours = point.Neighbours;
                            for (int neighbourIndex = neighbours.Count - 1; neighbourIndex >= 0; --neighbourIndex)
                            {
                                Triangle triangle = neighbours[neighbourIndex];
                                // A triangle may already have a group if it was reached as the
                                // other side of an earlier neighbour's edge.
                                int groupIndex = -1;
                                if (groupOf.ContainsKey(triangle))
                                    groupIndex = groupOf[triangle];
                                for (int edgeIndex = 0; edgeIndex < 3; ++edgeIndex)
                                {
                                    Edge edge = triangle.GetEdge(edgeIndex);
                                    // Only the two edges of the triangle that touch this point are
                                    // followed, since the opposite edge does not lead around the
                                    // point.
                                    if (edge.Start == point || edge.End == point)
                                    {
                                        // An edge with a single triangle has no other side, so
                                        // border edges create no link.
                                        for (int otherIndex = edge.Triangles.Count - 1; otherIndex >= 0; --otherIndex)
                                        {
                                            Triangle other = edge.Triangles[otherIndex];
                                            if (other != triangle)
                                            {
                                                // An edge in the list separates its sides: each side
                                                // gets its own group if it has none, and no link is
                                                // made between them.
                                                if (lineSet.Contains(edge))
                                                {
                                                    if (groupIndex == -1)
                                                    {
                                                        groupIndex = groups.Count;
                                                        groupOf.Add(triangle, groupIndex);
                                                        List<Triangle> group = new List<Triangle>();
                                                        group.Add(triangle);
                                                        groups.Add(group);
                                                    }
                                                    if (!groupOf.ContainsKey(other))
                                                    {
                                                        groupOf.Add(other, groups.Count);
                                                        List<Triangle> group = new List<Triangle>();
                                                        group.Add(other);
                                                        groups.Add(group);
                                                    }
                                                }
                                                else if (groupOf.ContainsKey(other))
                                                {
                                                    // The other side is already grouped across a
                                                    // non-line edge, so this triangle joins that group,
                                                    // or the two groups are merged if both already
                                                    // exist.
                                                    if (groupIndex == -1)
                                                    {
                                                        groupIndex = groupOf[other];
                                                        groupOf.Add(triangle, groupIndex);
                                                        groups[groupIndex].Add(triangle);
                                                    }
                                                    else
                                                    {
                                                        int otherGroup = groupOf[other];
                                                        if (groupIndex != otherGroup)
                                                        {
                                                            // A merge appends the other group, removes its slot
                                                            // and renumbers groupOf: entries of the removed
                                                            // group take the surviving index, and higher indices
                                                            // drop by one. Example: groups [A],[B],[C] with
                                                            // groupIndex 2 and otherGroup 0 become [B],[C,A]
                                                            // with groupIndex 1, and A maps to 1, B to 0, C to
                                                            // 1.
                                                            groups[groupIndex].AddRange(groups[otherGroup]);
                                                            groups.RemoveAt(otherGroup);
                                                            // Removing an earlier slot shifts the surviving
                                                            // group down by one, so its index must be corrected
                                                            // before the remapping below uses it.
                                                            if (groupIndex > otherGroup)
                                                                --groupIndex;
                                                            List<Triangle> list = new List<Triangle>(groupOf.Keys);
                                                            foreach (Triangle key in list)
                                                            {
                                                                int index = groupOf[key];
                                                                if (index == otherGroup)
                                                                {
                                                                    groupOf[key] = groupIndex;
                                                                }
                                                                else if (index > otherGroup)
                                                                {
                                                                    groupOf[key] = groupOf[key] - 1;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A non-line edge to a triangle that has no group
                                                    // yet puts both triangles in the same group,
                                                    // creating that group if needed.
                                                    if (groupIndex == -1)
                                                    {
                                                        groupIndex = groups.Count;
                                                        groupOf.Add(triangle, groupIndex);
                                                        groupOf.Add(other, groupIndex);
                                                        List<Triangle> group = new List<Triangle>();
                                                        group.Add(triangle);
                                                        group.Add(other);
                                                        groups.Add(group);
                                                    }
                                                    else
                                                    {
                                                        groupOf.Add(other, groupIndex);
                                                        groups[groupIndex].Add(other);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // A triangle linked to nothing, for example one whose edges at
                                // this point are all borders, still gets a group of its own.
                                if (groupIndex == -1)
                                {
                                    groupIndex = groups.Count;
                                    groupOf.Add(triangle, groupIndex);
                                    List<Triangle> group = new List<Triangle>();
                                    group.Add(triangle);
                                    groups.Add(group);
                                }
                            }
                        }
                    }
                }
            }
            Dictionary<ControlPoint, List<List<Triangle>>> result = new Dictionary<ControlPoint, List<List<Triangle>>>();
            using (Dictionary<ControlPoint, List<List<Triangle>>>.Enumerator enumerator = relations.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<ControlPoint, List<List<Triangle>>> current = enumerator.Current;
                    // Keeps only points where the surrounding triangles fall into two or more
                    // groups, that is where the lines actually split the fan.
                    if (current.Value.Count > 1)
                        result.Add(current.Key, current.Value);
                }
            }
            return result;
        }
    }
}
