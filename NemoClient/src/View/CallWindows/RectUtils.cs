/*
 * Extension methods that cut each RectThumbnail in a list into equal columns or rows, and sort
 * rectangles into reading order, top to bottom then left to right.
 */
using static UICommons.Base.Win32;
using System.Collections.Generic;
using System.Linq;

namespace NemoClient.View.CallWindows
{
    public static class RectUtils
    {
        public static List<RectThumbnail> SplitHorizontaly(this List<RectThumbnail> rects, int splits = 2)
        {
            List<RectThumbnail> smallRects = new List<RectThumbnail>();
            foreach (RectThumbnail rect in rects)
            {
                // Integer division: a width of 10 with 3 splits gives parts 0–3, 3–6 and 6–9 from
                // Left, leaving the last column outside every part; splits of 0 throws
                // DivideByZeroException.
                int width_2 = (rect.Right - rect.Left) / splits;
                for (int i = 0; i < splits; i++)
                {
                    smallRects.Add(new RectThumbnail(rect.Left + width_2 * i, rect.Top, rect.Left + width_2 * (i + 1), rect.Bottom));
                }
            }
            return smallRects;
        }

        public static List<RectThumbnail> SplitVertically(this List<RectThumbnail> rects, int splits = 2)
        {
            List<RectThumbnail> smallRects = new List<RectThumbnail>();
            foreach (RectThumbnail rect in rects)
            {
                int height_2 = (rect.Bottom - rect.Top) / splits;
                for (int i = 0; i < splits; i++)
                {
                    smallRects.Add(new RectThumbnail(rect.Left, rect.Top + height_2 * i, rect.Right, rect.Top + height_2 * (i + 1)));
                }
            }
            return smallRects;
        }

        public static List<RectThumbnail> SortRects(this List<RectThumbnail> rects)
        {
            // Returns a new list; rectangles with equal Top and Left keep their input order
            // because OrderBy is stable.
            return rects.OrderBy(r => r.Top).ThenBy(r => r.Left).ToList();
        }
    }
}
