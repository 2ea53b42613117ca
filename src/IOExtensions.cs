using System;

namespace IOExtensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Splits on any line ending, so a list saved on another system reads the same.
        /// </summary>
        public static string[] GetLines(this string text, bool removeEmptyLines)
        {
            return text.Split(new[] { "\r\n", "\r", "\n" }, removeEmptyLines ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
        }
    }
}
