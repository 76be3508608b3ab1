using ObnoTec.Controls.Graphs;
using ObnoTec.Models;
using System.Linq;
using Xunit;

namespace ObnoTec.Tests
{
	public class SampleHelperTests
	{
		// 8 px per second, offset 10 s, thickness 2 px, width 100 px: the left bound (X = -2) is at
		// 9.75 s and the right bound (X = 102) at 22.75 s.
		[Theory]
		[InlineData(new[] { 5.0, 9.75, 12, 20, 22.75, 30 }, 1, 4)] // before, inside and past; at both edges
		[InlineData(new[] { 11.0, 12, 20 }, 0, 2)]                 // all inside
		[InlineData(new[] { 1.0, 2, 3 }, 2, 2)]                    // all before the view
		[InlineData(new[] { 30.0, 40 }, 0, 0)]                     // all past the view
		[InlineData(new[] { 15.0 }, 0, 0)]                       // one sample
		public void FindsTheSamplesThatFrameTheView(double[] times, int first, int last)
		{
			var points = times.Select(t => new Sample(t, 1)).ToList();

			Assert.Equal(first, SampleHelper.FindFirst(8, 10, 2, points));
			Assert.Equal(last, SampleHelper.FindLast(100, 8, 10, 2, points));
		}
	}
}
