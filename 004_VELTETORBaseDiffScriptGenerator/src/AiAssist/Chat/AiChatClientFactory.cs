/*
 * Picks and configures an AI chat client by provider: Create turns an options object into the
 * matching client, and CreateDefaultOptions builds starting options for each provider that callers
 * can pass back into Create. Both switches cover the same three providers and throw
 * AiClientException for any other value.
 */
using System;
using System.Net.Http;

using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat.Clients;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Lang;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;

public static class AiChatClientFactory
{
    /// <summary>
    /// Because this is const, its value is copied into callers' compiled default arguments, such as
    /// the one on CreateDefaultOptions.
    /// </summary>
    public const AiProvider DefaultAiProvider = AiProvider.Ollama;

    /// <summary>
    /// The optional HttpClient is passed unchanged to the chosen client's constructor.
    /// </summary>
    public static IAiChatClient Create(AiChatOptions options, HttpClient httpClient = null)
    {
        ArgumentNullException.ThrowIfNull(options);

        return options.Provider switch
        {
            AiProvider.OpenAi => new OpenAiChatClient(options, httpClient),
            AiProvider.Ollama => new OllamaChatClient(options, httpClient),
            AiProvider.Kimi => new KimiChatClient(options, httpClient),
            _ => throw new AiClientException("Unsupported provider."),
        };
    }

    /// <summary>
    /// Defaults use a 180 timeout and the localized default system prompt; the base URL is the
    /// client's default. OpenAI and Kimi get no API key.
    /// </summary>
    public static AiChatOptions CreateDefaultOptions(AiProvider provider = DefaultAiProvider) =>
        provider switch
        {
            AiProvider.OpenAi => OpenAiChatClient.CreateDefaultOptions(null, "gpt-4o-mini", timeoutSeconds: 180, systemPrompt: Resources.Default_SystemPrompt),
            AiProvider.Ollama => OllamaChatClient.CreateDefaultOptions("llama3.1", timeoutSeconds: 180, systemPrompt: Resources.Default_SystemPrompt),
            AiProvider.Kimi => KimiChatClient.CreateDefaultOptions(null, "moonshot-v1-8k", timeoutSeconds: 180, systemPrompt: Resources.Default_SystemPrompt),
            _ => throw new AiClientException("Unsupported provider."),
        };
}
