namespace ObnoTec.Models
{
	/// <summary>
	/// One session sample: its time in seconds, its value and its flags.
	/// </summary>
	public struct Sample
	{
		public double     Time;
		public double     Value;
		public SampleType Type;

		public Sample(double time, double value)
		{
			Time  = time;
			Value = value;
			Type  = SampleType.None;
		}
	}
}
