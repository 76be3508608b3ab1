namespace ObnoTec.Models
{
	/// <summary>
	/// Kind of stimulation.
	/// </summary>
	public enum StimType
	{
		None,
		Continuous,
		Pulse,
		WorkRest
	}

	/// <summary>
	/// Stimulation settings that take effect at a time of the session.
	/// </summary>
	public class StimSample
	{
		public double Time { get; set; }

		public StimType Type { get; set; }

		/// <summary>Rate in Hz.</summary>
		public double Rate { get; set; }

		/// <summary>Pulse width in µS.</summary>
		public double Width { get; set; }

		/// <summary>Ramp up time in seconds.</summary>
		public double RampUp { get; set; }

		/// <summary>Ramp down time in seconds.</summary>
		public double RampDown { get; set; }
	}
}
