/*
 * Carries the connection fields of AiChatOptions without the system prompt and dialect rules, and
 * stores Provider in JSON as its enum name. From drops those two texts and ToAiChatOptions takes
 * them back as arguments, so a round trip keeps every field only when the caller passes the
 * original texts again.
 */
using System.Text.Json.Serialization;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

public sealed class AiConnectionOptions
{
	#region Public properties

	[JsonConverter(typeof(JsonStringEnumConverter))]
	public AiProvider Provider { get; set; }

	public string? ApiKey { get; set; }

	public string? Model { get; set; }

	public string? BaseUrl { get; set; }

	public double Temperature { get; set; }

	public int TimeoutSeconds { get; set; }

	public static AiConnectionOptions From(AiChatOptions options) =>
		new()
		{
			Provider = options.Provider,
			ApiKey = options.ApiKey,
			Model = options.Model,
			BaseUrl = options.BaseUrl,
			Temperature = options.Temperature,
			TimeoutSeconds = options.TimeoutSeconds
		};

	public AiChatOptions ToAiChatOptions(string? systemPrompt, string? sqlDialectTranslationRules) =>
		new()
		{
			Provider = Provider,
			ApiKey = ApiKey,
			Model = Model,
			BaseUrl = BaseUrl,
			Temperature = Temperature,
			TimeoutSeconds = TimeoutSeconds,
			SystemPrompt = systemPrompt,
			SqlDialectTranslationRules = sqlDialectTranslationRules
		};

	#endregion
}
