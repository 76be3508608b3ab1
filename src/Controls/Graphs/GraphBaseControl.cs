using ObnoTec.Models;
using SkiaSharp;
using System.Collections.Generic;
using Constants = ObnoTec.Utilities.Constants;

namespace ObnoTec.Controls.Graphs
{
    /// <summary>
    /// A session graph: its data, its view, and Render, which draws every layer onto a canvas.
    /// A plain class with no WPF base: the application's view that hosts it sets ActualWidth and
    /// ActualHeight and calls Render from its paint handler.
    /// </summary>
    public class GraphBaseControl
    {
        internal static readonly SKColor WorkColor = new SKColor(0x2E, 0x7D, 0x32);
        internal static readonly SKColor RestColor = new SKColor(0x15, 0x65, 0xC0);
        internal static readonly SKColor RegaColor = new SKColor(0x8E, 0x24, 0xAA);
        internal static readonly SKColor RangeColor = new SKColor(0x90, 0xA4, 0xAE, 0x80);
        internal static readonly SKColor ThresholdColor = new SKColor(0xD3, 0x2F, 0x2F);
        internal static readonly SKColor[] StimColors =
        {
            new SKColor(0x00, 0x89, 0x7B, 0x99),
            new SKColor(0x5E, 0x35, 0xB1, 0x99),
            new SKColor(0xF4, 0x51, 0x1E, 0x99),
            new SKColor(0x6D, 0x4C, 0x41, 0x99)
        };
        private const float LineThickness = 2f;
        private const float RangeThickness = 10f;
        private const float ThresholdThickness = 2f;
        // Height of one row of work/rest labels; the stimulation parameters start below it.
        private const float LabelRowHeight = 16f;

        /// <summary>Width in pixels, set by the view that hosts the graph.</summary>
        public double ActualWidth { get; set; }

        /// <summary>Height in pixels, set by the view that hosts the graph.</summary>
        public double ActualHeight { get; set; }

        /// <summary>The visible time span.</summary>
        public double ScaleX { get; set; }

        /// <summary>The value at the top edge.</summary>
        public double ScaleY { get; set; }

        /// <summary>The time at the left edge.</summary>
        public double Offset { get; set; }

        public bool EnableHoverDots { get; set; }

        public GraphPoint? HoverPoint { get; set; }

        /// <summary>Fill under the signal.</summary>
        public bool Filled { get; set; }

        public IList<Sample> DataSource { get; set; }

        public IList<Sample> Range { get; set; }

        public IList<Sample> Threshold { get; set; }

        public IList<Sample> WorkRest { get; set; }

        public IList<Sample> Stim1 { get; set; }

        public IList<Sample> Stim2 { get; set; }

        public IList<Sample> Stim3 { get; set; }

        public IList<Sample> Stim4 { get; set; }

        public IList<StimSample> StimParams { get; set; }

        public IList<GraphIndicator> Indicators { get; set; }

        public bool ShowMarkers { get; set; }

        public bool MarkerHeaders { get; set; }

        public IList<GraphMarker> Markers { get; set; }

        /// <summary>Start of the marker being selected, in seconds; -1 where there is none.</summary>
        public double MarkerStart { get; set; } = -1;

        /// <summary>End of the marker being selected, in seconds; -1 where there is none.</summary>
        public double MarkerEnd { get; set; } = -1;

        public GraphMarkerType MarkerType { get; set; }

        /// <summary>The dots of the last drawing, from which the view's pointer picks HoverPoint.</summary>
        public List<GraphPoint> GraphPoints { get; } = new List<GraphPoint>();

        /// <summary>False where any series of the last drawing goes on past the right edge.</summary>
        public bool DrawnToEnd { get; private set; }

        /// <summary>
        /// Draws the whole graph, bottom to top: background, markers, stimulation, range,
        /// work/rest lines, threshold, signal, then the text.
        /// </summary>
        public void Render(SKCanvas canvas)
        {
            bool drawnToEnd = true;
            GraphPoints.Clear();
            canvas.Clear(SKColors.White);

            using var markers = new SkiaPathBuffer();
            SkiaGraphHelper.DrawMarkers(this, markers, Markers, MarkerStart, MarkerEnd, MarkerType, Offset);
            markers.Draw(canvas);

            var stims = new[] { Stim1, Stim2, Stim3, Stim4 };
            int count = 0;
            foreach (var stim in stims)
                if (stim != null) count++;
            using var stimBackground = new SkiaPathBuffer();
            using var stimColumns = new SkiaPathBuffer();
            using var stimOutlines = new SkiaPathBuffer();
            int number = 0;
            for (int channel = 0; channel < stims.Length; channel++)
            {
                if (stims[channel] == null) continue;
                SkiaGraphHelper.DrawStim(this, stimBackground, stimColumns, stimOutlines, stims[channel],
                    number, count, Offset + ScaleX, number, StimColors[channel], Offset, ref drawnToEnd);
                number++;
            }
            stimBackground.Draw(canvas);
            stimColumns.Draw(canvas);
            stimOutlines.Draw(canvas);

            using var range = new SkiaPathBuffer();
            SkiaGraphHelper.DrawRange(this, range, Range, RangeColor, RangeThickness, ref drawnToEnd);
            range.Draw(canvas);

            // The work/rest row starts below the marker headers when they show.
            float workRestY = ShowMarkers && MarkerHeaders && Markers != null && Markers.Count > 0
                ? (float)Constants.GraphsMarkerHeight
                : 0f;
            using var workRest = new SkiaPathBuffer();
            SkiaGraphHelper.DrawWorkRestLines(this, workRest, WorkRest, workRestY, ref drawnToEnd);
            workRest.Draw(canvas);

            using var threshold = new SkiaPathBuffer();
            SkiaGraphHelper.DrawThreshold(this, threshold, Threshold, ThresholdColor, ThresholdThickness, ref drawnToEnd, Offset);
            threshold.Draw(canvas);

            DrawSignal(canvas, ref drawnToEnd);

            SkiaGraphHelper.DrawWorkRestLabels(canvas, this, WorkRest, workRestY);
            SkiaGraphHelper.DrawStimValues(canvas, this);
            SkiaGraphHelper.DrawStimParams(canvas, this, StimParams, workRestY + LabelRowHeight);
            SkiaGraphHelper.DrawMarkerHeaders(canvas, this);
            SkiaGraphHelper.DrawIndicators(canvas, this);
            canvas.Save();
            canvas.Translate((float)(-Offset * ActualWidth / ScaleX), 0);
            SkiaGraphHelper.DrawHoverPoint(canvas, this);
            canvas.Restore();

            DrawnToEnd = drawnToEnd;
        }

        private void DrawSignal(SKCanvas canvas, ref bool drawnToEnd)
        {
            var fills = new List<SkiaFillSegment>();
            var strokes = new List<SkiaStrokeSegment>();
            using var dots = new SkiaPathBuffer();
            SkiaGraphHelper.BuildLineGeometry(this, DataSource, WorkColor, RestColor, RegaColor, LineThickness,
                Filled, EnableHoverDots, ref drawnToEnd, GraphPoints, fills, strokes, dots, Offset);

            using var paint = new SKPaint { Style = SKPaintStyle.Fill, IsAntialias = true };
            foreach (var fill in fills)
            {
                paint.Color = fill.Color;
                canvas.DrawPath(fill.Path, paint);
                fill.Dispose();
            }
            paint.Style = SKPaintStyle.Stroke;
            paint.StrokeJoin = SKStrokeJoin.Round;
            paint.StrokeCap = SKStrokeCap.Round;
            foreach (var stroke in strokes)
            {
                paint.Color = stroke.Color;
                paint.StrokeWidth = stroke.Thickness;
                canvas.DrawPath(stroke.Path, paint);
                stroke.Dispose();
            }
            dots.Draw(canvas);
        }
    }
}
