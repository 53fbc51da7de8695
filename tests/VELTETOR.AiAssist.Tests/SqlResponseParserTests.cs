/*
 * Checks ExtractSql with one response per fence rule: only the first of several fenced blocks
 * counts, the tag may be sql in either case, postgresql or missing, an unclosed fence still yields
 * its body, and unfenced text is trimmed.
 */
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace VELTETOR.AiAssist.Tests;

public sealed class SqlResponseParserTests
{
    [Theory]
    [InlineData("Here:\n```sql\nSELECT 1;\n```\nand\n```sql\nSELECT 2;\n```", "SELECT 1;")]
    [InlineData("```SQL\nSELECT 1;\n```", "SELECT 1;")]
    [InlineData("```\nSELECT 1;\n```", "SELECT 1;")]
    [InlineData("```postgresql\nSELECT 1;\n```", "SELECT 1;")]
    [InlineData("```sql\nSELECT 1;", "SELECT 1;")]
    [InlineData("  SELECT 1;  ", "SELECT 1;")]
    [InlineData("   ", "")]
    public void ExtractSql_FollowsFenceRules(string response, string expected)
    {
        Assert.Equal(expected, SqlResponseParser.ExtractSql(response));
    }
}
