using System;

namespace ObnoTec.Models
{
	/// <summary>
	/// Flags of a sample: its phase, phase changes, gaps and special states.
	/// </summary>
	[Flags]
	public enum SampleType
	{
		None = 0,
		Work = 1,
		Rest = 2,
		WorkRest = 4,
		Start = 8,
		End = 16,
		Finish = 32,
		Gap = 64,
		Rega = 128,
		Relief = 256
	}
}
