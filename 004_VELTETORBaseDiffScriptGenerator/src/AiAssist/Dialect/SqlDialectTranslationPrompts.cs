/*
 * Builds the two texts sent to the model for a SQL dialect translation: GetSystemPrompt for the
 * system role, and BuildUserMessage for the request that carries the source SQL. Both resolve the
 * same rules and then append the target guardrails and the requested-objects rule in the same
 * order, so the model sees these instructions twice. Each appended section begins with a blank
 * line of "\r\n\r\n", which separates it from the trimmed rules before it. GetTargetLabel supplies
 * the readable dialect name used in the headers and in the fallback texts for dialects without a
 * dedicated branch.
 */
using System;

using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Dialect;

/// <summary>
/// System prompts that teach the model to convert SQL Server T-SQL and PostgreSQL SQL in either direction.
/// </summary>
public static class SqlDialectTranslationPrompts
{
    /// <summary>
    /// Delegates to AiChatOptions, so the built-in rule text comes from there.
    /// </summary>
    public static string GetDefaultRules() => AiChatOptions.GetDefaultSqlDialectTranslationRules();

    /// <summary>
    /// Uses the caller-supplied rules when provided; falls back to <see cref="GetDefaultRules"/> otherwise.
    /// </summary>
    public static string ResolveRules(string configuredRules)
        => string.IsNullOrWhiteSpace(configuredRules)
            ? GetDefaultRules()
            : TextNormalization.NormalizeLineEndings(configuredRules).Trim();

    /// <summary>
    /// The prompt opens with the role and target label, then the rules, guardrails and
    /// requested-objects rule. It ends with numbered response-format rules that require Ai.Message
    /// before an optional Ai.Sql. A null configuredRules falls back to the default rules.
    /// </summary>
    public static string GetSystemPrompt(DatabaseType targetDialect, string configuredRules = null)
    {
        // Configured rules are normalized to "\n" line endings and trimmed. A null, empty or
        // whitespace value selects the default rules instead, which are returned without that
        // normalization.
        var rules = ResolveRules(configuredRules);

        // For example, with targetDialect PostgreSQL the first line ends with "TARGET dialect:
        // PostgreSQL." and is followed by a blank line and then the rules.
        return
            "ROLE: You convert SQL between SQL Server (T-SQL) and PostgreSQL. Produce a single, complete equivalent of the input SQL in the TARGET dialect: "
            + GetTargetLabel(targetDialect)
            + ".\r\n\r\n"
            + rules
            + GetTargetGuardrails(targetDialect)
            + GetRequestedObjectsRule(targetDialect)
            + "\r\n\r\nRESPONSE FORMAT AND STRICT RULES:\r\n"
            + "1) Output Ai.Message first.\r\n"
            + "2) Output Ai.Sql (nullable) as the second part.\r\n"
            + "3) Every prose part must be at least 1 non-whitespace character (never empty).\r\n"
            + "4) Ai.Sql must contain only runnable SQL code.\r\n"
            + "5) A trusted SQL normalization pass will preserve Ai.Sql exactly after minimal extractor cleanup only.\r\n"
            + "6) If you provide Ai.Sql, it must be executable as-is code.\r\n";
    }

    /// <summary>
    /// sourceSql is trimmed, so it must not be null. The result repeats the rules and guardrails
    /// from the system prompt, puts the source SQL after them and closes with instructions on the
    /// response order.
    /// </summary>
    public static string BuildUserMessage(string sourceSql, DatabaseType targetDialect, string configuredRules = null)
    {
        var rules = ResolveRules(configuredRules);
        // The label is only needed in the opening sentence here; the helper methods look it up
        // themselves when they need it.
        var target = GetTargetLabel(targetDialect);

        // The \x2014 escape in this string is a single em dash, since C# \x reads up to four hex
        // digits.
        return
            "TRANSLATE the following SQL to "
            + target
            + ". Apply these rules exhaustively \x2014 do not leave dialect-specific syntax from the source in the output.\r\n\r\n"
            + rules
            + GetTargetGuardrails(targetDialect)
            + GetRequestedObjectsRule(targetDialect)
            + "\r\n\r\nSOURCE SQL (translate every construct, not just some):\r\n"
            + sourceSql.Trim()
            + "\r\n\r\nRESPONSE INSTRUCTIONS: respond with Ai.Message first, then Ai.Sql containing the complete, executable SQL in the target dialect and nothing else.";
    }

    /// <summary>
    /// Returns target-specific instructions that start with a blank line. PostgreSQL and SQL Server
    /// get detailed rule lists, MySQL and Oracle get a single compatibility line, and any other
    /// value gets a generic line naming the dialect through GetTargetLabel.
    /// </summary>
    private static string GetTargetGuardrails(DatabaseType dialect)
        => dialect switch
        {
            DatabaseType.PostgreSQL =>
                "\r\n\r\nTARGET GUARDRAILS (PostgreSQL):\r\n"
                + "As if NO index, table, function, or type in the source already exists in the target, the same "
                + "as for a completely new PostgreSQL table or function, apply the latest PostgreSQL-specific requirements as helpers.\r\n"
                + "Regular identifiers without quotes must be in lowercase, but if it already exists with quotes, it takes precedence.\r\n"
                + "CREATE TABLE must include an explicit PRIMARY KEY when feasible, keep generated columns in the format GENERATED ALWAYS AS identity, and mirror required columns with NOT NULL where appropriate.\r\n"
                + "For function creation, use CREATE OR REPLACE FUNCTION style where applicable; for tables use plain CREATE TABLE (PostgreSQL has no CREATE OR REPLACE TABLE).\r\n"
                + "CLR utility types (SqlString/SqlInt32/SqlDateTime/SqlGuid/...) are SQL Server-only; rewrite target usage as native PostgreSQL types.",
            DatabaseType.MSSQL =>
                "\r\n\r\nTARGET GUARDRAILS (SQL Server/T-SQL):\r\n"
                + "Turn off any ANSI-specific settings that might interfere with normal behavior.\r\n"
                + "Do not normalize identifier casing unnecessarily; preserve matching identifier text and quoting where reasonable.\r\n"
                + "Dialect-specific helpers, IIF, CIL, CLR TABLE (LAST/FIRST), strict HAVING, replace all mentions of EXCLUDED with INSERTED, use schema versions in quotes (if the Column Prefix is not FM or FS, you MUST replace 'FM.' or 'FS.' with '[' sys-client f key replace value ']'), and DB2 helper functions into values (BIGINT/CHAR/CAST) MUST be converted equivalent SQL SERVER SQL when needed.\r\n"
                + "table constraint names (both inside CREATE TABLE and in an ALTER TABLE ADD) must be strings composed of printable characters and numbers and underscores and be less than 128 character total length; truncate if needed.\r\n"
                + "index names must be strings composed of printable characters and numbers and underscores and be less than 128 character total length, truncate if needed.\r\n"
                + "ALTER TABLE ADD CONSTRAINT must create a NON-CLUSTERED unique index unless the prompt asks for a clustered index.\r\n"
                + "Each index must be in its own batch to avoid conflicts, and inline index creation in a CREATE TABLE statement should be avoided, preferring a separate CREATE INDEX statement.\r\n"
                + "PostgreSQL helpers like similar_to/~, trunc_to_date/trunc_to_timestamp/fm_trunc, CAST(... AS SQLSTRING/SQLINT32/...), and DB2 helper functions that parse literal strings into numeric/date/timestamp values should be converted into SQL SERVER equivalents when needed.",
            DatabaseType.MySQL =>
                "\r\n\r\nTARGET GUARDRAILS (MySQL): use MySQL-compatible DDL/DML only.",
            DatabaseType.Oracle =>
                "\r\n\r\nTARGET GUARDRAILS (Oracle): use Oracle-compatible DDL/DML only.",
            _ => "\r\n\r\nTARGET GUARDRAILS (" + GetTargetLabel(dialect) + "): use dialect-compatible DDL/DML only.",
        };

    /// <summary>
    /// Each branch starts with a blank line and ends with a line break. The MySQL and Oracle texts
    /// are marked HARD RULE and forbid adding materialized views or indexes when the source has no
    /// such request; other dialects get a generic text built from GetTargetLabel.
    /// </summary>
    private static string GetRequestedObjectsRule(DatabaseType dialect)
        => dialect switch
        {
            DatabaseType.PostgreSQL =>
                "\r\n\r\nRequested objects rule: generate PostgreSQL-native requested objects (for example: requested materialized views or requested indexes) only when the input requests VS_Ref_/ViewSync/materialized-view targets; Pivotal DMV source directives still translate to native PostgreSQL objects.\r\nRequested materialized views in PostgreSQL use: CREATE MATERIALIZED VIEW ... WITH NO DATA when appropriate; indexes as standard CREATE INDEX in a new batch.\r\n",
            DatabaseType.MSSQL =>
                "\r\n\r\nRequested objects rule: generate SQL Server-native requested objects (for example: requested NON-CLUSTERED or otherwise non-standard indexes) only when the input requests VS_Ref_-style targets. Pivotal DMV source directives should still translate to native SQL Server objects.\r\n",
            DatabaseType.MySQL =>
                "\r\n\r\nRequested objects rule: HARD RULE — generate or convert DMV requests to MySQL-native objects only when the SOURCE input contains VS_Ref_/ViewSync or materialized-view/index requests. If SOURCE has neither, do not emit MySQL materialized views or indexes and do not introduce them.\r\n",
            DatabaseType.Oracle =>
                "\r\n\r\nRequested objects rule: HARD RULE — generate or convert DMV requests to Oracle-native objects only when the SOURCE input contains VS_Ref_/ViewSync or materialized-view/index requests. If SOURCE has neither, do not emit Oracle materialized views or indexes and do not introduce them.\r\n",
            _ => "\r\n\r\nRequested objects rule: generate " + GetTargetLabel(dialect) + "-native requested objects only when the SOURCE input requests them.\r\n",
        };

    /// <summary>
    /// Listed dialects get fixed display names. Any other enum value falls back to its ToString
    /// name, which keeps the generic branches above working for enum members without their own
    /// case.
    /// </summary>
    public static string GetTargetLabel(DatabaseType targetDialect)
        => targetDialect switch
        {
            DatabaseType.MSSQL => "SQL Server (T-SQL)",
            DatabaseType.PostgreSQL => "PostgreSQL",
            DatabaseType.MySQL => "MySQL",
            DatabaseType.Oracle => "Oracle",
            _ => targetDialect.ToString(),
        };
}
