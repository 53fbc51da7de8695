/*
 * Holds AI chat settings, reports whether they are complete, and supplies default prompt texts
 * from Resources with their line endings normalized. IsConfigured is just the null test of
 * GetConfigurationError, so the two always agree, and the default texts follow the culture that
 * SetUiCulture last set.
 */
using System.Globalization;
using System.Text.Json.Serialization;

using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Lang;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

public sealed class AiChatOptions
{
	#region Public properties

	/// <summary>
	/// Stored in JSON as the enum member name rather than its number.
	/// </summary>
	[JsonConverter(typeof(JsonStringEnumConverter))]
	public AiProvider Provider { get; set; }

	public string? ApiKey { get; set; }

	public string? Model { get; set; }

	public string? BaseUrl { get; set; }

	public double Temperature { get; set; }

	public int TimeoutSeconds { get; set; }

	public string? SystemPrompt { get; set; }

	public string? SqlDialectTranslationRules { get; set; }

	#endregion

	#region Public methods

	public void SetDefaultSystemPrompt() =>
		SystemPrompt = GetDefaultSystemPrompt();

	public void SetDefaultSqlDialectTranslationRules() =>
		SqlDialectTranslationRules = GetDefaultSqlDialectTranslationRules();

	/// <summary>
	/// Static: it sets the culture for all Resources lookups, so every later default text, from any
	/// instance, uses it.
	/// </summary>
	public static void SetUiCulture(CultureInfo culture) =>
		Resources.Culture = culture;

	internal static string GetDefaultSystemPrompt() =>
		TextNormalization.NormalizeLineEndings(Resources.Default_SystemPrompt);

	internal static string GetDefaultSqlDialectTranslationRules() =>
		TextNormalization.NormalizeLineEndings(Resources.Default_SqlDialectTranslationRules).TrimEnd();

	public AiChatOptions Clone() =>
		new()
		{
			Provider = Provider,
			ApiKey = ApiKey,
			Model = Model,
			BaseUrl = BaseUrl,
			Temperature = Temperature,
			TimeoutSeconds = TimeoutSeconds,
			SystemPrompt = SystemPrompt,
			SqlDialectTranslationRules = SqlDialectTranslationRules
		};

	public bool IsConfigured() =>
		GetConfigurationError() == null;

	/// <summary>
	/// Checks run in a fixed order and the ChatStrings value of the first failure is returned. For
	/// example, Kimi with an API key but a blank BaseUrl returns ChatStrings.v() without reaching
	/// Model, Ollama needs no API key, and an unknown provider stops at the default case.
	/// </summary>
	public string? GetConfigurationError()
	{
		switch (Provider)
		{
			case AiProvider.OpenAi:
				if (string.IsNullOrWhiteSpace(ApiKey))
					return ChatStrings.V();
				break;
			case AiProvider.Kimi:
				if (string.IsNullOrWhiteSpace(ApiKey))
					return ChatStrings.V();
				if (string.IsNullOrWhiteSpace(BaseUrl))
					return ChatStrings.v();
				break;
			case AiProvider.Ollama:
				if (string.IsNullOrWhiteSpace(BaseUrl))
					return ChatStrings.v();
				break;
			default:
				return ChatStrings.X();
		}

		if (string.IsNullOrWhiteSpace(Model))
			return ChatStrings.W();

		if (TimeoutSeconds <= 0)
			return ChatStrings.w();

		return null;
	}

	#endregion
}
