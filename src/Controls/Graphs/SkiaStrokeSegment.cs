using SkiaSharp;
using System;

namespace ObnoTec.Controls.Graphs
{
    /// <summary>
    /// One run of the signal line, stroked in one colour at one thickness. It owns its path.
    /// </summary>
    internal sealed class SkiaStrokeSegment : IDisposable
    {
        public SkiaStrokeSegment(SKPath path, SKColor color, float thickness)
        {
            Path = path;
            Color = color;
            Thickness = thickness;
        }

        public SKPath Path { get; }

        public SKColor Color { get; }

        public float Thickness { get; }

        public void Dispose()
        {
            Path.Dispose();
        }
    }
}
