/*
 * Sets up a graph's view and layer flags and fills every series with a synthetic 60-second session
 * of alternating 15-second work and rest phases. It renders the graph twice onto an 800 x 400 Skia
 * surface and saves the result as a PNG at the path given as the first argument. The first Render
 * fills GraphPoints, and a dot taken from it as HoverPoint makes the second drawing show the
 * hover.
 */
using ObnoTec.Controls.Graphs;
using ObnoTec.Models;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;

// Does the host's part: fills a graph with a made-up 60-second session, draws it and writes a PNG.
internal static class Program
{
	private static void Main(string[] args)
	{
		var graph = new GraphBaseControl
		{
			ActualWidth = 800, ActualHeight = 400, ScaleX = 65, ScaleY = 100,
			EnableHoverDots = true, Filled = true, ShowMarkers = true, MarkerHeaders = true,
			MarkerStart = 50, MarkerEnd = 53, MarkerType = GraphMarkerType.Normal
		};

		// Work from 0 s and 30 s, rest from 15 s and 45 s; no signal from 37 s to 41 s.
		var signal = new List<Sample>();
		for (double t = 0; t <= 60; t++)
		{
			if (t > 37 && t < 41) continue;
			// Phases alternate every 15 s: t = 20 gives (int)(20 / 15) = 1, which is odd, so Rest;
			// t = 31 gives 2, which is even, so Work.
			var phase = (int)(t / 15) % 2 == 0 ? SampleType.Work : SampleType.Rest;
			// The value swings between 25 and 65. Samples 38 to 40 are skipped, and the Gap flag
			// on the 37 s sample keeps the line from joining it to the next sample at 41 s.
			signal.Add(S(t, 45 + 20 * Math.Sin(t / 3), t == 37 ? phase | SampleType.Gap : phase));
		}
		graph.DataSource = signal;
		graph.Threshold = new[] { S(0, 40), S(15, 30), S(30, 50), S(45, 35) };
		graph.WorkRest = new[]
		{
			S(0, 0, SampleType.WorkRest | SampleType.Work), S(15, 0, SampleType.WorkRest | SampleType.Rest),
			S(30, 0, SampleType.WorkRest | SampleType.Work), S(45, 0, SampleType.WorkRest | SampleType.Rest),
			S(60, 0, SampleType.WorkRest | SampleType.End)
		};
		graph.Stim1 = new[] { S(2, 30), S(5, 40), S(13, 0, SampleType.Gap), S(32, 35), S(43, 0, SampleType.Gap) };
		graph.Stim2 = new[] { S(17, 20), S(28, 0, SampleType.Gap), S(47, 25), S(58, 0, SampleType.Gap) };
		graph.StimParams = new[]
		{
			new StimSample { Time = 2, Type = StimType.Pulse, Rate = 35, Width = 200 },
			new StimSample { Time = 17, Type = StimType.WorkRest, Rate = 50, Width = 300, RampUp = 1.5, RampDown = 2 }
		};
		graph.Markers = new[]
		{
			new GraphMarker { StartTime = TimeSpan.FromSeconds(5), EndTime = TimeSpan.FromSeconds(10), Comments = "Eyes closed" },
			new GraphMarker { StartTime = TimeSpan.FromSeconds(40), EndTime = TimeSpan.FromSeconds(44), Type = GraphMarkerType.Photic, Comments = "Photic 10 Hz" }
		};
		graph.Indicators = new[]
		{
			new GraphIndicator { Value = 25, Comments = "Baseline" },
			new GraphIndicator { Value = 70, Comments = "Goal" }
		};
		graph.Range = new[] { S(0, 88), S(20, 86), S(40, 90), S(60, 87) };

		using var surface = SKSurface.Create(new SKImageInfo(800, 400));
		graph.Render(surface.Canvas);
		// Render clears GraphPoints before each drawing, so index 20 exists only after the render
		// above has produced at least 21 dots.
		graph.HoverPoint = graph.GraphPoints[20];
		graph.Render(surface.Canvas);

		using var image = surface.Snapshot();
		using var data = image.Encode(SKEncodedImageFormat.Png, 100);
		using (var file = File.Create(args[0]))
			data.SaveTo(file);
		Console.WriteLine("Wrote " + Path.GetFullPath(args[0]));
	}

	private static Sample S(double time, double value, SampleType type = SampleType.None)
	{
		return new Sample(time, value) { Type = type };
	}
}
