/*
 * Sends a chat completion request to an OpenAI-compatible endpoint and returns the trimmed text of
 * the first returned choice. The constructor rejects a blank API key and sets a bearer
 * authorization header on the inherited HttpClient. AskCoreAsync maps the messages from
 * BuildApiMessages onto private JSON wire types, posts them, and raises AiClientException with the
 * status code and raw body when the call fails. CreateDefaultOptions produces matching options for
 * this provider.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat.Clients;

/// <summary>
/// Direkter Client für die OpenAI-Chat-Completions-API (POST /v1/chat/completions).
/// Authentifizierung per Bearer-Token. Fehlt der API-Key, wird ein AiClientException geworfen.
/// </summary>
internal sealed class OpenAiChatClient : BaseChatClient
{
    /// <summary>
    /// Null properties, such as an unset Model, are left out of the request body instead of being
    /// sent as JSON null.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver()
    };

    public OpenAiChatClient(AiChatOptions options, HttpClient? httpClient = null)
        : base(options, httpClient)
    {
        // Options comes from the base constructor, so an empty or whitespace-only key fails before
        // any header is set.
        if (string.IsNullOrWhiteSpace(Options.ApiKey))
        {
            throw new AiClientException("missingApiKey");
        }

        // A default header on _http, so it is attached to every request sent through that client,
        // not just this one.
        _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Options.ApiKey);
    }

    protected override async Task<string> AskCoreAsync(
        string schemaSnippet,
        string? extraUserMessage,
        CancellationToken cancellationToken)
    {
        List<ChatMessage> messages = BuildApiMessages(schemaSnippet, extraUserMessage)
            .Select(m => new ChatMessage { Role = m.Role, Content = m.Content })
            .ToList();

        ChatCompletionRequest request = new()
        {
            Model = Options.Model,
            Temperature = Options.Temperature,
            Messages = messages
        };

        string baseUrl = string.IsNullOrWhiteSpace(Options.BaseUrl)
            ? "https://api.openai.com"
            : Options.BaseUrl.TrimEnd('/');
        string body = JsonSerializer.Serialize(request, JsonOptions);

        using StringContent content = new(body, Encoding.UTF8, "application/json");
        using HttpResponseMessage response = await _http
            .PostAsync($"{baseUrl}/v1/chat/completions", content, cancellationToken)
            .ConfigureAwait(false);

        // The body is read before the status check so the error text can be passed into the
        // exception.
        string raw = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            throw new AiClientException("httpError", (int)response.StatusCode, raw);
        }

        ChatCompletionResponse? parsed = JsonSerializer.Deserialize<ChatCompletionResponse>(raw, JsonOptions);
        // Any missing level (no choices, an empty list, or a null message or content) yields null
        // instead of throwing.
        return parsed?.Choices?.FirstOrDefault()?.Message?.Content?.Trim();
    }

    private sealed class ChatCompletionRequest
    {
        [JsonPropertyName("model")]
        public string? Model { get; set; }

        [JsonPropertyName("temperature")]
        public double Temperature { get; set; }

        [JsonPropertyName("messages")]
        public List<ChatMessage>? Messages { get; set; }
    }

    private sealed class ChatMessage
    {
        [JsonPropertyName("role")]
        public string? Role { get; set; }

        [JsonPropertyName("content")]
        public string? Content { get; set; }
    }

    private sealed class ChatCompletionResponse
    {
        [JsonPropertyName("choices")]
        public List<ChatChoice>? Choices { get; set; }
    }

    private sealed class ChatChoice
    {
        [JsonPropertyName("message")]
        public ChatMessage? Message { get; set; }
    }

    /// <summary>
    /// Temperature is fixed at 0.1 here rather than exposed as a parameter.
    /// </summary>
    public static AiChatOptions CreateDefaultOptions(
        string apiKey,
        string model = "gpt-4o-mini",
        string baseUrl = "https://api.openai.com",
        int timeoutSeconds = 180,
        string? systemPrompt = null)
        => new()
        {
            Provider = AiProvider.OpenAi,
            ApiKey = apiKey,
            Model = model,
            BaseUrl = baseUrl,
            Temperature = 0.1,
            TimeoutSeconds = timeoutSeconds,
            SystemPrompt = systemPrompt
        };
}
