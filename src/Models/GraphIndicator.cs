namespace ObnoTec.Models
{
	/// <summary>
	/// A horizontal indicator line at a value, with its comment.
	/// </summary>
	public class GraphIndicator
	{
		public double Value { get; set; }

		public string Comments { get; set; }
	}
}
