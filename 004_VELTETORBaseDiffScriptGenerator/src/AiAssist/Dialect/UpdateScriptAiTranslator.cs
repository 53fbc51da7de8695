/*
 * Translates update-script SQL into another database dialect with one model call.
 * TranslateItemAsync gets the item's text from ResolveSourceFromItem, maps the requested target to
 * a DatabaseType and passes both to TranslateAsync. TranslateAsync builds the dialect prompts,
 * creates a client from adjusted options, sends the SQL and pulls SQL out of the reply.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Dialect;

/// <summary>
/// Translates update script SQL between database dialects using AI.
/// </summary>
public static class UpdateScriptAiTranslator
{
    /// <summary>
    /// Translates raw SQL text to the target dialect.
    /// </summary>
    public static async Task<string> TranslateAsync(
        string sourceSql,
        DatabaseType targetDialect,
        AiChatOptions configuredOptions,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(configuredOptions);
        if (string.IsNullOrWhiteSpace(sourceSql))
        {
            throw new ArgumentException(ChatStrings.MsgUpdateScriptEmptyForTranslation, nameof(sourceSql));
        }

        // The prompt and temperature are set on the result of Clone, not on configuredOptions. The
        // caller's translation rules go into both the system prompt and the user message.
        AiChatOptions options = configuredOptions.Clone();
        string? translationRules = configuredOptions.SqlDialectTranslationRules;
        options.SystemPrompt = SqlDialectTranslationPrompts.GetSystemPrompt(targetDialect, translationRules);
        // A temperature of zero asks the model for its least varied output.
        options.Temperature = 0.0;

        using IAiChatClient client = AiChatClientFactory.Create(options);
        string userMessage = SqlDialectTranslationPrompts.BuildUserMessage(sourceSql, targetDialect, translationRules);
        string response = await client.CompleteAsync(userMessage, cancellationToken: cancellationToken)
            .ConfigureAwait(false);

        // A reply with no SQL that can be extracted ends in an AiClientException, never an empty
        // result.
        string sql = SqlResponseParser.ExtractSql(response);
        if (string.IsNullOrWhiteSpace(sql))
        {
            throw new AiClientException(ChatStrings.MsgSqlDialectTranslationEmpty);
        }

        return sql;
    }

    /// <summary>
    /// Translates the effective update script of a script item to the dialect implied by <paramref name="target"/>.
    /// </summary>
    public static async Task<string> TranslateItemAsync(
        IUpdateScriptItem item,
        SqlDialectTranslation target,
        AiChatOptions configuredOptions,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(item);
        string source = ResolveSourceFromItem(item);
        if (string.IsNullOrWhiteSpace(source))
        {
            throw new ArgumentException(ChatStrings.MsgUpdateScriptEmptyForTranslation, nameof(item));
        }

        DatabaseType targetDialect = SqlDialectTranslationTargets.GetTargetDialect(target);
        return await TranslateAsync(source, targetDialect, configuredOptions, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the source SQL from a script item (same priority as execute: custom, then generated).
    /// </summary>
    public static string ResolveSourceFromItem(IUpdateScriptItem item)
    {
        // Custom text wins when it has any non-whitespace content: custom "  " with generated "
        // SELECT 1 " gives "SELECT 1". The item must be non-null here, because only
        // TranslateItemAsync checks it.
        if (!string.IsNullOrWhiteSpace(item.UpdateScriptCustom))
        {
            return item.UpdateScriptCustom.Trim();
        }

        return item.UpdateScriptGenerated?.Trim() ?? string.Empty;
    }
}
