/*
 * Posts the conversation built by BaseChatClient to the server's /api/chat path with streaming
 * turned off, and returns the text of the reply message. Unlike KimiChatClient it needs no API key
 * and sends no temperature. AskCoreAsync maps the tuples to private DTOs, posts them and decodes a
 * single message object; a built-in local base URL is used when none is configured.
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

internal sealed class OllamaChatClient : BaseChatClient {

    private static readonly JsonSerializerOptions JsonOptions = new() {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver()
    };

    /// <summary>
    /// There are no extra checks because the base constructor already requires a model.
    /// </summary>
    public OllamaChatClient(AiChatOptions options, HttpClient? httpClient = null)
        : base(options, httpClient) {
    }

    protected override async Task<string?> AskCoreAsync(string? schemaSnippet,
        string? extraUserMessage, CancellationToken cancellationToken) {

        List<OllamaMessage> messages = BuildApiMessages(schemaSnippet, extraUserMessage)
            .Select(m => new OllamaMessage { Role = m.Role, Content = m.Content })
            .ToList();

        // Stream is false so the reply comes back as one JSON body that a single Deserialize call
        // can read.
        OllamaChatRequest payload = new() {
            Model = Options.Model,
            Stream = false,
            Messages = messages
        };

        // A trailing slash is trimmed so that appending "/api/chat" never produces a double slash.
        string baseUrl = string.IsNullOrWhiteSpace(Options.BaseUrl)
            ? "http://localhost:11434"
            : Options.BaseUrl!.TrimEnd('/');

        string json = JsonSerializer.Serialize(payload, JsonOptions);
        using StringContent content = new(json, Encoding.UTF8, "application/json");

        using HttpResponseMessage response = await _http.PostAsync(
            baseUrl + "/api/chat", content, cancellationToken).ConfigureAwait(false);

        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

        // The body read just above is passed along so the caller sees the server's error text and
        // status code.
        if (!response.IsSuccessStatusCode) {
            throw new AiClientException("httpError", (int)response.StatusCode, body);
        }

        OllamaChatResponse? decoded = JsonSerializer.Deserialize<OllamaChatResponse>(body, JsonOptions);
        // Returns null when the body decodes to null or has no message or content; otherwise
        // returns the content trimmed.
        return decoded?.Message?.Content?.Trim();
    }

    /// <summary>
    /// Leaves ApiKey and Temperature unset, which matches the request DTO having no temperature
    /// field.
    /// </summary>
    public static AiChatOptions CreateDefaultOptions(string model = "llama3.2",
        string baseUrl = "http://localhost:11434", int timeoutSeconds = 180, string? systemPrompt = null) {

        return new AiChatOptions {
            Provider = AiProvider.Ollama,
            Model = model,
            BaseUrl = baseUrl,
            TimeoutSeconds = timeoutSeconds,
            SystemPrompt = systemPrompt
        };
    }

    private sealed class OllamaChatRequest {

        [JsonPropertyName("model")]
        public string? Model { get; set; }

        [JsonPropertyName("stream")]
        public bool Stream { get; set; }

        [JsonPropertyName("messages")]
        public List<OllamaMessage>? Messages { get; set; }

    }

    private sealed class OllamaMessage {

        [JsonPropertyName("role")]
        public string? Role { get; set; }

        [JsonPropertyName("content")]
        public string? Content { get; set; }

    }

    /// <summary>
    /// Only the message object is read; other reply fields are ignored.
    /// </summary>
    private sealed class OllamaChatResponse {

        [JsonPropertyName("message")]
        public OllamaMessage? Message { get; set; }

    }

}
