using System;
using System.IO;
using System.Text.RegularExpressions;

namespace IXRARIX.Core.Utility
{
    public static class StringHelpers
    {
        private static readonly Regex smWordBreak = new Regex("(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", RegexOptions.Compiled);

        private static readonly Regex smLeadingInteger = new Regex(@"^\s*[+-]?\d+", RegexOptions.Compiled);

        /// <summary>
        /// "CentroidalAxes" gives "Centroidal Axes"; a run of capitals stays one word ("XYPlane" gives "XY Plane").
        /// </summary>
        public static string SplitCamelCase(this string text) => smWordBreak.Replace(text, " ");

        /// <summary>
        /// The path cut to at most maxLength characters by replacing leading folders with "...", keeping
        /// the root and as many of the last folders as fit, e.g. "C:\...\Projects\beam.sbp".
        /// </summary>
        public static string ShortenPathname(this string path, int maxLength)
        {
            if (path == null || path.Length <= maxLength)
                return path;

            const string ellipsis = "...";
            string root = Path.GetPathRoot(path) ?? string.Empty;
            string rest = path.Substring(root.Length);
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, '\\' };
            int cut = rest.IndexOfAny(separators);
            while (cut >= 0)
            {
                string candidate = root + ellipsis + rest.Substring(cut);
                if (candidate.Length <= maxLength)
                    return candidate;
                cut = rest.IndexOfAny(separators, cut + 1);
            }

            // Not even the file name fits after the root: keep the end of the name.
            int keep = Math.Max(0, maxLength - ellipsis.Length);
            return ellipsis + path.Substring(path.Length - keep);
        }

        /// <summary>
        /// The integer at the start of the text, ignoring whatever follows; 0 when there is none.
        /// </summary>
        public static int atoi(this string text)
        {
            var match = text == null ? Match.Empty : smLeadingInteger.Match(text);
            return match.Success && int.TryParse(match.Value, out int value) ? value : 0;
        }
    }
}
