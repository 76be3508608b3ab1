/*
 * Checks the colour GetColor picks for each sample type, and how BuildLineGeometry splits the
 * signal into runs, each giving one stroke and one fill.
 */
using ObnoTec.Controls.Graphs;
using ObnoTec.Models;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ObnoTec.Tests
{
	public class SkiaGraphHelperTests
	{
		[Theory]
		[InlineData(SampleType.Rest | SampleType.Rega, "rega")]
		[InlineData(SampleType.Rest | SampleType.Relief, "rega")]
		[InlineData(SampleType.Rest, "rest")]
		[InlineData(SampleType.WorkRest | SampleType.Rest, "rest")]
		[InlineData(SampleType.Work, "work")]
		[InlineData(SampleType.None, "work")]
		public void GetColorLetsRegaOrReliefWinAndCountsAllButRestAsWork(SampleType type, string expected)
		{
			// The arguments go rega, work, rest; naming each colour shows which one GetColor
			// picked.
			var colors = new Dictionary<SKColor, string> { { SKColors.Red, "rega" }, { SKColors.Green, "work" }, { SKColors.Blue, "rest" } };

			Assert.Equal(expected, colors[SkiaGraphHelper.GetColor(type, SKColors.Red, SKColors.Green, SKColors.Blue)]);
		}

		[Fact]
		public void BuildLineGeometryStartsANewRunAtAColourChangeAndAtAGap()
		{
			var graph = new GraphBaseControl { ActualWidth = 800, ActualHeight = 400, ScaleX = 10, ScaleY = 100 };
			var types = new[] { SampleType.Work, SampleType.Work, SampleType.Rest, SampleType.Rest | SampleType.Gap, SampleType.Work, SampleType.Work };
			// Sample i sits at i seconds, so Rest starts at 2 s and the Gap flag is on the 3 s
			// sample.
			var points = types.Select((type, time) => new Sample(time, 50) { Type = type }).ToList();
			var fills = new List<SkiaFillSegment>();
			var strokes = new List<SkiaStrokeSegment>();
			bool drawnToEnd = true;

			SkiaGraphHelper.BuildLineGeometry(graph, points, SKColors.Green, SKColors.Blue, SKColors.Red, 2, true, false,
				ref drawnToEnd, null, fills, strokes, null, 0);

			Assert.Equal(new[] { SKColors.Green, SKColors.Blue, SKColors.Green }, strokes.Select(s => s.Color));
			Assert.Equal(3, fills.Count);
			// The first Work run ends at the first Rest sample, giving three points and two
			// segments. The Rest run ends at the gap, and samples 4–5 form a third run.
			Assert.Equal(2, strokes[0].Path.PointCount - 1);
			fills.ForEach(f => f.Dispose());
			strokes.ForEach(s => s.Dispose());
		}
	}
}
