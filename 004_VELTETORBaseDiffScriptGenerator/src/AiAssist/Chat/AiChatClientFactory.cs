using System;
using System.Net.Http;

using App.AiChatClients;
using App.AiClients;

using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;

/// <summary>
/// Maps an AiProvider to a concrete chat client; an unknown provider throws AiClientException
/// instead of returning null.
/// </summary>
public static class AiChatClientFactory
{
    public const AiProvider DefaultAiProvider = AiProvider.Ollama;

    /// <summary>
    /// httpClient may be null; it is passed on to the client as given.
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
    /// Defaults use a 180 timeout and the localized default system prompt. OpenAI and Kimi pass a
    /// null first argument cast to string, which selects the string overload.
    /// </summary>
    public static AiChatOptions CreateDefaultOptions(AiProvider provider = DefaultAiProvider) =>
        provider switch
        {
            AiProvider.OpenAi => OpenAiChatClient.CreateOptions((string)null, "gpt-4o-mini", LocalizedStrings.Default_SystemPrompt, 180, null),
            AiProvider.Ollama => OllamaChatClient.CreateOptions("llama3.1", LocalizedStrings.Default_SystemPrompt, 180, null),
            AiProvider.Kimi => KimiChatClient.CreateOptions((string)null, "moonshot-v1-8k", LocalizedStrings.Default_SystemPrompt, 180, null),
            _ => throw new AiClientException("Unsupported provider."),
        };
}
