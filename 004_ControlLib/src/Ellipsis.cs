using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Shortens a text with "..." so that it fits the width of a control, as EllipsisFormat says:
    /// at the end, at the start or in the middle, keeping the file name of a path, and cutting
    /// between words.
    /// </summary>
    public static class Ellipsis
    {
        public const string EllipsisChars = "...";

        /// <summary>
        /// The text as it fits in lines lines of ctrl's client width in ctrl's font; the text
        /// itself when it fits or when options asks for no ellipsis.
        /// </summary>
        public static string Compact(string text, Control ctrl, EllipsisFormat options, int lines)
        {
            if (String.IsNullOrEmpty(text) || (options & EllipsisFormat.Middle) == EllipsisFormat.None)
                return text;

            int width = ctrl.ClientSize.Width * Math.Max(1, lines);
            if (Fits(text, ctrl.Font, width))
                return text;

            // With Path the file name stays whole and only the folders are shortened.
            string post = "";
            string mid = text;
            if ((options & EllipsisFormat.Path) != 0)
            {
                int slash = Math.Max(text.LastIndexOf('\\'), text.LastIndexOf('/'));
                if (slash > 0)
                {
                    post = text.Substring(slash);
                    mid = text.Substring(0, slash);
                }
            }

            // Longest cut that still fits, found by halving.
            string best = EllipsisChars + post;
            int low = 0;
            int high = mid.Length;
            while (low <= high)
            {
                int keep = (low + high) / 2;
                string candidate = Cut(mid, keep, options) + post;
                if (Fits(candidate, ctrl.Font, width))
                {
                    best = candidate;
                    low = keep + 1;
                }
                else
                {
                    high = keep - 1;
                }
            }
            return best;
        }

        /// <summary>
        /// mid with only keep of its characters left and the ellipsis where the others were.
        /// </summary>
        private static string Cut(string mid, int keep, EllipsisFormat options)
        {
            bool start = (options & EllipsisFormat.Start) != 0;
            bool end = (options & EllipsisFormat.End) != 0;
            bool word = (options & EllipsisFormat.Word) != 0;

            if (start && end)
            {
                string head = mid.Substring(0, keep / 2);
                string tail = mid.Substring(mid.Length - (keep - keep / 2));
                if (word)
                {
                    head = head.Substring(0, LastBreak(head, head.Length));
                    tail = tail.Substring(FirstBreak(tail));
                }
                return head + EllipsisChars + tail;
            }
            if (start)
            {
                string tail = mid.Substring(mid.Length - keep);
                if (word)
                    tail = tail.Substring(FirstBreak(tail));
                return EllipsisChars + tail;
            }
            string text = mid.Substring(0, keep);
            if (word)
                text = text.Substring(0, LastBreak(text, text.Length));
            return text + EllipsisChars;
        }

        /// <summary>
        /// Length up to the last word break, or the whole length when there is none.
        /// </summary>
        private static int LastBreak(string text, int length)
        {
            int ix = text.LastIndexOfAny(new char[] { ' ', '\t', '\\', '/' });
            return ix > 0 ? ix : length;
        }

        /// <summary>
        /// Index just after the first word break, or 0 when there is none.
        /// </summary>
        private static int FirstBreak(string text)
        {
            int ix = text.IndexOfAny(new char[] { ' ', '\t', '\\', '/' });
            return ix >= 0 && ix < text.Length - 1 ? ix + 1 : 0;
        }

        private static bool Fits(string text, Font font, int width)
        {
            return TextRenderer.MeasureText(text, font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding).Width <= width;
        }
    }
}
