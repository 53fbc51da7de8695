/*
 * Reports whether text contains any of seven Markdown constructs. It tests source-generated
 * regexes one after another and stops at the first match. Null or whitespace-only input returns
 * false.
 */
using System.Text.RegularExpressions;

namespace App;

internal static partial class MarkdownDetector
{
    [GeneratedRegex(@"^#{1,6}\s", RegexOptions.Multiline)]
    private static partial Regex HeadingRegex();

    [GeneratedRegex(@"```")]
    private static partial Regex CodeFenceRegex();

    /// <summary>
    /// Singleline lets the dot cross line breaks, so ** markers on different lines still count as
    /// bold.
    /// </summary>
    [GeneratedRegex(@"\*\*.+\*\*|__.+__", RegexOptions.Singleline)]
    private static partial Regex BoldRegex();

    /// <summary>
    /// The lookarounds reject a backtick span that touches a word character, so a`b` does not match
    /// while `code` does.
    /// </summary>
    [GeneratedRegex(@"(?<!\w)`[^`\r\n]+`(?!\w)")]
    private static partial Regex InlineCodeRegex();

    [GeneratedRegex(@"^\s*[-*+]\s", RegexOptions.Multiline)]
    private static partial Regex BulletListRegex();

    [GeneratedRegex(@"^\s*\d+\.\s", RegexOptions.Multiline)]
    private static partial Regex NumberedListRegex();

    [GeneratedRegex(@"\[[^\]]+\]\([^)]+\)")]
    private static partial Regex LinkRegex();

    public static bool IsMarkdown(string notes)
    {
        if (string.IsNullOrWhiteSpace(notes))
        {
            return false;
        }

        return HeadingRegex().IsMatch(notes)
            || CodeFenceRegex().IsMatch(notes)
            || BoldRegex().IsMatch(notes)
            || InlineCodeRegex().IsMatch(notes)
            || BulletListRegex().IsMatch(notes)
            || NumberedListRegex().IsMatch(notes)
            || LinkRegex().IsMatch(notes);
    }
}
