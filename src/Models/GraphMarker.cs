using System;

namespace ObnoTec.Models
{
	/// <summary>
	/// Kind of a graph marker.
	/// </summary>
	public enum GraphMarkerType
	{
		Normal,
		Photic
	}

	/// <summary>
	/// A saved marker over a span of the session, with its comment.
	/// </summary>
	public class GraphMarker
	{
		public TimeSpan StartTime { get; set; }

		public TimeSpan EndTime { get; set; }

		public GraphMarkerType Type { get; set; }

		public string Comments { get; set; }
	}
}
