/*
 * Sends the conversation built by BaseChatClient to a chat-completions endpoint using bearer-token
 * authentication, and returns the text of the first choice. AskCoreAsync maps the role/content
 * tuples to private DTOs, serializes them together with the model and temperature, posts them, and
 * decodes the reply. CreateDefaultOptions fills an AiChatOptions for this provider with a fixed
 * temperature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat.Clients;

internal sealed class KimiChatClient : BaseChatClient {

    /// <summary>
    /// Null properties are left out when writing; Temperature is a double, so it is always sent.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new() {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver()
    };

    public KimiChatClient(AiChatOptions options, HttpClient? httpClient = null)
        : base(options, httpClient) {

        // The base constructor runs first, so a missing model is reported before a missing API
        // key.
        if (string.IsNullOrWhiteSpace(options.ApiKey)) {
            throw new AiClientException("missingApiKey");
        }

        // When an HttpClient is passed in, this header is set on that instance's defaults, so
        // every later request it sends carries the token.
        _http.DefaultRequestHeaders.Authorization =
            new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", options.ApiKey);
    }

    protected override async Task<string?> AskCoreAsync(string? schemaSnippet,
        string? extraUserMessage, CancellationToken cancellationToken) {

        List<ChatMessage> messages = BuildApiMessages(schemaSnippet, extraUserMessage)
            .Select(m => new ChatMessage { Role = m.Role, Content = m.Content })
            .ToList();

        ChatCompletionRequest payload = new() {
            Model = Options.Model,
            Temperature = Options.Temperature,
            Messages = messages
        };

        // A trailing slash is trimmed so the joined URL has a single slash; for example "host/"
        // becomes "host" followed by "/v1/chat/completions".
        string baseUrl = string.IsNullOrWhiteSpace(Options.BaseUrl)
            ? "https://api.moonshot.ai"
            : Options.BaseUrl!.TrimEnd('/');

        string json = JsonSerializer.Serialize(payload, JsonOptions);
        using StringContent content = new(json, Encoding.UTF8, "application/json");

        using HttpResponseMessage response = await _http.PostAsync(
            baseUrl + "/v1/chat/completions", content, cancellationToken).ConfigureAwait(false);

        // The body is read before the status check so that a failed call's exception can carry the
        // server's error text.
        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

        if (!response.IsSuccessStatusCode) {
            throw new AiClientException("httpError", (int)response.StatusCode, body);
        }

        ChatCompletionResponse? decoded = JsonSerializer.Deserialize<ChatCompletionResponse>(body, JsonOptions);
        // Returns null when the body decodes to null, the choices list is missing or empty, or the
        // first message has no content; otherwise returns the content trimmed at both ends.
        return decoded?.Choices?.FirstOrDefault()?.Message?.Content?.Trim();
    }

    public static AiChatOptions CreateDefaultOptions(string apiKey,
        string model = "kimi-k3",
        string baseUrl = "https://api.moonshot.ai",
        int timeoutSeconds = 180,
        string? systemPrompt = null) {

        // The API key is not checked here; the constructor rejects a blank one.
        return new AiChatOptions {
            Provider = AiProvider.Kimi,
            ApiKey = apiKey,
            Model = model,
            BaseUrl = baseUrl,
            Temperature = 0.1,
            TimeoutSeconds = timeoutSeconds,
            SystemPrompt = systemPrompt
        };
    }

    /// <summary>
    /// The request body holds the model, temperature and messages under lowercase JSON names.
    /// </summary>
    private sealed class ChatCompletionRequest {

        [JsonPropertyName("model")]
        public string? Model { get; set; }

        [JsonPropertyName("temperature")]
        public double Temperature { get; set; }

        [JsonPropertyName("messages")]
        public List<ChatMessage>? Messages { get; set; }

    }

    private sealed class ChatMessage {

        [JsonPropertyName("role")]
        public string? Role { get; set; }

        [JsonPropertyName("content")]
        public string? Content { get; set; }

    }

    /// <summary>
    /// Only the choices array is mapped; other fields in the response are ignored when it is read.
    /// </summary>
    private sealed class ChatCompletionResponse {

        [JsonPropertyName("choices")]
        public List<ChatChoice>? Choices { get; set; }

    }

    private sealed class ChatChoice {

        [JsonPropertyName("message")]
        public ChatMessage? Message { get; set; }

    }

}
