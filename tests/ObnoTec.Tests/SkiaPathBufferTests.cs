/*
 * Checks that AddPolygon's reversal keeps overlapping triangles of one colour filled where they
 * overlap.
 */
using ObnoTec.Controls.Graphs;
using SkiaSharp;
using Xunit;

namespace ObnoTec.Tests
{
	public class SkiaPathBufferTests
	{
		[Fact]
		public void OverlappingShapesOfOneColourFillTheirOverlap()
		{
			using var bitmap = new SKBitmap(100, 100);
			using var canvas = new SKCanvas(bitmap);
			canvas.Clear(SKColors.White);
			using (var buffer = new SkiaPathBuffer())
			{
				// The same area twice, corners clockwise then counter-clockwise.
				buffer.AddTriangle(new SKPoint(0, 0), new SKPoint(100, 0), new SKPoint(0, 100), SKColors.Red);
				// Corners (0,0), (0,80), (80,0) give a signed area of −6400 and are reversed;
				// without that, nonzero winding would sum to 0 at (20, 20) and leave it white.
				buffer.AddTriangle(new SKPoint(0, 0), new SKPoint(0, 80), new SKPoint(80, 0), SKColors.Red);
				buffer.Draw(canvas);
			}

			Assert.Equal(SKColors.Red, bitmap.GetPixel(20, 20));
			Assert.Equal(SKColors.White, bitmap.GetPixel(90, 90));
		}
	}
}
