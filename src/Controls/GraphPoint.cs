/*
 * A plain, mutable struct that pairs float drawing coordinates with double-precision values.
 */
namespace ObnoTec.Controls
{
	public struct GraphPoint
	{
		public float  X;
		public float  Y;
		public double Value;
		public double NonOffsetX;
	}
}
