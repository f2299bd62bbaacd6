/*
 * Packs rectangular items into a roughly square bin using a max-rects scheme in fixed-point long
 * coordinates. Pack scales every float size by a multiplier. For each item it scores every free
 * rectangle in both orientations, places the item in the best one and splits the free list around
 * it. freeRectList holds empty regions anchored at their lower-left corner, and usedRectList holds
 * placed items with padding included; all the helper methods share both lists. Pack must be
 * enumerated to the end before GetBinSize or ApplyPlacement read results, because the final bin
 * adjustment runs after the last yield.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    public class MaxRectPacker
    {
        /// <summary>
        /// Stands for an unbounded extent: new free rectangles get this width and height until they
        /// are clipped against placed items, and its square root sets the fixed-point scale.
        /// </summary>
        private const long MAXVALUE = 1000000000000000000;

        /// <summary>
        /// Fixed-point scale from float units to long units, set at the start of Pack. It is about
        /// 1e9 divided by the largest element size, for example 2.5e8 when maxElementSize is 4.
        /// </summary>
        private long multiplayer;

        /// <summary>
        /// Empty regions given by lower-left origin and extent. They may overlap one another and
        /// are clipped against used rectangles as they are added.
        /// </summary>
        private List<QIRect> freeRectList;
        /// <summary>
        /// Placed items with their padded size and orientation, in insertion order.
        /// </summary>
        private List<PELTETRARect> usedRectList;

        /// <summary>
        /// Both are in fixed-point units: margin offsets the first free rectangle from the origin,
        /// and padding is added to each item's width and height before fitting.
        /// </summary>
        private long margin;
        private long padding;

        /// <summary>
        /// When true, each item is also tried turned by 90 degrees, and ApplyPlacement shifts items
        /// that were not turned.
        /// </summary>
        private bool rotate;

        /// <summary>
        /// Current bin extent in fixed-point units. It starts at the requested size, only grows as
        /// items are placed past it, and feeds both scoring and GetBinSize.
        /// </summary>
        private long binWidth;
        private long binHeight;

        /// <summary>
        /// Free rectangles narrower or shorter than this are dropped in updateFreeRect.
        /// </summary>
        private long minFreeSize;

        /// <summary>
        /// Pack clears this once the element index passes 10, so at most eleven elements are
        /// logged.
        /// </summary>
        private bool DEBUG = false;

        /// <summary>
        /// Axis-aligned rectangle in fixed-point units; x and y are the corner from which width and
        /// height extend.
        /// </summary>
        private class QIRect
        {
            public long x, y, width, height;

            public QIRect(long x, long y, long width, long height)
            {
                this.x = x;
                this.y = y;
                this.width = width;
                this.height = height;
            }
        }

        /// <summary>
        /// Working state for placing one item: its fixed-point size, the best free rectangle found
        /// so far, and that rectangle's score and orientation.
        /// </summary>
        private class PELTETRAMaxRectPackElement
        {
            public PackItem packElement;
            public QIRect rect;

            public long width;
            public long height;

            /// <summary>
            /// Starts at the lowest value so the first free rectangle that fits always replaces it.
            /// </summary>
            public double score = Double.MinValue;
            public bool rotate = false;

            public PELTETRAMaxRectPackElement(PackItem packElement, long multiplier)
            {
                this.packElement = packElement;
                // Rounded up so a scaled item never comes out smaller than its float size.
                width = (long)Math.Ceiling((double)packElement.width * multiplier);
                height = (long)Math.Ceiling((double)packElement.height * multiplier);
            }
        }

        /// <summary>
        /// A placed item whose rectangle includes padding; rotate records whether width and height
        /// were swapped.
        /// </summary>
        private class PELTETRARect : QIRect
        {
            public PackItem packElement;
            public bool rotate;

            public PELTETRARect(PackItem packElement, long x, long y, long width, long height, bool rotate) : base(x, y, width, height)
            {
                this.packElement = packElement;
                this.rotate = rotate;
            }
        }

        /// <summary>
        /// Returns the larger bin side in float units, including the margin-minus-padding
        /// adjustment made after Pack; for example binWidth 3e9 with multiplier 1e9 gives 3.
        /// </summary>
        public float GetBinSize()
        {
            return (float)(binWidth > binHeight ? binWidth : binHeight) / multiplayer;
        }

        /// <summary>
        /// Starts over with a single unbounded free rectangle at (margin, margin), so placements
        /// begin at the margin.
        /// </summary>
        public void Reset()
        {
            freeRectList = new List<QIRect>();
            usedRectList = new List<PELTETRARect>();
            freeRectList.Add(new QIRect(margin, margin, MAXVALUE, MAXVALUE));
        }

        /// <summary>
        /// This is an iterator, so none of its body runs until the caller first calls MoveNext.
        /// Each item yields a progress fraction, for example 0.25 after the first of four items.
        /// </summary>
        public IEnumerator<float> Pack(float size, float minElementSize, float maxElementSize, List<PackItem> packElements, float padding, float margin, bool rotate)
        {
            // A maxElementSize above 1 lowers the scale so the largest element maps to about 1e9
            // units.
            multiplayer = maxElementSize > 1
                ? (long)(Mathf.Sqrt(MAXVALUE) / maxElementSize)
                : (long)(Mathf.Sqrt(MAXVALUE));
            this.padding = (long)Math.Ceiling((double)padding * multiplayer);
            this.margin = (long)Math.Ceiling((double)margin * multiplayer);

            this.rotate = rotate;
            Reset();

            // The bin starts as a size-by-size square; items that land past it grow it in insert,
            // and scoring penalizes that growth.
            binHeight = binWidth = (long)Math.Ceiling((double)size * multiplayer);
            // Uses floor rather than the ceilings above, so the threshold never exceeds the scaled
            // minimum element size.
            minFreeSize = (long)Math.Floor((double)minElementSize * multiplayer);

            int packCount = packElements.Count;
            for (int i = 0; i < packCount; i++)
            {
                if (DEBUG && i > 10) DEBUG = false;

                PELTETRAMaxRectPackElement rectPackElement = new PELTETRAMaxRectPackElement(packElements[i], multiplayer);
                if (DEBUG) Debug.Log("ELEMENT #" + i);
                if (DEBUG) Debug.Log("Pack element: " + (rectPackElement.width + padding) + ", " + (rectPackElement.height + padding) + ", " + rectPackElement.rotate + ", " + rectPackElement.packElement.rotation);
                // Scores every free rectangle and inserts the item into the best one, so the free
                // list has already changed before the next item is scored.
                scoreAndInsertPackElement(rectPackElement);
                if (DEBUG)
                {
                    Debug.Log("Target position: " + rectPackElement.rect.x + ", " + rectPackElement.rect.y + " : " + rectPackElement.rect.width + " x " + rectPackElement.rect.height);
                    string debugString = "";
                    for (int j = 0; j < freeRectList.Count; j++)
                    {
                        QIRect rect = freeRectList[j];
                        debugString += "Free rect: " + rect.x + ", " + rect.y + " : " + rect.width + " x " + rect.height
                            + "\n";
                    }
                    Debug.Log(debugString);
                }
                yield return (float)(i + 1) / packCount;
            }

            // Runs only once the caller has enumerated past the last yield. Each placed rectangle
            // carries trailing padding, so the far edges drop one padding and gain the margin.
            binWidth += this.margin - this.padding;
            binHeight += this.margin - this.padding;
        }

        /// <summary>
        /// Writes placements back to the items in float units, from last placed to first. It passes
        /// 90 degrees for turned items, 1 as the size factor and scale as the final uniform scale.
        /// </summary>
        public void ApplyPlacement(float scale)
        {
            for (int i = usedRectList.Count - 1; i >= 0; i--)
            {
                PELTETRARect usedRect = usedRectList[i];
                // With rotation enabled, unturned items have y raised by their height minus
                // padding; for example height 505,000,000 with padding 5,000,000 at multiplier 1e9
                // adds 0.5. Turned items, and all items when rotation is off, use the rectangle's
                // y unchanged.
                usedRect.packElement.ApplyTransform(
                    (float)(usedRect.x / (double)multiplayer),
                    (float)(usedRect.y / (double)multiplayer + (rotate ? (usedRect.rotate ? 0 : (usedRect.height - padding) / (float)multiplayer) : 0)),
                          usedRect.rotate ? 90 : 0,
                    1,
                    scale);
            }
        }

        /// <summary>
        /// Keeps the best free rectangle by strict comparison. On equal scores the earlier
        /// rectangle wins, and within one rectangle the unturned fit beats the turned one.
        /// </summary>
        private void scoreAndInsertPackElement(PELTETRAMaxRectPackElement rectPackElement)
        {
            string text = "";
            for (int i = 0; i < freeRectList.Count; i++)
            {
                QIRect freeRect = freeRectList[i];

                double horizontalScore = 0;

                // Padding is added on both axes here and again in insert, so the space tested
                // matches the space reserved.
                if (scorePackRect(freeRect, rectPackElement.width + padding, rectPackElement.height + padding, out horizontalScore))
                {
                    if (horizontalScore > rectPackElement.score)
                    {
                        rectPackElement.score = horizontalScore;
                        rectPackElement.rect = freeRect;
                        rectPackElement.rotate = false;
                    }
                }

                if (rotate)
                {
                    double verticalScore = 0;

                    // Width and height are swapped to test the item turned by 90 degrees.
                    if (scorePackRect(freeRect, rectPackElement.height + padding, rectPackElement.width + padding, out verticalScore))
                    {
                        if (verticalScore > rectPackElement.score)
                        {
                            rectPackElement.score = verticalScore;
                            rectPackElement.rect = freeRect;
                            rectPackElement.rotate = true;
                        }

                        if (DEBUG && (horizontalScore > -1e18 || verticalScore > -1e18))
                            text += "HScore = " + horizontalScore + ", VScore = " + verticalScore + ", Rect: " +
                                freeRect.x + ", " + freeRect.y + " : " + freeRect.width + " x " + freeRect.height + "\n";

                    }
                }
                else
                {
                    if (DEBUG && horizontalScore > -1e18) text += "HScore = " + horizontalScore + ", Rect: " +
                            freeRect.x + ", " + freeRect.y + " : " + freeRect.width + " x " + freeRect.height + "\n";
                }
            }

            if (DEBUG) Debug.Log(text);

            insert(rectPackElement);
        }

        /// <summary>
        /// Scores are zero or negative, and closer to zero is better. The score subtracts three
        /// penalties: how far the item overhangs the bin, how much the square of the bin's longer
        /// side grows, and the item's area weighted by its position. Example: bin 100 x 100, free
        /// rect at (90, 0) and item 20 x 10 give overhang 10*10 = 100, growth 110^2 - 100^2 = 2100
        /// and 200 * 0.9 = 180, so the score is -2380.
        /// </summary>
        private bool scorePackRect(QIRect targetRect, long elementWidth, long elementHeight, out double score)
        {
            score = 0;
            // With a zero-sized bin every rectangle is accepted with score 0, which also avoids
            // dividing by zero below; the first rectangle in the list then wins.
            if (binWidth == 0 || binHeight == 0) return true;
            // Only size is tested here, because free rectangles are already clipped against placed
            // items.
            if (elementWidth > targetRect.width || elementHeight > targetRect.height) return false;

            double area = elementWidth * elementHeight;

            double widthDifference = targetRect.x + elementWidth - binWidth;
            double heightDifference = targetRect.y + elementHeight - binHeight;

            if (widthDifference < 0) widthDifference = 0;
            if (heightDifference < 0) heightDifference = 0;
            double expandedBinWidth = binWidth + widthDifference;
            double expandedBinHeight = binHeight + heightDifference;

            double expandedBinMax = Math.Max(expandedBinWidth, expandedBinHeight);
            double binMax = Math.Max(binWidth, binHeight);
            // Area-like overhang: width overflow times item height plus height overflow times item
            // width.
            double quare_length = widthDifference * elementHeight + heightDifference * elementWidth;
            double binVariance = expandedBinMax * expandedBinMax - binMax * binMax;

            score -= quare_length;
            score -= binVariance;

            // Normalized offset of the origin, for example 0.9 + 0 for (90, 0) in a 100 x 100 bin.
            // It is weighted by area so large items favour spots near the origin.
            double distance = (double)targetRect.x / binWidth + (double)targetRect.y / binHeight;
            double unMovedDistance = area * distance;
            score -= unMovedDistance;

            return true;
        }

        /// <summary>
        /// Takes the chosen free rectangle object off the free list and shrinks it to the padded
        /// item size. It then copies it into a used rectangle and grows the bin to cover it.
        /// </summary>
        private void insert(PELTETRAMaxRectPackElement rectPackElement)
        {
            QIRect targetRect = rectPackElement.rect;
            freeRectList.Remove(targetRect);

            if (rectPackElement.rotate)
            {
                // A turned item occupies its height across and its width up.
                targetRect.width = rectPackElement.height + padding;
                targetRect.height = rectPackElement.width + padding;
            }
            else
            {
                targetRect.width = rectPackElement.width + padding;
                targetRect.height = rectPackElement.height + padding;
            }

            usedRectList.Add(new PELTETRARect(rectPackElement.packElement, targetRect.x, targetRect.y, targetRect.width, targetRect.height, rectPackElement.rotate));
            if (binWidth < targetRect.x + targetRect.width) binWidth = targetRect.x + targetRect.width;
            if (binHeight < targetRect.y + targetRect.height) binHeight = targetRect.y + targetRect.height;

            // Runs before the corner points are added, so the new corner rectangles are not split
            // again and their containment check sees the already-split list.
            updateFreeRect(targetRect);
            // Opens free regions at (x, y + height) and (x + width, y), the two corners adjacent
            // to the item's origin.
            addFreePoint(targetRect.x, targetRect.y + targetRect.height, false);
            addFreePoint(targetRect.x + targetRect.width, targetRect.y, true);
        }

        /// <summary>
        /// Adds an unbounded free rectangle at (x, y), and sometimes a second one slid toward the
        /// margin. With checkBottom the second starts at (x, margin) and is pushed up past used
        /// rectangles spanning column x below y. Otherwise it starts at (margin, y) and is pushed
        /// right past used rectangles spanning row y left of x. The slid rectangle is added only if
        /// it ends strictly short of the original point.
        /// </summary>
        private void addFreePoint(long x, long y, bool checkBottom)
        {
            QIRect newRect = new QIRect(x, y, MAXVALUE, MAXVALUE);

            if (checkBottom)
            {
                QIRect newRect2 = new QIRect(x, margin, MAXVALUE, MAXVALUE);
                // Each used rectangle is checked once, in insertion order.
                for (int i = 0; i < usedRectList.Count; i++)
                {
                    PELTETRARect usedRect = usedRectList[i];
                    if (newRect2.x >= usedRect.x && newRect2.x.CompareTo(usedRect.x + usedRect.width) < 0 && newRect.y > usedRect.y
                        && newRect2.y.CompareTo(usedRect.y + usedRect.height) < 0)
                    {
                        newRect2.y = usedRect.y + usedRect.height;
                    }
                }

                if (newRect.y > newRect2.y) addFreeRect(newRect2);
            }
            else
            {
                QIRect newRect3 = new QIRect(margin, y, MAXVALUE, MAXVALUE);

                for (int i = 0; i < usedRectList.Count; i++)
                {
                    PELTETRARect usedRect = usedRectList[i];
                    if (newRect3.y >= usedRect.y && newRect3.y.CompareTo(usedRect.y + usedRect.height) < 0 && newRect.x > usedRect.x
                        && newRect3.x.CompareTo(usedRect.x + usedRect.width) < 0)
                    {
                        newRect3.x = usedRect.x + usedRect.width;
                    }
                }

                if (newRect.x > newRect3.x) addFreeRect(newRect3);
            }

            addFreeRect(newRect);
        }

        /// <summary>
        /// Clips the rectangle against used items and then adds it. It is skipped if a free
        /// rectangle with the same x, or failing that the same y, already contains it.
        /// </summary>
        private void addFreeRect(QIRect newRect)
        {
            if (constrainRect(ref newRect))
            {
                //check if new rect is overlapping first
                for (int i = freeRectList.Count - 1; i >= 0; i--)
                {
                    QIRect freeRect = freeRectList[i];
                    if (freeRect.x == newRect.x)
                    {
                        if (freeRect.y <= newRect.y && freeRect.y + freeRect.height >= newRect.y + newRect.height && freeRect.width >= newRect.width)  //overlapped
                        {
                            return;
                        }
                    }
                    else if (freeRect.y == newRect.y)
                    {
                        if (freeRect.x <= newRect.x && freeRect.x + freeRect.width >= newRect.x + newRect.width && freeRect.height >= newRect.height)  //overlapped
                        {
                            return;
                        }
                    }
                }

                freeRectList.Add(newRect);
            }
        }

        /// <summary>
        /// Shrinks targetRect in place against used rectangles lying above or to its right. Returns
        /// false when its origin lies inside a used rectangle or a side shrinks to zero. Used
        /// rectangles entirely left of or below the origin never clip it.
        /// </summary>
        private bool constrainRect(ref QIRect targetRect)
        {
            for (int i = 0; i < usedRectList.Count; i++)
            {
                QIRect usedRect = usedRectList[i];
                if (targetRect.x < usedRect.x)
                {
                    if (targetRect.y < usedRect.y)
                    {
                        long width = usedRect.x - targetRect.x;
                        long height = usedRect.y - targetRect.y;

                        // The item lies diagonally up and right, so cutting either side clears it,
                        // and the cut is made at the farther gap. For example, gaps of 5 across
                        // and 3 up cut the width to 5 and leave the height unbounded.
                        if (width > height)
                        {
                            if (targetRect.width > width) targetRect.width = width;
                        }
                        else
                        {
                            if (targetRect.height > height) targetRect.height = height;
                        }
                    }
                    else if (targetRect.y < usedRect.y + usedRect.height)
                    {
                        if (targetRect.width > usedRect.x - targetRect.x)
                        {
                            targetRect.width = usedRect.x - targetRect.x;
                        }
                    }
                }
                else if (targetRect.y < usedRect.y)
                {
                    if (targetRect.x < usedRect.x + usedRect.width
                        && targetRect.height > usedRect.y - targetRect.y)
                    {
                        targetRect.height = usedRect.y - targetRect.y;
                    }
                }
                else if (targetRect.x.CompareTo(usedRect.x + usedRect.width) < 0 && targetRect.y.CompareTo(usedRect.y + usedRect.height) < 0)
                {
                    return false;
                }

                // Checked after each used rectangle, so a fully cut rectangle is rejected at once.
                if (targetRect.width == 0 || targetRect.height == 0) return false;
            }
            return true;
        }

        /// <summary>
        /// Cuts back existing free rectangles that overlap the newly placed usedRect and re-adds
        /// the parts above or right of it through addFreeRect, which clips them. Iterating backward
        /// lets RemoveAt work in place and keeps rectangles appended during the loop out of this
        /// pass.
        /// </summary>
        private void updateFreeRect(QIRect usedRect)
        {
            for (int i = freeRectList.Count - 1; i >= 0; i--)
            {
                QIRect targetRect = freeRectList[i];
                if (targetRect.x < usedRect.x)
                {
                    if (targetRect.y < usedRect.y)
                    {
                        // Origin is below and left of the item. If the rectangle reaches past
                        // usedRect.x, the strip below the item is kept as a new full-width
                        // rectangle of height d2 and this one is narrowed to d1; otherwise only
                        // its height is cut to d2.
                        if (targetRect.x + targetRect.width > usedRect.x && targetRect.y + targetRect.height > usedRect.y)
                        {
                            long d1 = usedRect.x - targetRect.x;
                            long d2 = usedRect.y - targetRect.y;

                            if (targetRect.width > d1)
                            {
                                if (targetRect.height > d2)
                                {
                                    addFreeRect(new QIRect(targetRect.x, targetRect.y, targetRect.width, d2));
                                }

                                targetRect.width = d1;
                            }
                            else if (targetRect.height > d2)
                            {
                                targetRect.height = d2;
                            }
                        }
                    }
                    else if (targetRect.y < usedRect.y + usedRect.height)
                    {
                        // Origin is left of the item within its rows: the rectangle is narrowed to
                        // stop at the item, and an unbounded region is opened right of the item at
                        // the same y.
                        if (targetRect.x + targetRect.width > usedRect.x)
                        {
                            targetRect.width = usedRect.x - targetRect.x;
                            addFreeRect(new QIRect(usedRect.x + usedRect.width, targetRect.y, MAXVALUE, MAXVALUE));
                        }
                    }
                }
                else if (targetRect.y < usedRect.y)
                {
                    // Origin is below the item within its columns: the height is cut at the item,
                    // and unbounded regions are opened above the item at this x and right of it at
                    // this y.
                    if (targetRect.x < usedRect.x + usedRect.width && targetRect.y + targetRect.height > usedRect.y)
                    {
                        targetRect.height = usedRect.y - targetRect.y;
                        addFreeRect(new QIRect(targetRect.x, usedRect.y + usedRect.height, MAXVALUE, MAXVALUE));
                        addFreeRect(new QIRect(usedRect.x + usedRect.width, targetRect.y, MAXVALUE, MAXVALUE));
                    }
                }
                else if (targetRect.x.CompareTo(usedRect.x + usedRect.width) < 0 && targetRect.y.CompareTo(usedRect.y + usedRect.height) < 0)
                {
                    // Origin is inside the item: the rectangle is replaced by copies moved above
                    // and to the right of the item, which addFreeRect clips. continue skips the
                    // size check because the rectangle is already removed.
                    freeRectList.RemoveAt(i);

                    if (targetRect.x + targetRect.width > usedRect.x)
                    {
                        addFreeRect(new QIRect(targetRect.x, usedRect.y + usedRect.height, targetRect.width, targetRect.height));
                    }

                    if (targetRect.y + targetRect.height > usedRect.y)
                    {
                        addFreeRect(new QIRect(usedRect.x + usedRect.width, targetRect.y, targetRect.width, targetRect.height));
                    }
                    continue;
                }

                // Drops rectangles too small on either side, including ones this placement did not
                // touch.
                if (targetRect.width < minFreeSize || targetRect.height < minFreeSize)
                {
                    freeRectList.RemoveAt(i);
                }
            }
        }
    }

}
