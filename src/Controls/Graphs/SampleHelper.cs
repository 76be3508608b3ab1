using ObnoTec.Models;
using System.Collections.Generic;

namespace ObnoTec.Controls.Graphs
{
    /// <summary>
    /// Finds the range of sample indexes to draw. A sample's X is (Time - offset) * maxX, and
    /// samples come in time order, so both searches are binary.
    /// </summary>
    internal static class SampleHelper
    {
        /// <summary>
        /// The last sample whose X is at or left of -thickness, so that the segment crossing the
        /// left edge is still drawn; 0 where there is none.
        /// </summary>
        public static int FindFirst(float maxX, float offset, float thickness, IList<Sample> points)
        {
            int found = 0;
            int low = 0, high = points.Count - 1;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                if (GetX(points[mid], maxX, offset) <= -thickness)
                {
                    found = mid;
                    low = mid + 1;
                }
                else
                {
                    high = mid - 1;
                }
            }
            return found;
        }

        /// <summary>
        /// The first sample whose X is at or right of width + thickness; the last index where there
        /// is none.
        /// </summary>
        public static int FindLast(float width, float maxX, float offset, float thickness, IList<Sample> points)
        {
            int found = points.Count - 1;
            int low = 0, high = points.Count - 1;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                if (GetX(points[mid], maxX, offset) >= width + thickness)
                {
                    found = mid;
                    high = mid - 1;
                }
                else
                {
                    low = mid + 1;
                }
            }
            return found;
        }

        private static float GetX(Sample sample, float maxX, float offset)
        {
            return ((float)sample.Time - offset) * maxX;
        }
    }
}
