namespace ObnoTec.Utilities
{
	/// <summary>
	/// Fixed sizes of the graphs.
	/// </summary>
	public static class Constants
	{
		/// <summary>Height of the marker header row, in pixels.</summary>
		public const double GraphsMarkerHeight = 20;

		/// <summary>Space above the stimulation channels, in pixels.</summary>
		public const double GraphsTopPadding = 20;

		/// <summary>Stimulation intensity that fills a channel's slice, in mA.</summary>
		public const double GraphsMaxStim = 100;
	}
}
