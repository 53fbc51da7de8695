/*
 * Reads and writes AI chat options in the shared settings map. The connection part is JSON
 * encrypted with SecretProtector under AiConnectionSettings.ConnectionKey, while the system prompt
 * and dialect rules are plain strings under their own keys. Load also accepts an older layout
 * where the whole AiChatOptions was one encrypted blob. Save rewrites all three keys and keeps
 * every other setting.
 */
using System.Text.Json;
using App;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;

public static class AiChatSettings
{
    private const string LegacyOptionsKey = "AiChatOptions";
    public const string AiChatSystemPromptKey = "AiChatSystemPrompt";
    public const string AiChatSqlDialectTranslationRulesKey = "AiChatSqlDialectTranslationRules";

    public static AiChatOptions Load()
    {
        var options = AppSettingsStorage.ReadSettings();
        AiConnectionOptions? connection = null;
        string? legacyPrompt = null;
        string? legacyRules = null;

        if (options.TryGetValue(AiConnectionSettings.ConnectionKey, out var storedConnection) && !string.IsNullOrWhiteSpace(storedConnection))
        {
            try
            {
                var value = SecretProtector.Unprotect(storedConnection);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // The decrypted JSON is parsed twice, first as connection options and then as
                    // AiChatOptions, whose prompt and rules serve only as fallbacks.
                    connection = JsonSerializer.Deserialize(value, SettingsJsonContext.Default.AiConnectionOptions);

                    // Backward compatibility for previous builds where all chat options were one JSON blob.
                    var legacy = JsonSerializer.Deserialize(value, SettingsJsonContext.Default.AiChatOptions);
                    if (legacy is not null)
                    {
                        connection ??= AiConnectionOptions.From(legacy);
                        legacyPrompt = legacy.SystemPrompt;
                        legacyRules = legacy.SqlDialectTranslationRules;
                    }
                }
            }
            catch
            {
                // Any failure here, such as bad Base64, a DPAPI or AES error, or malformed JSON,
                // drops the connection; prompt and rules still load from their own keys.
                connection = null;
            }
        }

        // Values under the separate keys win; blank ones count as absent and fall back to the
        // legacy blob.
        var systemPrompt = ReadOption(options, AiChatSystemPromptKey) ?? legacyPrompt;
        var rules = ReadOption(options, AiChatSqlDialectTranslationRulesKey) ?? legacyRules;

        if (connection is null && systemPrompt is null && rules is null)
        {
            return null;
        }

        // A prompt or rules exist but there is no usable connection, so default Ollama options
        // fill in.
        connection ??= AiConnectionOptions.From(AiChatClientFactory.CreateDefaultOptions(AiProvider.Ollama));

        return connection.ToAiChatOptions(systemPrompt, rules);
    }

    public static void Save(AiChatOptions options)
    {
        var stored = AppSettingsStorage.ReadSettings();
        var connectionJson = JsonSerializer.Serialize(AiConnectionOptions.From(options), SettingsJsonContext.Default.AiConnectionOptions);
        stored[AiConnectionSettings.ConnectionKey] = SecretProtector.Protect(connectionJson);
        // A null prompt is stored as an empty string, which ReadOption later reads back as null.
        stored[AiChatSystemPromptKey] = TextNormalization.NormalizeLineEndings(options.SystemPrompt ?? string.Empty);
        stored[AiChatSqlDialectTranslationRulesKey] = TextNormalization.NormalizeLineEndings(options.SqlDialectTranslationRules ?? string.Empty);
        AppSettingsStorage.WriteSettings(stored);
    }

    private static string? ReadOption(System.Collections.Generic.IReadOnlyDictionary<string, string> options, string key)
        => !options.TryGetValue(key, out var value) || string.IsNullOrWhiteSpace(value)
            ? null
            : TextNormalization.NormalizeLineEndings(value);
}
