/*
 * Packs the connected vertex groups of a set of triangles as boxes with MaxRectPacker, and records
 * each vertex with its position so that Execute can write positions back. Run is a
 * progress-reporting iterator. It measures each group, using a minimum-area rotated box when
 * rotate is set and an axis-aligned one otherwise, then packs once. With normalize on, it repacks
 * up to five more times so that margin and spacing reach their requested size once the placement
 * is divided by the bin size. Execute reads packRecords, which only Run fills, so Run has to be
 * driven first.
 */
namespace App.Widgets
{
    using System.Collections.Generic;
    using Core;
    using UnityEngine;

    public class TrianglePacker : UvEditing.ProgressCommand
    {
        private List<Triangle> triangles;
        private List<PackItem> packElements;
        /// <summary>
        /// One record per vertex of every group, built in Run; Execute writes each record's uv back
        /// to its point.
        /// </summary>
        private List<QPackRecord> packRecords;
        /// <summary>
        /// Requested margin and spacing; Run derives rescaled copies from them and never changes
        /// these fields.
        /// </summary>
        private float margin;
        private float spacing;
        private bool normalize;
        private bool rotate;
        private bool showWarning;

        public TrianglePacker(List<Triangle> triangles, float margin, float spacing, bool normalize, bool rotate, bool showWarning)
        {
            this.triangles = triangles;
            this.margin = margin;
            this.spacing = spacing;
            this.normalize = normalize;
            this.rotate = rotate;
            this.showWarning = showWarning;
        }

        public override System.Collections.Generic.IEnumerator<float> Run()
        {
            // Progress has three steps with normalize (measure, pack, refit) and two without it.
            this.InitProgress(this.normalize ? 3 : 2);
            UvEditing.TriangleFitCommand triangleEnum = new UvEditing.TriangleFitCommand(this.triangles);
            triangleEnum.Run();
            // Each group is one connected island of the triangles' unique vertices and becomes one
            // PackItem.
            List<List<ControlPoint>> groups = VertexPicking.GetConnectedVertexGroups(TriangleSelection.GetUniquePoints(this.triangles));
            this.packRecords = new List<QPackRecord>();
            this.packElements = new List<PackItem>();
            float totalArea = 0f;
            float groupCount = groups.Count;
            int groupIndex;
            for (groupIndex = groups.Count - 1; groupIndex >= 0; groupIndex--)
            {
                List<ControlPoint> group = groups[groupIndex];
                PackItem item = new PackItem(group);
                this.packElements.Add(item);
                float angle = 0f;
                Rect bounds = new Rect();
                // With rotate, bounds is the minimum-area rectangle and angle is its rotation in
                // degrees; without rotate, angle stays 0.
                if (this.rotate)
                {
                    MinAreaRectFinder.FindMinAreaRect(item.boundaryPoints, out bounds, out angle);
                }
                else
                {
                    // Width and height hold the maximum x and y for now, and the two subtractions
                    // below turn them into extents. Points (1,2), (4,3), (2,5) give x 1, y 2,
                    // width 4, height 5, and then width 3, height 3.
                    bounds = new Rect(group[0].PosX, group[0].PosY, group[0].PosX, group[0].PosY);
                    int pointIndex;
                    for (pointIndex = group.Count - 1; pointIndex >= 0; pointIndex--)
                    {
                        ControlPoint point = group[pointIndex];
                        if (bounds.x > point.PosX)
                            bounds.x = point.PosX;
                        if (bounds.y > point.PosY)
                            bounds.y = point.PosY;
                        if (bounds.width < point.PosX)
                            bounds.width = point.PosX;
                        if (bounds.height < point.PosY)
                            bounds.height = point.PosY;
                    }

                    bounds.width -= bounds.x;
                    bounds.height -= bounds.y;
                }

                item.originX = bounds.x;
                item.originY = bounds.y;
                item.width = bounds.width;
                item.height = bounds.height;
                item.rotation = angle;
                int recordIndex;
                for (recordIndex = group.Count - 1; recordIndex >= 0; recordIndex--)
                    this.packRecords.Add(new QPackRecord(group[recordIndex]));
                totalArea += item.width * item.height;
                // Groups are walked from the last index down, so progress rises as the index
                // falls: with 4 groups, index 3 reports 0 and index 0 reports 0.75.
                this.SetStepProgress(0, 1f - (groupIndex + 1) / groupCount);
                yield return this.GetAverageProgress();
            }

            // With no vertices there is nothing to pack, so the result is set and the iterator
            // ends before any packer runs.
            if (this.packElements.Count == 0)
            {
                this.SetResult(EventPhase.Value0);
                yield break;
            }

            this.packElements.Sort(new PackItemComparer());
            // After sorting with PackItemComparer, the size hints come from the two ends of the
            // list: the shorter side of the last element and the longer side of the first.
            PackItem largest = this.packElements[this.packElements.Count - 1];
            float largestSize = largest.width > largest.height ? largest.height : largest.width;
            PackItem smallest = this.packElements[0];
            float smallestSize = smallest.width > smallest.height ? smallest.width : smallest.height;
            float currentMargin = this.margin;
            float currentSpacing = this.spacing;
            MaxRectPacker solver = new MaxRectPacker();
            System.Collections.Generic.IEnumerator<float> solverRun;
            // The packer is itself an iterator; driving it to completion here forwards its
            // progress as step 1.
            for (solverRun = solver.Pack(0f, largestSize, smallestSize, this.packElements, currentSpacing, currentMargin, this.rotate); solverRun.MoveNext();)
            {
                this.SetStepProgress(1, solverRun.Current);
                yield return this.GetAverageProgress();
            }

            solverRun.Dispose();
            // Bin size of the first pack. A value of exactly 1, or normalize off, means the
            // placement is applied unscaled.
            float bestScale = solver.GetBinSize();
            if (bestScale == 1f || !this.normalize)
            {
                solver.ApplyPlacement(1f);
            }
            else
            {
                float scale = bestScale;
                float bestError = float.MaxValue;
                int attempt;
                // The increment reads the bin size of the latest pack, so each pass measures the
                // repack done above it. The final placement is divided by the bin size, so the
                // margin and spacing used for packing must equal the requested ones times that bin
                // size. The error measures how far the values last used are from this.
                for (attempt = 0; ; scale = solver.GetBinSize())
                {
                    float scaledMargin = this.margin * scale;
                    float scaledSpacing = this.spacing * scale;
                    float error = Mathf.Abs(scaledMargin - currentMargin) + Mathf.Abs(scaledSpacing - currentSpacing);
                    // Stops once within half a percent of margin plus spacing: margin 0.02 and
                    // spacing 0.02 give a tolerance of 0.0002.
                    if (error <= (this.margin + this.spacing) * 0.5f * 0.01f)
                        break;
                    // Gives up when the error stops shrinking or after five repacks, keeping the
                    // solver's latest pack.
                    if (bestError <= error || attempt >= 5)
                    {
                        if (this.showWarning)
                            Debug.LogWarning(
                                "Required values of the margin and spacing could not be reached");
                        break;
                    }

                    bestError = error;
                    currentMargin = this.margin * scale;
                    currentSpacing = this.spacing * scale;
                    System.Collections.Generic.IEnumerator<float> retryRun;
                    for (retryRun = solver.Pack(0f, largestSize, smallestSize, this.packElements, currentSpacing, currentMargin, this.rotate); retryRun.MoveNext();)
                    {
                        // Each attempt fills a fifth of step 2, so attempt 2 at half done reports
                        // 0.5.
                        this.SetStepProgress(2, (attempt + retryRun.Current) / 5f);
                        yield return this.GetAverageProgress();
                    }

                    retryRun.Dispose();
                    attempt++;
                }

                solver.ApplyPlacement(1f / solver.GetBinSize());
            }
        }

        public override void Execute()
        {
            // packRecords is null until Run builds it, and in that case Execute does nothing.
            if (this.packRecords != null)
            {
                int index;
                for (index = this.packRecords.Count - 1; index >= 0; index--)
                {
                    QPackRecord record = this.packRecords[index];
                    record.point.SetPosition(record.uv);
                }
            }
        }

        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2 | SelectionFlags.Value4;
        }

        /// <summary>
        /// Pairs a vertex with a copy of its position; Vector2 is a value type, so later moves of
        /// the point leave uv unchanged.
        /// </summary>
        private class QPackRecord
        {
            public ControlPoint point;
            public Vector2 uv;

            public QPackRecord(ControlPoint point)
            {
                this.point = point;
                this.uv = point.Position;
            }
        }
    }
}
