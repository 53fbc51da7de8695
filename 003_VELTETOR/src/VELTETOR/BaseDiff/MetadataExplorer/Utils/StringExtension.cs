using System;
using System.Linq;

namespace VELTETOR.BaseDiff.MetadataExplorer.Utils
{
    public static class StringExtension
    {
        /// <summary>
        /// Gets the columns string with begin and end quotation characters.
        /// </summary>
        /// <param name="s">The object.</param>
        /// <param name="beginQuot">The begin quot.</param>
        /// <param name="endQuot">The end quot.</param>
        /// <param name="separator">The separator.</param>
        /// <returns></returns>
        public static string GetColumnsString(this string s, string beginQuot, string endQuot, string separator = ",")
        {
            // Wraps each part, e.g. "a,b" with "[" and "]" gives "[a],[b]". Parts are not trimmed,
            // so "a, b" gives "[a],[ b]".
            return String.Join(separator, s.Split(separator).Select(b => beginQuot + b + endQuot));
        }

        /// <summary>
        /// Treats both lists as sets: order and duplicates are ignored, so "a,b" equals "b,a,a".
        /// Parts are compared exactly, with no trimming and no case folding.
        /// </summary>
        public static bool IsColumnNamesEqual(this string columnNames1, string columnNames2)
        {
            // Null, empty and whitespace-only lists all count as "no columns" and match each
            // other.
            if (string.IsNullOrWhiteSpace(columnNames1) && string.IsNullOrWhiteSpace(columnNames2))
            {
                return true;
            }

            // Only one side is empty, so the lists cannot match.
            if ((string.IsNullOrWhiteSpace(columnNames1) && !string.IsNullOrWhiteSpace(columnNames2))
                || (string.IsNullOrWhiteSpace(columnNames2) && !string.IsNullOrWhiteSpace(columnNames1)))
            {
                return false;
            }

            // reihenfolge spielt im moment keine rolle
            if (columnNames1 != columnNames2)
            {
                // Checks containment both ways; a one-way check would accept "a" as equal to
                // "a,b".
                var sourceColumns = columnNames1.Split(',');

                foreach (var column in columnNames2.Split(','))
                {
                    if (!sourceColumns.Contains(column))
                    {
                        return false;
                    }
                }

                sourceColumns = columnNames2.Split(',');

                foreach (var column in columnNames1.Split(','))
                {
                    if (!sourceColumns.Contains(column))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the specified texts and ignore leading and trailing new line/whitespaces.
        /// </summary>
        /// <param name="s1">The s1.</param>
        /// <param name="s2">The s2.</param>
        /// <returns></returns>
        public static bool IsTextEqual(this string s1, string s2)
        {
            // Only surrounding whitespace and newlines are removed. Inner spacing still has to
            // match, and null counts as empty.
            s1 = s1?.TrimStart()?.TrimEnd()?.NormalizeEndOfLine() ?? string.Empty;
            s2 = s2?.TrimStart()?.TrimEnd()?.NormalizeEndOfLine() ?? string.Empty;

            return s1 == s2;
        }

        /// <summary>
        ///  Replaces new lines symbols (CR LF, CR, LF) with the environment's newline symbols
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns></returns>
        public static string NormalizeEndOfLine(this string s)
        {
            return s?.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", Environment.NewLine);
        }
    }
}
