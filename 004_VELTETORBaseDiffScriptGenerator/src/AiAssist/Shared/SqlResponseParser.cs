using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

public static class SqlResponseParser
{
    /// <summary>
    /// The lazy quantifier stops at the first closing fence, so only the first fenced block is
    /// returned; an optional language tag on the fence line (or an inline "sql" tag) is skipped,
    /// matched case-insensitively, and Singleline lets the body span lines.
    /// </summary>
    private static readonly Regex CodeFenceRegex =
        new(
            @"```(?:[\w+#.-]*[ \t]*\r?\n|sql)?\s*(?<sql>.*?)```",
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    public static string ExtractSql(string response)
    {
        if (string.IsNullOrWhiteSpace(response))
        {
            return string.Empty;
        }

        var normalized = response.Trim();

        var match = CodeFenceRegex.Match(normalized);
        if (match.Success)
        {
            return match.Groups["sql"].Value.Trim();
        }

        // Handles an opening fence with no closing fence: the fence line is dropped and a trailing
        // fence, if any, is cut off.
        if (normalized.StartsWith("```", StringComparison.Ordinal))
        {
            var lines = normalized.Split('\n');
            if (lines.Length >= 2)
            {
                var body = string.Join('\n', lines.Skip(1));
                if (body.EndsWith("```", StringComparison.Ordinal))
                {
                    // Strips the three backtick characters of a closing fence.
                    body = body[..^3];
                }

                return body.Trim();
            }
        }

        // With no fence at all, the trimmed reply is taken as the SQL.
        return normalized;
    }
}
