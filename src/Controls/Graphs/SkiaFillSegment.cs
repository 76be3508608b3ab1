using SkiaSharp;
using System;

namespace ObnoTec.Controls.Graphs
{
    /// <summary>
    /// A closed area under one run of the signal, filled in one colour. It owns its path.
    /// </summary>
    internal sealed class SkiaFillSegment : IDisposable
    {
        public SkiaFillSegment(SKPath path, SKColor color)
        {
            Path = path;
            Color = color;
        }

        public SKPath Path { get; }

        public SKColor Color { get; }

        public void Dispose()
        {
            Path.Dispose();
        }
    }
}
