using SkiaSharp;

namespace ObnoTec.Controls.Graphs
{
    internal static class ColorExtensions
    {
        /// <summary>
        /// Makes an SKColor of a colour packed as 0xAARRGGBB.
        /// </summary>
        public static SKColor ToSKColor(this int argb)
        {
            return new SKColor(unchecked((uint)argb));
        }
    }
}
