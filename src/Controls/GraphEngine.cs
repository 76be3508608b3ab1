/*
 * Lists four graph rendering back ends: SkiaSharp, two GDI levels and DirectX.
 */
namespace ObnoTec.Controls
{
	public enum GraphEngine
	{
		SkiaSharp,
		GdiHigh,
		GdiLow,
		DirectX
	}
}
