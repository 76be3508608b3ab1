using SkiaSharp;
using System;
using System.Collections.Generic;

namespace ObnoTec.Controls.Graphs
{
    /// <summary>
    /// Collects filled shapes, one path per colour, and fills them onto a canvas in the order their
    /// colours first came. Every shape is added in the same winding direction, so shapes of one
    /// colour that overlap fill their overlap once instead of cutting a hole in each other.
    /// </summary>
    internal sealed class SkiaPathBuffer : IDisposable
    {
        private readonly List<SKColor> colors = new List<SKColor>();
        private readonly Dictionary<SKColor, SKPath> paths = new Dictionary<SKColor, SKPath>();

        /// <summary>
        /// Adds a round dot; size is its diameter in pixels.
        /// </summary>
        public void AddPoint(SKPoint center, SKColor color, float size)
        {
            GetPath(color).AddCircle(center.X, center.Y, size / 2, SKPathDirection.Clockwise);
        }

        public void AddTriangle(SKPoint a, SKPoint b, SKPoint c, SKColor color)
        {
            AddPolygon(color, a, b, c);
        }

        public void AddRectangle(float x, float y, float width, float height, SKColor color)
        {
            AddPolygon(color,
                new SKPoint(x, y),
                new SKPoint(x + width, y),
                new SKPoint(x + width, y + height),
                new SKPoint(x, y + height));
        }

        /// <summary>
        /// Adds a quad given corner by corner, in order around its edge.
        /// </summary>
        public void AddRectangle(SKPoint p1, SKPoint p2, SKPoint p3, SKPoint p4, SKColor color)
        {
            AddPolygon(color, p1, p2, p3, p4);
        }

        /// <summary>
        /// Fills every shape held, each in its colour.
        /// </summary>
        public void Draw(SKCanvas canvas)
        {
            using var paint = new SKPaint { Style = SKPaintStyle.Fill, IsAntialias = true };
            foreach (var color in colors)
            {
                paint.Color = color;
                canvas.DrawPath(paths[color], paint);
            }
        }

        public void Dispose()
        {
            foreach (var path in paths.Values)
                path.Dispose();
            paths.Clear();
            colors.Clear();
        }

        private void AddPolygon(SKColor color, params SKPoint[] corners)
        {
            // Twice the signed area: with Y pointing down, a positive one runs clockwise on screen,
            // the direction AddCircle is given, so corners that run the other way are reversed.
            float area = 0;
            for (int i = 0; i < corners.Length; i++)
            {
                var p = corners[i];
                var q = corners[(i + 1) % corners.Length];
                area += p.X * q.Y - q.X * p.Y;
            }
            if (area < 0)
                Array.Reverse(corners);
            GetPath(color).AddPoly(corners, true);
        }

        private SKPath GetPath(SKColor color)
        {
            if (!paths.TryGetValue(color, out var path))
            {
                path = new SKPath { FillType = SKPathFillType.Winding };
                paths.Add(color, path);
                colors.Add(color);
            }
            return path;
        }
    }
}
