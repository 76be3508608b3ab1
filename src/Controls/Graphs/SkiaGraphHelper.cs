/*
 * Turns time-stamped sample series, markers, indicators and stimulation data into SkiaSharp
 * drawing work for a graph control. The line and fill methods map a sample to pixels as x = (time
 * − offset) × ActualWidth / ScaleX and y = height − value × ActualHeight / ScaleY. They push
 * triangles, rectangles, paths and dots into buffers and lists the caller supplies and later
 * renders. The label methods (work/rest text, stim values and parameters, hover tooltip, marker
 * headers, indicators) draw directly onto an SKCanvas with paints they create and dispose per
 * call. Several geometry methods clear the caller's drawnToEnd flag when drawing stops before the
 * last sample, and Gap flags on samples break lines and columns.
 */
using ObnoTec.Models;
using SkiaSharp;
using System;
using System.Collections.Generic;
using ObnoTec.Localization;
using Constants = ObnoTec.Utilities.Constants;

namespace ObnoTec.Controls.Graphs
{
    /// <summary>
    /// Keeps no state of its own: every method reads size, scale, offset, hover and marker settings
    /// from the graph control at call time, so its output depends only on its arguments and those
    /// properties.
    /// </summary>
    internal static class SkiaGraphHelper
    {
        /// <summary>
        /// Builds line geometry for the given points using Skia primitives.
        /// </summary>
        public static void BuildLineGeometry(
            GraphBaseControl graph,
            IList<Sample> points,
            SKColor workColor,
            SKColor restColor,
            SKColor regaColor,
            float thickness,
            bool filled,
            bool dots,
            ref bool drawnToEnd,
            List<GraphPoint> graphPoints,
            List<SkiaFillSegment> fillSegments,
            List<SkiaStrokeSegment> strokeSegments,
            SkiaPathBuffer dotBuffer,
            double currentOffset,
            bool skipRangeOptimization = false)
        {
            // Null or empty input produces no geometry and leaves drawnToEnd as the caller set it.
            if (points == null || points.Count == 0)
                return;

            // maxX is pixels per time unit and maxY pixels per value unit. With width 800 and
            // ScaleX 10, maxX is 80, so a sample at time 12.5 with offset 10 lands at x = 200.
            float width = (float)graph.ActualWidth;
            float height = (float)graph.ActualHeight;
            float maxX = (float)(width / graph.ScaleX);
            float maxY = (float)(height / graph.ScaleY);
            // The scroll offset comes from the argument rather than graph.Offset, so geometry can
            // be built for a position other than the graph's current one.
            float offset = (float)currentOffset;
            int i, len;
            // Skipping the range search walks every segment, and it also disables the early break
            // on segments that start past the right edge.
            if (skipRangeOptimization)
            {
                i = 0;
                len = points.Count - 1;
            }
            else
            {
                i = SampleHelper.FindFirst(maxX, offset, thickness, points);
                len = SampleHelper.FindLast(width, maxX, offset, thickness, points);
            }

            // The flag is only ever cleared here, never set, so the caller must start it as true
            // to learn whether the last sample was reached.
            if (len != points.Count - 1)
                drawnToEnd = false;

            // Track current segment for batching
            List<SKPoint> currentFillPoints = null;
            // Consecutive segments with the same colour are batched into one fill polyline and one
            // stroke path, so each colour run yields a single segment object instead of one per
            // sample pair.
            SKColor currentFillColor = SKColors.Transparent;

            SKPath currentStrokePath = null;
            SKColor currentStrokeColor = SKColors.Transparent;

            // Closes the batched polyline down to the bottom edge and back, giving the region
            // under the line. Points (0,50) and (10,40) become the path
            // (0,50)-(10,40)-(10,height)-(0,height)-close.
            void FlushFillSegment()
            {
                // A run with fewer than two points cannot enclose an area and is dropped. A null
                // fill list drops every run in the same way.
                if (currentFillPoints != null && currentFillPoints.Count >= 2 && fillSegments != null)
                {
                    var fillPath = new SKPath { FillType = SKPathFillType.Winding };
                    fillPath.MoveTo(currentFillPoints[0]);
                    for (int j = 1; j < currentFillPoints.Count; j++)
                    {
                        fillPath.LineTo(currentFillPoints[j]);
                    }
                    var last = currentFillPoints[currentFillPoints.Count - 1];
                    fillPath.LineTo(last.X, height);
                    fillPath.LineTo(currentFillPoints[0].X, height);
                    fillPath.Close();

                    // The new path is handed to the segment list and is not disposed here.
                    fillSegments.Add(new SkiaFillSegment(fillPath, currentFillColor));
                    currentFillPoints = null;
                }
                else
                {
                    currentFillPoints = null;
                }
            }

            // A stroke path with geometry is handed to the list. An empty one is disposed here,
            // since nothing else holds it after the reset below.
            void FlushStrokeSegment()
            {
                if (currentStrokePath != null && strokeSegments != null)
                {
                    if (!currentStrokePath.IsEmpty)
                    {
                        strokeSegments.Add(new SkiaStrokeSegment(currentStrokePath, currentStrokeColor, thickness));
                    }
                    else
                    {
                        currentStrokePath.Dispose();
                    }
                    currentStrokePath = null;
                }
            }

            // Each iteration draws the segment from sample j−1 to sample j, within the index range
            // found above. A single visible sample gives no iterations and no geometry.
            for (int j = i + 1; j <= len; j++)
            {
                var point0 = points[j - 1];
                var point1 = points[j];
                // A Gap on the starting sample means no segment leaves it. Flushing both batches
                // makes the next drawn segment start a new path, so the gap shows as a break.
                if ((point0.Type & SampleType.Gap) == SampleType.Gap)
                {
                    FlushFillSegment();
                    FlushStrokeSegment();
                    continue;
                }
                float t0 = (float)point0.Time;
                float t1 = (float)point1.Time;
                float y0 = (float)point0.Value;
                float y1 = (float)point1.Value;

                // The Y axis is flipped so value 0 sits on the bottom edge. With height 200 and
                // ScaleY 100 (maxY 2), value 25 maps to y = 150.
                var p0 = new SKPoint(maxX * (t0 - offset), height - maxY * y0);
                var p1 = new SKPoint(maxX * (t1 - offset), height - maxY * y1);

                // Once a segment starts right of the control, the remaining samples are not
                // visited and drawnToEnd is cleared. The batches still open are emitted by the
                // final flushes.
                if (p0.X > width && !skipRangeOptimization)
                {
                    drawnToEnd = false;
                    break;
                }

                // Colour comes from the segment's starting sample, so a type change takes effect
                // from the sample that carries the new type.
                SKColor color = GetColor(point0.Type, regaColor, workColor, restColor);

                if (filled && fillSegments != null)
                {
                    // The fill uses the stroke colour's RGB with alpha 100 out of 255.
                    var fillColor = new SKColor(color.Red, color.Green, color.Blue, 100);
                    // A colour change or a missing run flushes the previous run and starts a new
                    // polyline at p0, so adjacent runs share the boundary sample.
                    if (currentFillPoints == null || currentFillColor != fillColor)
                    {
                        FlushFillSegment();
                        currentFillColor = fillColor;
                        currentFillPoints = new List<SKPoint> { p0 };
                    }
                    else
                    {
                        // Add p0 only if it's different from the last point to avoid zero-length edges
                        if (currentFillPoints.Count == 0 || !currentFillPoints[currentFillPoints.Count - 1].Equals(p0))
                        {
                            currentFillPoints.Add(p0);
                        }
                    }
                    currentFillPoints.Add(p1);
                }

                // Batch stroke line segments
                if (strokeSegments != null)
                {
                    // Stroke batching mirrors the fill. A colour change starts a new path with
                    // MoveTo at p0, and every segment then appends its end point with LineTo.
                    if (currentStrokePath == null || currentStrokeColor != color)
                    {
                        FlushStrokeSegment();
                        currentStrokeColor = color;
                        currentStrokePath = new SKPath();
                        currentStrokePath.MoveTo(p0);
                    }
                    currentStrokePath.LineTo(p1);
                }

                // Dots need the dots flag, a dot buffer, a graphPoints list and EnableHoverDots
                // all to be on. The GraphPoint records the dot in bottom-up coordinates along with
                // the raw value.
                if (dots && dotBuffer != null)
                {
                    // height − p0.Y undoes the flip, giving maxY × value (value 25 with maxY 2
                    // gives Y = 50). NonOffsetX is the x position without the scroll offset.
                    var dotPos = new GraphPoint
                    {
                        X = p0.X,
                        Y = height - p0.Y,
                        Value = y0,
                        NonOffsetX = t0 * maxX
                    };

                    if (graphPoints != null && graph.EnableHoverDots)
                    {
                        graphPoints.Add(dotPos);

                        bool isHover = false;
                        if (graph.HoverPoint.HasValue)
                        {
                            var hover = graph.HoverPoint.Value;
                            // The hovered dot is matched by position within 0.01 px and by value
                            // within double.Epsilon. A match is drawn with size argument 10
                            // instead of 6.
                            if (Math.Abs(dotPos.X - hover.X) < 0.01f &&
                                Math.Abs(dotPos.Y - hover.Y) < 0.01f &&
                                Math.Abs(dotPos.Value - hover.Value) < double.Epsilon)
                            {
                                isHover = true;
                            }
                        }

                        if (graph.EnableHoverDots && dotBuffer != null)
                        {
                            dotBuffer.AddPoint(p0, color, isHover ? 10 : 6);
                        }
                    }
                }

                // A Gap on the end sample still draws the segment leading into it, then closes
                // both batches. The next segment, which starts at this gap sample, is skipped by
                // the check at the loop top.
                if ((point1.Type & SampleType.Gap) == SampleType.Gap)
                {
                    FlushFillSegment();
                    FlushStrokeSegment();
                }
            }

            // Emits runs still open after the last segment or after an early break.
            FlushFillSegment();
            FlushStrokeSegment();
        }

        /// <summary>
        /// Draws a line and optional fill, using triangle-based geometry.
        /// </summary>
        public static void DrawLine(
            GraphBaseControl graph,
            SkiaPathBuffer lineBuffer,
            SkiaPathBuffer fillBuffer,
            IList<Sample> points,
            SKColor workColor,
            SKColor restColor,
            SKColor regaColor,
            float thickness,
            bool filled,
            bool addWorkRest,
            bool dots,
            ref bool drawnToEnd,
            List<GraphPoint> graphPoints)
        {
            // Null or empty input draws nothing and leaves drawnToEnd unchanged.
            if (points == null || points.Count == 0)
                return;

            // Each segment is widened by halfThickness on both sides of its centre line.
            float halfThickness = thickness * 0.5f;
            // State carried between segments: the far-end corners of the previous segment's quad
            // and its direction ratio. Thin lines use these to patch the wedge at each join.
            SKPoint prevP0 = default;
            SKPoint prevP1 = default;
            float lastPBackTangent = 0f;

            float width = (float)graph.ActualWidth;
            float height = (float)graph.ActualHeight;
            float maxX = (float)(width / graph.ScaleX);
            float maxY = (float)(height / graph.ScaleY);
            // Unlike BuildLineGeometry, the scroll position is read from graph.Offset.
            float offset = (float)graph.Offset;

            int i = SampleHelper.FindFirst(maxX, offset, thickness, points);
            int len = SampleHelper.FindLast(width, maxX, offset, thickness, points);

            // Join triangles are drawn only while this is true. It is reset at gaps and set after
            // every drawn segment.
            bool prevHasPrev = i > 0 && !points[i - 1].Type.HasFlag(SampleType.Gap);
            var hover = graph.HoverPoint;

            if (len != points.Count - 1)
                drawnToEnd = false;

            // The loop bounds come from the same SampleHelper range search used by the other line
            // methods.
            for (int j = i + 1; j <= len; j++)
            {
                var point0 = points[j - 1];
                var point1 = points[j];
                float t0 = (float)point0.Time;
                float t1 = (float)point1.Time;
                float y0 = (float)point0.Value;
                float y1 = (float)point1.Value;
                SampleType type0 = point0.Type;
                SampleType type1 = point1.Type;

                // A gap clears the join state so no join triangle bridges the break to the next
                // segment.
                if ((type0 & SampleType.Gap) == SampleType.Gap)
                {
                    prevP0 = default;
                    prevP1 = default;
                    lastPBackTangent = 0;
                    prevHasPrev = false;
                    continue;
                }

                SKColor color = GetColor(type0, regaColor, workColor, restColor);

                var p0 = new SKPoint(
                    maxX * (t0 - offset),
                    height - maxY * y0
                );
                var p1 = new SKPoint(
                    maxX * (t1 - offset),
                    height - maxY * y1
                );

                // The area under each segment is a quad from the line down to the bottom edge,
                // built from two triangles with alpha 100.
                if (filled)
                {
                    // Draw a quad as two triangles for the area under the line
                    var fillP00 = new SKPoint(p0.X, p0.Y);
                    var fillP01 = new SKPoint(p1.X, p1.Y);
                    var fillP10 = new SKPoint(p0.X, height);
                    var fillP11 = new SKPoint(p1.X, height);
                    var fillColor = new SKColor(color.Red, color.Green, color.Blue, 100);
                    fillBuffer.AddTriangle(fillP00, fillP11, fillP10, fillColor);
                    fillBuffer.AddTriangle(fillP01, fillP11, fillP00, fillColor);
                }

                // Line thickness logic
                float directionX = p1.X - p0.X;
                // The offset is the segment direction rotated 90 degrees and scaled to
                // halfThickness. A segment (0,0)→(10,0) with thickness 4 gives offset (0,2) and
                // corners (0,2), (0,−2), (10,2) and (10,−2).
                float directionY = p1.Y - p0.Y;
                float length = (float)Math.Sqrt(directionX * directionX + directionY * directionY);
                // Perpendicular vector
                float offsetX = (-directionY) / length * halfThickness;
                float offsetY = directionX / length * halfThickness;

                // line0 and line2 lie on one side of the centre line, line1 and line3 on the
                // other. The two triangles below cover the quad between them.
                var line0 = new SKPoint(p0.X + offsetX, p0.Y + offsetY);
                var line1 = new SKPoint(p0.X - offsetX, p0.Y - offsetY);
                var line2 = new SKPoint(p1.X + offsetX, p1.Y + offsetY);
                var line3 = new SKPoint(p1.X - offsetX, p1.Y - offsetY);

                // The ratio of horizontal to vertical travel. Its sign, compared with the previous
                // segment's, decides which side of the join needs the gap-filling triangle.
                float pBackTangent = directionX / directionY;

                // Draw the line as two triangles
                lineBuffer.AddTriangle(line0, line2, line3, color);
                lineBuffer.AddTriangle(line0, line3, line1, color);

                // If the line is thick enough, we need to fill in the rounded ends/corners
                if (thickness > 10.0f)
                {
                    var nextColor = GetColor(type1, regaColor, workColor, restColor);

                    // The disc has thickness/2 slices, clamped to 10–64. Thickness 16 gives 10
                    // slices, 40 gives 20, and 200 gives 64.
                    int roundBitSegments = (int)Math.Min(Math.Max(thickness / 2, 10), 64);
                    double step = (2 * Math.PI) / roundBitSegments;

                    // Bend
                    for (int roundBit = 0; roundBit < roundBitSegments; roundBit++)
                    {
                        // Each slice is a triangle from p0 to two neighbouring points on the
                        // circle of radius halfThickness, drawn in this segment's colour.
                        var arc0 = new SKPoint(
                            p0.X + (float)Math.Sin(roundBit * step) * halfThickness,
                            p0.Y + (float)Math.Cos(roundBit * step) * halfThickness
                        );
                        var arc1 = new SKPoint(
                            p0.X + (float)Math.Sin((roundBit + 1) * step) * halfThickness,
                            p0.Y + (float)Math.Cos((roundBit + 1) * step) * halfThickness
                        );
                        lineBuffer.AddTriangle(arc0, arc1, p0, color);
                    }

                    // End round dot (only for the last segment)
                    if (j == points.Count - 1)
                    {
                        // An end disc is added only when the segment ends on the last sample of
                        // the series, coloured by that sample's type through nextColor.
                        for (int roundBit = 0; roundBit < roundBitSegments; roundBit++)
                        {
                            var arc0 = new SKPoint(
                                p1.X + (float)Math.Sin(roundBit * step) * halfThickness,
                                p1.Y + (float)Math.Cos(roundBit * step) * halfThickness
                            );
                            var arc1 = new SKPoint(
                                p1.X + (float)Math.Sin((roundBit + 1) * step) * halfThickness,
                                p1.Y + (float)Math.Cos((roundBit + 1) * step) * halfThickness
                            );
                            lineBuffer.AddTriangle(arc0, arc1, p1, nextColor);
                        }
                    }
                }
                else if (prevHasPrev && j > i + 1)
                {
                    // For thin lines after the first segment of a run, a sign change in the
                    // direction ratio between the previous and current segment marks a peak or a
                    // valley. That case, together with whether the ratio grew, picks the side of
                    // the join that is open.
                    bool topCondition = lastPBackTangent > 0 && pBackTangent < 0;
                    bool botCondition = lastPBackTangent < 0 && pBackTangent > 0;
                    bool noPrevOpposite = !(topCondition || botCondition);

                    // Tiny triangle in the middle of two lines to eliminate visible breaks
                    if (lastPBackTangent < pBackTangent && noPrevOpposite || topCondition)
                    {
                        // Fills the wedge between the previous segment's line2 corner and this
                        // segment's line0 corner around the shared point p0. The other branch
                        // fills the wedge on the opposite side.
                        lineBuffer.AddTriangle(prevP0, line0, p0, color);
                    }
                    else
                    {
                        lineBuffer.AddTriangle(line1, prevP1, p0, color);
                    }
                }

                // Unlike BuildLineGeometry, dots go into the line buffer, graphPoints is not
                // checked for null, and the hover match uses exact equality.
                if (dots)
                {
                    var dotPos = new GraphPoint
                    {
                        X = p0.X,
                        Y = height - p0.Y,
                        Value = y0,
                        NonOffsetX = t0 * maxX
                    };

                    graphPoints.Add(dotPos);
                    bool isHover = false;
                    if (hover.HasValue)
                    {
                        var hoverVal = hover.Value;
                        if (dotPos.X == hoverVal.X && dotPos.Y == hoverVal.Y && dotPos.Value == hoverVal.Value) isHover = true;
                    }
                    lineBuffer.AddPoint(p0, color, isHover ? 10 : 6);
                }

                // The far-end corners and direction of this segment become the reference for the
                // next segment's join.
                prevP0 = line2;
                prevP1 = line3;
                lastPBackTangent = pBackTangent;
                prevHasPrev = true;
            }
        }

        /// <summary>
        /// Draws a range band showing min/max bounds.
        /// </summary>
        public static void DrawRange(
            GraphBaseControl graph,
            SkiaPathBuffer buffer,
            IList<Sample> points,
            SKColor lineColor,
            float thickness,
            ref bool drawnToEnd)
        {
            // Null or empty input draws nothing.
            if (points == null || points.Count == 0)
                return;

            float halfThickness = thickness * 0.5f;

            float width = (float)graph.ActualWidth;
            float height = (float)graph.ActualHeight;
            float maxX = (float)(width / graph.ScaleX);
            float maxY = (float)(height / graph.ScaleY);
            float offset = (float)graph.Offset;

            int i = SampleHelper.FindFirst(maxX, offset, thickness, points);
            int len = SampleHelper.FindLast(width, maxX, offset, thickness, points);

            if (len != points.Count - 1)
                drawnToEnd = false;

            for (int j = i + 1; j <= len; j++)
            {
                var point0 = points[j - 1];
                var point1 = points[j];
                float t0 = (float)point0.Time;
                float t1 = (float)point1.Time;
                float y0 = (float)point0.Value;
                float y1 = (float)point1.Value;
                SampleType type0 = point0.Type;

                // Segments that start at a Gap sample are skipped, leaving a break in the band.
                if ((type0 & SampleType.Gap) != SampleType.Gap)
                {
                    // These coordinates are not flipped, so y grows downward from the top edge
                    // with the value. Value 25 with maxY 2 lands 50 px below the top.
                    var p0 = new SKPoint(
                        maxX * (t0 - offset),
                        maxY * y0
                    );
                    var p1 = new SKPoint(
                        maxX * (t1 - offset),
                        maxY * y1
                    );

                    // Draw a quad as two triangles, representing the line as a segment
                    var edgeOffset = new SKPoint(0, halfThickness);

                    // The edge offset is purely vertical, so each segment becomes a parallelogram
                    // exactly thickness tall at every x, whatever the slope.
                    var line0 = new SKPoint(p0.X + edgeOffset.X, p0.Y + edgeOffset.Y);
                    var line1 = new SKPoint(p0.X - edgeOffset.X, p0.Y - edgeOffset.Y);
                    var line2 = new SKPoint(p1.X + edgeOffset.X, p1.Y + edgeOffset.Y);
                    var line3 = new SKPoint(p1.X - edgeOffset.X, p1.Y - edgeOffset.Y);
                    // Draw the line
                    buffer.AddTriangle(line0, line2, line3, lineColor);
                    buffer.AddTriangle(line0, line3, line1, lineColor);
                }
            }
        }

        /// <summary>
        /// Draws work/rest lines with a thickness adjusting to the zoom value.
        /// </summary>
        public static void DrawWorkRestLines(
            GraphBaseControl graph,
            SkiaPathBuffer buffer,
            IList<Sample> points,
            float y,
            ref bool drawnToEnd)
        {
            // Null or empty input draws nothing.
            if (points == null || points.Count == 0)
                return;

            // Width tracks zoom at half a pixel per time unit, capped at 2 px. Width 800 with
            // ScaleX 400 gives 2 px per unit, so the lines are 1 px wide. Zooming in further never
            // makes them wider than 2.
            float thickness = (float)Math.Min(2.0d, 0.5d * graph.ActualWidth / graph.ScaleX);
            float halfThickness = thickness * 0.5f;

            // The visible limit is widened by the line thickness, so a line just past the right
            // edge is still drawn.
            float width = (float)graph.ActualWidth + thickness;
            float height = (float)graph.ActualHeight;
            var workRestColor = SKColors.Black;
            float maxX = (float)(graph.ActualWidth / graph.ScaleX);
            float offset = (float)graph.Offset;

            // Every sample is visited without a range search. Each one becomes a black vertical
            // bar reaching from 1 px above y to 1 px below the bottom edge.
            foreach (var point in points)
            {
                float x = ((float)point.Time - offset) * maxX;
                // Stops at the first sample right of the visible limit and clears drawnToEnd.
                // Later samples are not examined.
                if (x > width)
                {
                    drawnToEnd = false;
                    break;
                }
                // Bars lying wholly left of the control are skipped.
                if (x <= -thickness)
                    continue;
                buffer.AddRectangle(x - halfThickness, y - 1, thickness, height - y + 2, workRestColor);
            }
        }

        /// <summary>
        /// Draws threshold shapes using thick line strokes.
        /// </summary>
        public static void DrawThreshold(
            GraphBaseControl graph,
            SkiaPathBuffer buffer,
            IList<Sample> points,
            SKColor color,
            float thickness,
            ref bool drawnToEnd,
            double currentOffset)
        {
            // Null or empty input draws nothing.
            if (points == null || points.Count == 0)
                return;

            float halfThickness = thickness * 0.5f;

            float width = (float)graph.ActualWidth + thickness;
            float height = (float)graph.ActualHeight;
            // Threshold geometry is computed with value upward and flipped to screen space only
            // when handed to the buffer.
            SKPoint ConvertPoint(SKPoint p) => new SKPoint(p.X, height - p.Y); // Flip Y
            float maxX = (float)(graph.ActualWidth / graph.ScaleX);
            float maxY = (float)(height / graph.ScaleY);
            float offset = (float)currentOffset;

            // Starting at index 1, the scan finds the first sample right of the left edge, so
            // sample i−1 holds the level covering the left edge. If none is found, i equals Count
            // and only the final extension is drawn.
            int i = 1;
            for (; i < points.Count; i++)
            {
                if (maxX * ((float)points[i].Time - offset) > 0)
                {
                    break;
                }
            }

            // The loop runs one step past the last sample. There, cur is a synthetic sample 100
            // time units beyond the right edge holding the last value, so the final level extends
            // off screen.
            for (; i <= points.Count; i++)
            {
                var last = points[i - 1];
                var cur = i < points.Count ? points[i] : new Sample(width / maxX + offset + 100, last.Value);

                var last_p = new SKPoint(maxX * ((float)last.Time - offset), maxY * (float)last.Value);
                var cur_p = new SKPoint(maxX * ((float)cur.Time - offset), maxY * (float)cur.Value);
                // Each step is drawn as a horizontal run at the old level up to cur's x (mid_p),
                // then a vertical run to the new level.
                var mid_p = new SKPoint(cur_p.X, last_p.Y);

                // Stops once a step starts right of the visible limit and clears drawnToEnd.
                if (last_p.X > width)
                {
                    drawnToEnd = false;
                    break;
                }

                // Draw the line
                int upDown = last_p.Y > cur_p.Y ? -1 : 1;

                // The first quad covers the horizontal run from last_p to the corner. The second
                // covers the vertical run at cur's x, sharing the corner points mid_up and
                // mid_down so the two join.
                float upDownthickness = halfThickness * upDown;
                var last_up = new SKPoint(last_p.X - halfThickness, last_p.Y + upDownthickness);
                var last_down = new SKPoint(last_p.X - halfThickness, last_p.Y - upDownthickness);
                var cur_last_up = new SKPoint(cur_p.X - halfThickness, cur_p.Y + upDownthickness);
                var cur_right_up = new SKPoint(cur_p.X + halfThickness, cur_p.Y + upDownthickness);
                var mid_up = new SKPoint(mid_p.X - halfThickness, mid_p.Y + upDownthickness);
                var mid_down = new SKPoint(mid_p.X + halfThickness, mid_p.Y - upDownthickness);
                // Draw the thick line
                buffer.AddRectangle(
                    ConvertPoint(last_up),
                    ConvertPoint(mid_up),
                    ConvertPoint(mid_down),
                    ConvertPoint(last_down), color
                );
                buffer.AddRectangle(
                    ConvertPoint(cur_last_up),
                    ConvertPoint(mid_up),
                    ConvertPoint(mid_down),
                    ConvertPoint(cur_right_up), color
                );
            }
        }

        /// <summary>
        /// Draws stimulation columns using Skia rectangles.
        /// </summary>
        public static void DrawStim(
            GraphBaseControl graph,
            SkiaPathBuffer bgBuffer,
            SkiaPathBuffer buffer,
            SkiaPathBuffer outlineBuffer,
            IList<Sample> points,
            int number,
            int count,
            double maxX,
            int index,
            SKColor color,
            double currentOffset,
            ref bool drawnToEnd)
        {
            // Null or empty input draws nothing.
            if (points == null || points.Count == 0)
                return;

            float width = (float)graph.ActualWidth;
            float height = (float)graph.ActualHeight;
            float maxXPx = (float)(width / graph.ScaleX);
            float offset = (float)currentOffset;
            float topPadding = (float)Constants.GraphsTopPadding;
            // The area below the top padding is split into count equal lanes, and number picks one
            // whose baseline is heightPosition. With height 420, padding 20 and count 4, each lane
            // is 100 px; number 0 sits on the bottom edge and number 1 at y = 320.
            float stimHeight = (height - topPadding) / count;
            float maxStim = (float)Constants.GraphsMaxStim;
            // stimFactor scales a sample value so Constants.GraphsMaxStim fills the whole lane
            // height.
            float stimFactor = stimHeight / maxStim;
            float heightPosition = height - number * stimHeight;

            float outlinethickness = 2;
            float halfOutlinethickness = outlinethickness / 2;
            float previousNextHeight = 0.0f;

            // The scan compares raw times with the offset and stops at the first sample later than
            // it, so sample si−1 is the column covering the left edge.
            int si = 1;
            for (; si < points.Count; si++)
            {
                if (points[si].Time > offset) break;
            }

            // The loop runs one step past the end. The synthetic sample at time maxX with value 0
            // closes the last column and brings its outline back down to the baseline.
            for (; si <= points.Count; si++)
            {
                var last = points[si - 1];
                var cur = si < points.Count ? points[si] : new Sample(maxX, 0);

                // Columns starting at a Gap sample are skipped with their outline, and
                // previousNextHeight keeps its earlier value.
                if ((last.Type & SampleType.Gap) == SampleType.Gap) continue;

                float curHeight = (float)last.Value * stimFactor;
                float nextHeight = (float)cur.Value * stimFactor;

                // Heights are clamped to 0..stimHeight so a column never leaves its lane.
                float finalCurHeight = Math.Max(0.0f, Math.Min(stimHeight, curHeight));
                float finalNextHeight = Math.Max(0.0f, Math.Min(stimHeight, nextHeight));

                float curX = maxXPx * ((float)last.Time - offset);
                float nextX = maxXPx * ((float)cur.Time - offset);
                // Each column spans from its own sample's time to the next sample's time, forming
                // a step chart.
                float curWidth = nextX - curX;

                // Stops once the column's outline starts right of the control and clears
                // drawnToEnd.
                if (curX - halfOutlinethickness > width)
                {
                    drawnToEnd = false;
                    break;
                }

                float curY = heightPosition - finalCurHeight;

                // Zero-height columns get no fill but still get outline edges.
                if (finalCurHeight > 0)
                    buffer.AddRectangle(curX, curY, curWidth, finalCurHeight, color);
                // Only the call with index 0 adds the full-height background column, extended 1 px
                // beyond the top and bottom edges.
                if (index == 0)
                    bgBuffer.AddRectangle(curX, -1, curWidth, height + 2, new SKColor(109, 144, 107, 68));

                // The left edge is drawn only when the recorded height of the previous column's
                // neighbour is 0, which includes the first column drawn in this call.
                if (previousNextHeight == 0)
                {
                    outlineBuffer.AddRectangle(curX - halfOutlinethickness, heightPosition - finalCurHeight - halfOutlinethickness,
                        outlinethickness, finalCurHeight + outlinethickness, color);
                }

                // The bottom and top edges are widened by the outline thickness so they meet the
                // vertical edges at the corners.
                float bottomY = heightPosition - halfOutlinethickness;
                outlineBuffer.AddRectangle(curX - halfOutlinethickness, bottomY,
                    curWidth + outlinethickness, outlinethickness, color);

                float topY = heightPosition - finalCurHeight - halfOutlinethickness;
                outlineBuffer.AddRectangle(curX - halfOutlinethickness, topY,
                    curWidth + outlinethickness, outlinethickness, color);

                // The right edge spans from this column's top to the next column's top and is at
                // least 2 px tall. Heights 30 then 50 give a bar from heightPosition − 51 that is
                // 22 px tall.
                float curVertMax = Math.Max(finalCurHeight, finalNextHeight);
                float curVertMin = Math.Min(finalCurHeight, finalNextHeight);
                float curVertY = heightPosition - curVertMax - halfOutlinethickness;
                float curVertHeight = Math.Max(outlinethickness, curVertMax - curVertMin + outlinethickness);
                outlineBuffer.AddRectangle(nextX - halfOutlinethickness, curVertY,
                    outlinethickness, curVertHeight, color);

                // Remembered for the next column's left-edge decision.
                previousNextHeight = finalNextHeight;
            }
        }

        /// <summary>
        /// Draws graph markers using Skia rectangles.
        /// </summary>
        public static void DrawMarkers(
            GraphBaseControl graph,
            SkiaPathBuffer buffer,
            IList<GraphMarker> markers,
            double markerStart,
            double markerEnd,
            GraphMarkerType markerType,
            double currentOffset)
        {
            // Marker times are TimeSpans whose TotalSeconds are compared with the offset, so the
            // offset is read as seconds here.
            float width = (float)graph.ActualWidth;
            float height = (float)graph.ActualHeight;
            bool showMarkerHeaders = graph.MarkerHeaders;
            float lineWidth = 2.0f;
            float markerHeight = (float)Constants.GraphsMarkerHeight;

            // Draw saved markers
            if (graph.ShowMarkers && markers != null)
            {
                // Pixels per second for the saved markers.
                double mScaleX = width / graph.ScaleX;

                foreach (var gm in markers)
                {
                    float startX = (float)((gm.StartTime.TotalSeconds - currentOffset) * mScaleX);
                    float endX = (float)((gm.EndTime.TotalSeconds - currentOffset) * mScaleX);
                    float rectWidth = endX - startX;

                    // The colour pair depends on the Photic type. Each background value differs
                    // from its main colour only in the top byte.
                    SKColor mainColor = gm.Type == GraphMarkerType.Photic
                        ? unchecked((int)0xFFFFA500).ToSKColor()
                        : unchecked((int)0xFFA5A5A5).ToSKColor();

                    SKColor bgColor = gm.Type == GraphMarkerType.Photic
                        ? unchecked((int)0x55FFA500).ToSKColor()
                        : unchecked((int)0x55A5A5A5).ToSKColor();

                    // With headers on, a strip markerHeight + 1 tall is painted along the top of
                    // the marker span.
                    if (showMarkerHeaders)
                    {
                        buffer.AddRectangle(startX, 0, rectWidth, markerHeight + 1, mainColor);
                    }

                    // The body spans the full height, and its start and end edges are 2 px bars
                    // centred on the edge times, extended 1 px past the top and bottom.
                    buffer.AddRectangle(startX, 0, rectWidth, height + 1, bgColor);

                    buffer.AddRectangle(startX - lineWidth / 2, -1, lineWidth, height + 2, mainColor);
                    buffer.AddRectangle(endX - lineWidth / 2, -1, lineWidth, height + 2, mainColor);
                }
            }

            // Draw current marker selection
            if (markerStart >= 0 && markerEnd >= 0)
            {
                // A negative start or end means there is no selection. The two ends are put in
                // order, so a selection dragged leftwards draws the same as one dragged
                // rightwards.
                double start = Math.Min(markerStart, markerEnd);
                double end = Math.Max(markerStart, markerEnd);

                // A selection matching a saved marker to within 0.001 s is not drawn again, which
                // keeps its translucent body from being layered twice.
                bool isAlreadyRendered = false;
                if (markers != null)
                {
                    foreach (var m in markers)
                    {
                        if (Math.Abs(m.StartTime.TotalSeconds - start) < 0.001 &&
                            Math.Abs(m.EndTime.TotalSeconds - end) < 0.001)
                        {
                            isAlreadyRendered = true;
                            break;
                        }
                    }
                }

                if (!isAlreadyRendered)
                {
                    double mScaleX = width / graph.ScaleX;
                    float startX = (float)((start - currentOffset) * mScaleX);
                    float endX = (float)((end - currentOffset) * mScaleX);
                    float rectWidth = endX - startX;

                    SKColor mainColor = markerType == GraphMarkerType.Photic
                        ? unchecked((int)0xFFFFA500).ToSKColor()
                        : unchecked((int)0xFFA5A5A5).ToSKColor();

                    SKColor bgColor = markerType == GraphMarkerType.Photic
                        ? unchecked((int)0x55FFA500).ToSKColor()
                        : unchecked((int)0x55A5A5A5).ToSKColor();

                    if (showMarkerHeaders)
                    {
                        buffer.AddRectangle(startX, 0, rectWidth, markerHeight + 1, mainColor);
                    }
                    buffer.AddRectangle(startX, 0, rectWidth, height + 1, bgColor);

                    buffer.AddRectangle(startX - lineWidth / 2, -1, lineWidth, height + 2, mainColor);
                    buffer.AddRectangle(endX - lineWidth / 2, -1, lineWidth, height + 2, mainColor);
                }
            }

        }
        /// <summary>
        /// Rega or Relief takes precedence over everything. Otherwise a missing Rest flag gives the
        /// work colour, and Rest gives the rest colour. For example, Rest|Rega returns rega and
        /// None returns work.
        /// </summary>
        public static SKColor GetColor(SampleType flags, SKColor rega, SKColor work, SKColor rest)
        {
            if ((flags & (SampleType.Rega | SampleType.Relief)) != 0)
            {
                return rega;
            }
            else if ((flags & SampleType.Rest) != SampleType.Rest)
            {
                return work;
            }
            else
            {
                return rest;
            }
        }
        public static void DrawWorkRestLabels(SKCanvas canvas, GraphBaseControl graph, IList<Sample> points, float y)
        {
            // Null or empty input draws nothing.
            if (points == null || points.Count == 0) return;

            float width = (float)graph.ActualWidth;
            float maxX = (float)(width / graph.ScaleX);
            float offset = (float)graph.Offset;

            // Each translation falls back to a literal when Translate.String returns null.
            string workText = Translate.String("Work") ?? "Work";
            string restText = Translate.String("Rest") ?? "Rest";
            string wText = Translate.String("WorkLetter") ?? "W";
            string rText = Translate.String("RestLetter") ?? "R";
            string startText = Translate.String("Start") ?? "Start";
            string endText = Translate.String("End") ?? "End";
            string stopText = Translate.String("EndFinish") ?? "Stop";

            using var paint = new SKPaint
            {
                Color = SKColors.Black,
                TextSize = 12f,
                IsAntialias = true,
                Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal)
            };

            // lastX is the right edge of the last label drawn. It starts far left so the first
            // label always passes the overlap test.
            float lastX = -1000;

            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                // Only samples carrying the WorkRest flag get labels.
                if ((point.Type & SampleType.WorkRest) == SampleType.WorkRest)
                {
                    float xPos = ((float)point.Time - offset) * maxX;

                    // Skip labels that are off-screen
                    if (xPos < -50 || xPos > width + 50) continue;

                    // A work label needs both the WorkRest and Work flags. Anything else with
                    // WorkRest counts as rest.
                    bool isWork = (point.Type & (SampleType.WorkRest | SampleType.Work)) == (SampleType.WorkRest | SampleType.Work);
                    string label = isWork ? workText : restText;
                    string shortLabel = isWork ? wText : rText;
                    // An exact match of WorkRest with End, Finish or Start replaces both the full
                    // and the short text, so these markers never fall back to W or R.
                    if (point.Type == (SampleType.WorkRest | SampleType.End))
                        label = shortLabel = endText;
                    else if (point.Type == (SampleType.WorkRest | SampleType.Finish))
                        label = shortLabel = stopText;
                    else if (point.Type == (SampleType.WorkRest | SampleType.Start))
                        label = shortLabel = startText;

                    float mW = paint.MeasureText(label);
                    float mWShort = paint.MeasureText(shortLabel);
                    // The right boundary is where the next sample's short label would begin,
                    // centred on that sample. The last sample has no boundary.
                    float nextXPos = float.MaxValue;
                    if (i < points.Count - 1)
                    {
                        var next = points[i + 1];
                        bool nextIsWork = (next.Type & (SampleType.WorkRest | SampleType.Work)) == (SampleType.WorkRest | SampleType.Work);
                        string nextShort = nextIsWork ? wText : rText;
                        float nextMWShort = paint.MeasureText(nextShort);
                        nextXPos = ((float)next.Time - offset) * maxX - nextMWShort / 2f;
                    }

                    // The full label is used if it fits between the previous label and the next
                    // boundary, otherwise the short one, otherwise nothing. At xPos 100 with a 40
                    // px label, this needs lastX < 80 and nextXPos > 120.
                    if (lastX < xPos - mW / 2 && nextXPos > xPos + mW / 2)
                    {
                        // The baseline is y + TextSize, so the top of the text sits at about y.
                        canvas.DrawText(label, xPos - mW / 2, y + paint.TextSize, paint);
                        lastX = xPos + (mW / 2);
                    }
                    else if (lastX < xPos - mWShort / 2 && nextXPos > xPos + mWShort / 2)
                    {
                        canvas.DrawText(shortLabel, xPos - mWShort / 2, y + paint.TextSize, paint);
                        lastX = xPos + (mWShort / 2);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the stimulation intensity values for each intensity channel.
        /// </summary>
        public static void DrawStimValues(SKCanvas canvas, GraphBaseControl graph)
        {
            // The channels are Stim1..Stim4. Null channels are skipped, and the remaining ones
            // share the lanes below the top padding as in DrawStim.
            float width = (float)graph.ActualWidth;
            float height = (float)graph.ActualHeight;
            float maxX = (float)(width / graph.ScaleX);
            float offset = (float)graph.Offset;

            var stims = new[] { graph.Stim1, graph.Stim2, graph.Stim3, graph.Stim4 };
            int stimCount = 0;
            foreach (var s in stims) if (s != null) stimCount++;
            if (stimCount == 0) return;

            double stimHeight = (height - Constants.GraphsTopPadding) / stimCount;

            using var paint = new SKPaint
            {
                Color = SKColors.Black,
                TextSize = 14f,
                IsAntialias = true,
                Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal)
            };

            // stim counts only non-null channels and serves as the lane index, starting from the
            // bottom.
            int stim = 0;
            foreach (var dataSource in stims)
            {
                if (dataSource != null)
                {
                    // For each nonzero value, values accumulates how long it was held since the
                    // last label. Each sample adds the time elapsed since the previous sample to
                    // that previous sample's value.
                    var values = new Dictionary<double, double>();
                    double currentValue = 0;
                    double valueDuration = 0;
                    float lastX = -1000;
                    double max = 0;

                    for (int i = 0; i < dataSource.Count; i++)
                    {
                        var point = dataSource[i];
                        double yVal = point.Value;

                        if (currentValue != 0)
                        {
                            if (values.ContainsKey(currentValue))
                                values[currentValue] += point.Time - valueDuration;
                            else
                                values.Add(currentValue, point.Time - valueDuration);
                        }

                        // max tracks the run's peak value, which sets how high the label sits in
                        // the lane.
                        max = Math.Max(max, yVal);

                        // At a Gap sample, the value held longest in the run becomes the label.
                        // Samples t0 = 5, t2 = 8 and a gap at t3 give {5: 2, 8: 1}, so the label
                        // is "5 mA".
                        if ((point.Type & SampleType.Gap) == SampleType.Gap)
                        {
                            double bestValue = 0;
                            double bestDuration = 0;

                            foreach (var kvp in values)
                            {
                                if (kvp.Value > bestDuration)
                                {
                                    bestValue = kvp.Key;
                                    bestDuration = kvp.Value;
                                }
                            }

                            if (bestValue != 0)
                            {
                                // bestValue stays 0 when no nonzero value was held. In that case
                                // nothing is drawn and neither max nor values is cleared, so that
                                // run's data carries into the next one.
                                string valueText = bestValue.ToString() + " mA";
                                float mW = paint.MeasureText(valueText);
                                // The label is right-aligned 5 px left of the gap sample's x.
                                float xPos = ((float)point.Time - offset) * maxX - mW - 5;

                                // The label is lifted by whole lanes for the channel index plus
                                // the peak's fraction of the lane. Height 420, stimHeight 100,
                                // TextSize 14, lane 1 and a peak of half GraphsMaxStim give 420 −
                                // 14 − 5 − 150 = 251.
                                double yPos = height - paint.TextSize - 5 - (stimHeight * (stim + (float)(max / Constants.GraphsMaxStim)));
                                // yPos is the top of the text, clamped to stay 5 px from both
                                // edges. The baseline is yPos + TextSize.
                                yPos = (float)Math.Max(5, Math.Min(yPos, height - paint.TextSize - 5));

                                // The label is drawn only if it starts right of this channel's
                                // previous label and lies roughly within the control.
                                if (lastX < xPos && xPos > -mW && xPos < width + 50)
                                {
                                    canvas.DrawText(valueText, xPos, (float)(yPos + paint.TextSize), paint);
                                    lastX = xPos + mW;
                                }

                                max = 0;
                                values.Clear();
                            }
                        }

                        // The current sample becomes the reference for the duration added on the
                        // next step.
                        valueDuration = point.Time;
                        currentValue = yVal;
                    }
                    stim++;
                }
            }
        }

        /// <summary>
        /// Draws stimulation parameter overlays above the graph.
        /// </summary>
        public static void DrawStimParams(SKCanvas canvas, GraphBaseControl graph, IList<StimSample> samples, float y)
        {
            // Null or empty input draws nothing.
            if (samples == null || samples.Count == 0) return;

            float width = (float)graph.ActualWidth;
            float maxX = (float)(width / graph.ScaleX);
            float offset = (float)graph.Offset;

            string rateText = Translate.String("Rate") ?? "Rate";
            string widthText = Translate.String("Width") ?? "Width";
            string rampUpText = Translate.String("RampUp") ?? "Ramp Up";
            string rampDownText = Translate.String("RampDown") ?? "Ramp Down";

            using var paint = new SKPaint
            {
                Color = SKColors.Black,
                TextSize = 12f,
                IsAntialias = true,
                Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal)
            };

            using var bgPaint = new SKPaint
            {
                Color = new SKColor(255, 255, 255, 200),
                Style = SKPaintStyle.Fill
            };

            float lineHeight = 16f;

            foreach (var stim in samples)
            {
                // Samples of type None carry no parameters to show.
                if (stim.Type == StimType.None) continue;

                float xPos = ((float)stim.Time - offset) * maxX;
                // The left margin is larger than the right one because each box extends rightward
                // from its sample's x.
                if (xPos < -200 || xPos > width + 50) continue;

                // Rate and width are always listed. Ramp up and down are added for every type
                // except Pulse and Continuous, with one optional decimal.
                var lines = new List<string>
                {
                    $"{rateText}: {stim.Rate} Hz",
                    $"{widthText}: {stim.Width} µS"
                };

                if (stim.Type != StimType.Pulse && stim.Type != StimType.Continuous)
                {
                    lines.Add($"{rampUpText}: {stim.RampUp:0.#} sec");
                    lines.Add($"{rampDownText}: {stim.RampDown:0.#} sec");
                }

                // The box is as wide as the widest line plus 6 px padding and 16 px tall per line,
                // with its top at y.
                float maxW = 0;
                foreach (var line in lines)
                {
                    float lw = paint.MeasureText(line);
                    if (lw > maxW) maxW = lw;
                }

                float boxPad = 6;

                float boxW = maxW + boxPad;
                float boxH = lines.Count * lineHeight;

                canvas.DrawRect(xPos, y, boxW, boxH, bgPaint);

                // The first baseline is y + TextSize, and each later line is 16 px lower.
                float curY = y + paint.TextSize;
                foreach (var line in lines)
                {
                    canvas.DrawText(line, xPos + boxPad / 2, curY, paint);
                    curY += lineHeight;
                }
            }
        }

        /// <summary>
        /// Draws the hover tooltip label near the hovered point.
        /// </summary>
        public static void DrawHoverPoint(SKCanvas canvas, GraphBaseControl graph)
        {
            var hover = graph.HoverPoint;
            // Nothing is drawn without a hover point.
            if (hover == null) return;

            float height = (float)graph.ActualHeight;

            var p = hover.Value;
            using var textPaint = new SKPaint
            {
                Color = SKColors.Black,
                TextSize = 12f,
                IsAntialias = true,
                Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal)
            };

            using var bgPaint = new SKPaint
            {
                Color = new SKColor(255, 255, 255, 200),
                Style = SKPaintStyle.Fill
            };

            // The value is shown with one decimal in µV.
            string text   = p.Value.ToString("0.0") + " µV";
            float  measW  = textPaint.MeasureText(text);
            float  textHeight = textPaint.TextSize;

            // The tooltip is centred on NonOffsetX, the point's x without the scroll offset.
            double textX = p.NonOffsetX - measW / 2;
            // GraphPoint.Y is measured from the bottom edge, so it is flipped here. The tooltip
            // sits 10 px above the point and is clamped to keep 2 px from the top and bottom.
            float  textY = height - p.Y - textHeight - 10;
            textY = Math.Max(2f, Math.Min(textY, height - textHeight - 2f));

            // The background extends 2 px left and right of the text and is 2 px taller than the
            // text size.
            canvas.DrawRect((float)textX - 2, textY, measW + 4, textHeight + 2, bgPaint);
            canvas.DrawText(text, (float)textX, textY + textHeight, textPaint);
        }

        /// <summary>
        /// Draws marker comment/label text at the top of the graph.
        /// </summary>
        public static void DrawMarkerHeaders(
            SKCanvas canvas,
            GraphBaseControl graph)
        {
            // Headers need both ShowMarkers and MarkerHeaders, plus at least one marker.
            if (!graph.ShowMarkers || !graph.MarkerHeaders) return;
            var markers = graph.Markers;
            if (markers == null || markers.Count == 0) return;

            float width  = (float)graph.ActualWidth;
            float maxX   = (float)(width / graph.ScaleX);
            float offset = (float)graph.Offset;

            using var textPaint = new SKPaint
            {
                Color = SKColors.Black,
                TextSize = 12f,
                IsAntialias = true,
                Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal)
            };

            // Measure fallback "..." width
            float ellipsisWidth = textPaint.MeasureText("...");
            // NaN means no header has been placed to the right yet, so the first header may extend
            // to the control's right edge.
            float lastMarkerX = float.NaN;

            // Draw from latest to earliest so later markers have precedence and don't get clipped by earlier ones
            var sortedMarkers = new List<GraphMarker>(markers);
            // Sorting a copy leaves the graph's marker list in its own order.
            sortedMarkers.Sort((left, right) => right.StartTime.CompareTo(left.StartTime));

            foreach (var m in sortedMarkers)
            {
                float x = ((float)m.StartTime.TotalSeconds - offset) * maxX;
                
                // Markers starting well right of the control are skipped. Because the order runs
                // from latest to earliest, the first marker far left ends the loop, since every
                // later one starts further left.
                if (x > width + 50) continue;
                if (x < -200) break;

                string text = m.Comments ?? "";
                
                // A header may use the space up to the start of the next marker to its right, less
                // 5 px.
                float availableWidth = float.IsNaN(lastMarkerX) 
                    ? (width - x - 5)
                    : (lastMarkerX - x - 5);

                if (availableWidth > 0)
                {
                    // Too-long text loses one character at a time until text plus "..." fits. If
                    // even a single character does not fit, the text empties and nothing is drawn.
                    if (textPaint.MeasureText(text) > availableWidth)
                    {
                        while (text.Length > 0 && textPaint.MeasureText(text + "...") > availableWidth)
                            text = text.Substring(0, text.Length - 1);
                        
                        if (text.Length > 0) 
                            text += "...";
                    }
                    
                    if (!string.IsNullOrEmpty(text))
                    {
                        // Any header except the rightmost is drawn only when the room exceeds the
                        // width of "...".
                        if (float.IsNaN(lastMarkerX) || ellipsisWidth < availableWidth)
                        {
                            // Text starts 5 px right of the marker start, with its baseline at 3 +
                            // TextSize.
                            canvas.DrawText(text, x + 5, 3 + textPaint.TextSize, textPaint);
                        }
                    }
                    // Only markers that had positive room become the right boundary for the next
                    // marker.
                    lastMarkerX = x;
                }
            }
        }

        /// <summary>
        /// Draws indicator lines with value labels on the left edge and a reset marker.
        ///
        ///   • Draws a thin dark horizontal line spanning the entire width at each indicator
        ///   • Draws a solid dark rectangle (30 px wide, 21 px tall) at the left edge center
        ///   • Draws the value text centered in that rectangle
        ///   • Draws an X/reset marker to the right of that rectangle
        ///   • Draws comment text after the X marker
        /// </summary>
        public static void DrawIndicators(SKCanvas canvas, GraphBaseControl graph)
        {
            // Nothing is drawn without indicators.
            var indicators = graph.Indicators;
            if (indicators == null || indicators.Count == 0) return;

            float width  = (float)graph.ActualWidth;
            float height = (float)graph.ActualHeight;
            float scaleY = (float)graph.ScaleY;

            // Compute marker header height (0 if disabled)
            float markerHeight = graph.ShowMarkers && graph.MarkerHeaders && graph.Markers != null
                                 && graph.Markers.Count > 0
                ? (float)Constants.GraphsMarkerHeight
                : 0f;

            // Map indicator coordinates within the graph canvas (below marker header)
            float graphCanvasHeight = height - markerHeight;

            // Dark colour: #222
            using var darkPaint = new SKPaint
            {
                Color = new SKColor(0x22, 0x22, 0x22),
                Style = SKPaintStyle.Fill,
                IsAntialias = false
            };

            // Label background fill: same dark
            using var labelBgPaint = new SKPaint
            {
                Color = new SKColor(0x22, 0x22, 0x22),
                Style = SKPaintStyle.Fill
            };

            // Text paint (white on the dark label background)
            using var textPaint = new SKPaint
            {
                Color = SKColors.White,
                TextSize = 12f,
                IsAntialias = true,
                Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal)
            };

            // An indicator's value is taken as a fraction of ScaleY and mapped into the area below
            // the header strip, unlike the line methods, which use the full height. Height 220,
            // header 20, ScaleY 100 and value 25 give localY = 20 + 200 × 0.75 = 170.
            foreach (var indicator in indicators)
            {
                // Compute scaled Y
                float scaledY = (float)(indicator.Value / scaleY);

                // Screen Y inside graph canvas, then offset by marker header height
                float localY = markerHeight + (graphCanvasHeight - (graphCanvasHeight * scaledY));

                // Indicators that map above the header strip or below the bottom edge are skipped.
                if (localY < markerHeight || localY > height) continue; // off screen

                // Full-width thin line
                canvas.DrawRect(0, localY - 1, width, 2, darkPaint);

                // Label rectangle at left edge (30 px wide, 21 px tall)
                const float labelW = 30f;
                const float labelH = 21f;
                // The label box is vertically centred on the indicator line.
                float labelTop = localY - labelH / 2f;

                canvas.DrawRect(0, labelTop, labelW, labelH, labelBgPaint);

                // Value text centred in the label rectangle
                string valueText;
                // Precision shrinks as the magnitude grows: 3.456 shows as "3.46", 42.13 as "42.1"
                // and 150.4 as "150".
                if (indicator.Value < 10)
                    valueText = indicator.Value.ToString("0.00");
                else if (indicator.Value < 100)
                    valueText = indicator.Value.ToString("0.0");
                else
                    valueText = indicator.Value.ToString("0");

                float textW = textPaint.MeasureText(valueText);
                // The text is centred horizontally in the 30 px box. The baseline sits half a text
                // size below the box centre, moved up 2 px.
                float textX = (labelW - textW) / 2f;
                float textY = labelTop + (labelH + textPaint.TextSize) / 2f - 2f;
                canvas.DrawText(valueText, textX, textY, textPaint);

                // Reset / X marker at (labelW+5, localY-14)
                float xMarkX = labelW + 5f;
                // The X mark fills a 10 px square whose top-left is 5 px right of the label box
                // and 14 px above the line, so its centre is at (40, localY − 9).
                float xMarkY = localY - 14f;
                const float xSize = 5f;

                // A new stroke paint is created and disposed for every indicator.
                using var xPaint = new SKPaint
                {
                    Color = new SKColor(0x66, 0x66, 0x66),
                    StrokeWidth = 1.5f,
                    IsAntialias = true,
                    Style = SKPaintStyle.Stroke,
                    StrokeCap = SKStrokeCap.Round
                };

                float cx = xMarkX + xSize;
                float cy = xMarkY + xSize;

                // The two diagonals of the square form the X, with round caps.
                canvas.DrawLine(cx - xSize, cy - xSize, cx + xSize, cy + xSize, xPaint);
                canvas.DrawLine(cx + xSize, cy - xSize, cx - xSize, cy + xSize, xPaint);

                // Comment text next to X marker
                if (!string.IsNullOrEmpty(indicator.Comments))
                {
                    using var commentPaint = new SKPaint
                    {
                        Color = SKColors.Black,
                        TextSize = 12f,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal)
                    };
                    // The comment starts 18 px right of the X mark's left edge, with its baseline
                    // 4 px above the indicator line.
                    canvas.DrawText(indicator.Comments, xMarkX + 18, xMarkY + 10, commentPaint);
                }
            }
        }
    }
}
