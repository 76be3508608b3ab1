/*
 * Draws graphs through Render into fresh 800 x 400 bitmaps and checks pixel colours at points
 * worked out from the scales, with one test per layer plus hover, translation, marker selection
 * and DrawnToEnd. Semi-transparent layers are checked against Blend within AssertNear's tolerance,
 * and text counts as any dark pixel that HasDark finds in an area.
 */
using ObnoTec.Controls.Graphs;
using ObnoTec.Localization;
using ObnoTec.Models;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xunit;

namespace ObnoTec.Tests
{
	// Each job drawn through Render on 800 x 400 px: ScaleX 40 gives 20 px a second, ScaleY 100
	// gives 4 px a unit of value.
	public class GraphRenderTests
	{
		[Fact]
		public void SignalTakesThePhaseColoursBreaksAtAGapAndIsTintedBelowWhenFilled()
		{
			var graph = NewGraph();
			graph.Filled = true;
			graph.DataSource = new[]
			{
				S(0, 50, SampleType.Work), S(10, 50, SampleType.Rest), S(20, 50, SampleType.Rest | SampleType.Gap),
				S(30, 50, SampleType.Work), S(40, 50, SampleType.Work)
			};

			using var bitmap = Draw(graph);

			// Pixel (100, 200) is 5 s at value 50 (400 − 50 × 4). The segment from 0 s takes the
			// Work colour of the sample it starts at, even though the sample at 10 s is Rest.
			Assert.Equal(GraphBaseControl.WorkColor, bitmap.GetPixel(100, 200));
			Assert.Equal(GraphBaseControl.RestColor, bitmap.GetPixel(300, 200));
			// At 25 s neither line nor fill is drawn, because the sample at 20 s carries Gap.
			Assert.Equal(SKColors.White, bitmap.GetPixel(500, 200));
			Assert.Equal(SKColors.White, bitmap.GetPixel(500, 300));
			AssertNear(Blend(GraphBaseControl.WorkColor.WithAlpha(100), SKColors.White), bitmap.GetPixel(100, 300));
		}

		[Fact]
		public void HoverShowsDotsAndTheValueJustAboveTheHoveredDot()
		{
			var graph = NewGraph();
			graph.EnableHoverDots = true;
			// With Offset 5 the samples sit at X 200, 400 and 600, and value 75 sits at Y 100.
			// Render shifts the hover drawing left by 5 × 20 = 100 px.
			graph.Offset = 5;
			graph.DataSource = new[] { S(15, 75), S(25, 75), S(35, 75) };
			Draw(graph).Dispose();
			Assert.Equal(2, graph.GraphPoints.Count);
			graph.HoverPoint = graph.GraphPoints[1];

			using var bitmap = Draw(graph);

			// The line is 2 px thick at Y 100; a dot is 6 px across, the hovered one 10 px.
			Assert.Equal(GraphBaseControl.WorkColor, bitmap.GetPixel(200, 101));
			Assert.Equal(SKColors.White, bitmap.GetPixel(200, 103));
			Assert.Equal(GraphBaseControl.WorkColor, bitmap.GetPixel(400, 103));
			Assert.True(HasDark(bitmap, 380, 76, 420, 92));
			Assert.False(HasDark(bitmap, 380, 104, 420, 400));
		}

		[Fact]
		public void RangeIsABandAtItsValue()
		{
			var graph = NewGraph();
			graph.Range = new[] { S(0, 50), S(40, 50) };

			using var bitmap = Draw(graph);

			// Value 50 is at Y 200 and the band is 10 px thick, so it spans Y 195–205 and Y 210
			// stays white.
			AssertNear(Blend(GraphBaseControl.RangeColor, SKColors.White), bitmap.GetPixel(400, 200));
			Assert.Equal(SKColors.White, bitmap.GetPixel(400, 210));
		}

		[Fact]
		public void ThresholdStepsToItsNewLevel()
		{
			var graph = NewGraph();
			graph.Threshold = new[] { S(0, 25), S(20, 75) };

			using var bitmap = Draw(graph);

			Assert.Equal(GraphBaseControl.ThresholdColor, bitmap.GetPixel(200, 300));
			// The step from 25 (Y 300) to 75 (Y 100) is a vertical line at 20 s, which is X 400,
			// so X 399 is on it and X 401 is not.
			Assert.Equal(GraphBaseControl.ThresholdColor, bitmap.GetPixel(399, 200));
			Assert.Equal(SKColors.White, bitmap.GetPixel(401, 200));
			Assert.Equal(GraphBaseControl.ThresholdColor, bitmap.GetPixel(600, 100));
			Assert.Equal(SKColors.White, bitmap.GetPixel(200, 100));
			Assert.Equal(SKColors.White, bitmap.GetPixel(600, 300));
		}

		[Fact]
		public void WorkRestDrawsThePhaseLineAndItsTranslatedLabel()
		{
			var graph = NewGraph();
			graph.WorkRest = new[] { S(10, 0, SampleType.WorkRest | SampleType.Work), S(30, 0, SampleType.WorkRest | SampleType.Rest) };

			using (var bitmap = Draw(graph))
			{
				// The phase line runs from the Work sample at 10 s (X 200) to the Rest sample at
				// 30 s (X 600).
				Assert.Equal(SKColors.Black, bitmap.GetPixel(200, 300));
				Assert.Equal(SKColors.Black, bitmap.GetPixel(599, 300));
				Assert.Equal(SKColors.White, bitmap.GetPixel(601, 300));
				Assert.True(HasDark(bitmap, 185, 2, 198, 16));
				// With no provider set, the label stops short of X 222; only the longer text from
				// the provider below reaches that area.
				Assert.False(HasDark(bitmap, 222, 0, 238, 20));
			}

			Translate.Provider = new Provider();
			try
			{
				using var bitmap = Draw(graph);
				Assert.True(HasDark(bitmap, 222, 2, 238, 16));
			}
			finally
			{
				// Translate.Provider is static, so it is cleared even when an assertion fails;
				// otherwise other tests would draw translated labels.
				Translate.Provider = null;
			}
		}

		[Fact]
		public void StimulationDrawsColumnsInTheirSlicesWithValuesAndParameters()
		{
			var graph = NewGraph();
			// Two channels: 190 px slices, channel 1 at the bottom. 50 of 100 mA is 95 px high.
			graph.Stim1 = new[] { S(10, 50), S(20, 0, SampleType.Gap) };
			graph.Stim2 = new[] { S(25, 100), S(35, 0, SampleType.Gap) };
			graph.StimParams = new[] { new StimSample { Time = 10, Type = StimType.Pulse, Rate = 35, Width = 200 } };

			using var bitmap = Draw(graph);

			// Two 190 px slices leave channel 1 at Y 210–400, and its 95 px column tops out at Y
			// 305. So Y 290 shows the channel background and Y 320 shows the column over it.
			var background = bitmap.GetPixel(300, 290);
			Assert.NotEqual(SKColors.White, background);
			AssertNear(Blend(GraphBaseControl.StimColors[0], background), bitmap.GetPixel(300, 320));
			AssertNear(Blend(GraphBaseControl.StimColors[1], SKColors.White), bitmap.GetPixel(600, 100));
			Assert.Equal(SKColors.White, bitmap.GetPixel(600, 230));
			Assert.True(HasDark(bitmap, 350, 284, 396, 302));
			// The parameter box, lighter than the background, with its text.
			Assert.True(bitmap.GetPixel(201, 30).Red > background.Red);
			// With no marker headers the work/rest row starts at Y 0, so the parameters start
			// below the 16 px label row.
			Assert.True(HasDark(bitmap, 200, 16, 300, 48));
		}

		[Fact]
		public void MarkersDrawSavedPhoticAndSelectedSpansOnce()
		{
			var graph = NewGraph();
			graph.ShowMarkers = true;
			graph.MarkerHeaders = true;
			graph.Markers = new[]
			{
				new GraphMarker { StartTime = TimeSpan.FromSeconds(5), EndTime = TimeSpan.FromSeconds(10), Comments = "Alpha" },
				new GraphMarker { StartTime = TimeSpan.FromSeconds(20), EndTime = TimeSpan.FromSeconds(25), Type = GraphMarkerType.Photic }
			};
			graph.MarkerStart = 30;
			graph.MarkerEnd = 35;
			// Saved and selected Normal spans share this grey, 0x55 alpha over white; for example,
			// red is (0xA5 × 85 + 255 × 170) / 255 = 225.
			var grey = Blend(new SKColor(0x55A5A5A5), SKColors.White);

			using (var bitmap = Draw(graph))
			{
				// X 150, 450 and 650 are 7.5 s, 22.5 s and 32.5 s: inside the saved marker, the
				// orange Photic marker and the selection.
				AssertNear(grey, bitmap.GetPixel(150, 200));
				AssertNear(Blend(new SKColor(0x55FFA500), SKColors.White), bitmap.GetPixel(450, 200));
				AssertNear(grey, bitmap.GetPixel(650, 200));
				Assert.True(HasDark(bitmap, 104, 3, 140, 17));
			}

			// A selection over a saved marker, even of another type, leaves it as it is.
			graph.MarkerStart = 10;
			// Start after end still spans 5–10 s, exactly the saved marker. That marker stays grey
			// rather than Photic orange, and the old 30–35 s selection is gone.
			graph.MarkerEnd = 5;
			graph.MarkerType = GraphMarkerType.Photic;
			using (var bitmap = Draw(graph))
			{
				AssertNear(grey, bitmap.GetPixel(150, 200));
				Assert.Equal(SKColors.White, bitmap.GetPixel(650, 200));
			}
		}

		[Fact]
		public void IndicatorDrawsItsLineAndLabel()
		{
			var graph = NewGraph();
			graph.Indicators = new[] { new GraphIndicator { Value = 50, Comments = "Note" } };

			using var bitmap = Draw(graph);

			Assert.Equal(new SKColor(0x22, 0x22, 0x22), bitmap.GetPixel(400, 200));
			Assert.True(bitmap.GetPixel(15, 195).Red < 0x40);
			// Dark pixels at the left edge and from X 53 to 90, just above the line at Y 200, mark
			// the indicator's label.
			Assert.True(HasDark(bitmap, 53, 184, 90, 197));
		}

		[Fact]
		public void DrawnToEndTellsWhetherTheSessionFits()
		{
			var graph = NewGraph();
			// ScaleX 40 shows 0–40 s, so a session that ends at 30 s fits, while samples at 50 s
			// and 60 s lie past the right edge.
			graph.DataSource = new[] { S(0, 50), S(30, 50) };
			Draw(graph).Dispose();
			Assert.True(graph.DrawnToEnd);

			graph.DataSource = new[] { S(0, 50), S(50, 50), S(60, 50) };
			Draw(graph).Dispose();
			Assert.False(graph.DrawnToEnd);
		}

		private sealed class Provider : ITranslationProvider
		{
			public object Translate(string key) => key == "Work" ? "Arbeitsphase" : null;

			public IEnumerable<CultureInfo> Languages => new CultureInfo[0];
		}

		private static GraphBaseControl NewGraph()
		{
			return new GraphBaseControl { ActualWidth = 800, ActualHeight = 400, ScaleX = 40, ScaleY = 100 };
		}

		private static Sample S(double time, double value, SampleType type = SampleType.None)
		{
			return new Sample(time, value) { Type = type };
		}

		private static SKBitmap Draw(GraphBaseControl graph)
		{
			var bitmap = new SKBitmap(800, 400);
			using var canvas = new SKCanvas(bitmap);
			graph.Render(canvas);
			return bitmap;
		}

		private static SKColor Blend(SKColor color, SKColor under)
		{
			// Mixes an alpha colour over an opaque one with integer division, so it can differ by
			// a step from the canvas; AssertNear's tolerance of 3 absorbs that.
			byte Mix(byte top, byte bottom) => (byte)((top * color.Alpha + bottom * (255 - color.Alpha)) / 255);
			return new SKColor(Mix(color.Red, under.Red), Mix(color.Green, under.Green), Mix(color.Blue, under.Blue));
		}

		private static void AssertNear(SKColor expected, SKColor actual)
		{
			Assert.True(Math.Abs(expected.Red - actual.Red) <= 3 && Math.Abs(expected.Green - actual.Green) <= 3
				&& Math.Abs(expected.Blue - actual.Blue) <= 3, $"expected {expected}, got {actual}");
		}

		// Text is drawn black (or white on the dark indicator label): any dark pixel in the area.
		private static bool HasDark(SKBitmap bitmap, int left, int top, int right, int bottom)
		{
			for (int y = top; y < bottom; y++)
				for (int x = left; x < right; x++)
				{
					var c = bitmap.GetPixel(x, y);
					if (c.Red < 100 && c.Green < 100 && c.Blue < 100) return true;
				}
			return false;
		}
	}
}
