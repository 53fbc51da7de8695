/*
 * Shared base for chat clients: it keeps a conversation history, turns it into an ordered list of
 * role/content messages, and leaves the HTTP exchange to each subclass's AskCoreAsync. AskAsync
 * records both the question and the reply in ChatHistory, while CompleteAsync sends one question
 * without changing it. Both paths reach the subclass, which calls BuildApiMessages to put together
 * the system prompt, the history and an optional database schema. The HttpClient is either
 * supplied by the caller or created and owned here.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Lang;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat.Clients;

/// <summary>Spoločná HTTP logika pre chat klienty (Ollama, Kimi, …).</summary>
internal abstract class BaseChatClient : IAiChatClient, IDisposable {

    protected readonly HttpClient _http;
    /// <summary>
    /// True only when the constructor created _http itself; Dispose checks it so that a caller's
    /// HttpClient is never disposed here.
    /// </summary>
    private readonly bool _ownsHttp;

    public AiChatHistory ChatHistory { get; }

    public AiChatOptions Options { get; }

    protected BaseChatClient() {
        ChatHistory = new AiChatHistory(this);
    }

    protected BaseChatClient(AiChatOptions options) : this() {
        Options = options ?? throw new ArgumentNullException(nameof(options));
        if (string.IsNullOrWhiteSpace(Options.Model)) {
            throw new AiClientException("missingModel");
        }
    }

    /// <summary>
    /// Only this overload assigns _http. A client created here takes its timeout from
    /// Options.TimeoutSeconds, so 180 gives each request a 180-second limit.
    /// </summary>
    protected BaseChatClient(AiChatOptions options, HttpClient? httpClient = null) : this(options) {
        if (httpClient is null) {
            _http = new HttpClient { Timeout = TimeSpan.FromSeconds(Options.TimeoutSeconds) };
            _ownsHttp = true;
        } else {
            _http = httpClient;
            _ownsHttp = false;
        }
    }

    public virtual void Dispose() {
        if (_ownsHttp) {
            _http.Dispose();
        }
    }

    /// <summary>Pridá otázku do histórie, spýta sa API a pridá odpoveď do histórie.</summary>
    public async Task<string?> AskAsync(string userQuestion, string? schemaSnippet = null,
        CancellationToken cancellationToken = default) {

        // A blank question returns null and leaves the history untouched.
        if (string.IsNullOrWhiteSpace(userQuestion)) {
            return null;
        }

        ChatHistory.AddUser(userQuestion);
        // No extra message is passed, so the question just added is the last history entry and
        // BuildApiMessages attaches the schema to it.
        string? raw = await AskCoreAsync(schemaSnippet, null, cancellationToken).ConfigureAwait(false);
        // An empty or whitespace reply is stored as a dash so the history still gets an assistant
        // turn after the user turn. Trailing whitespace is trimmed.
        string content = string.IsNullOrWhiteSpace(raw) ? "—" : raw!.TrimEnd();
        ChatHistory.AddAssistant(content);
        return content;
    }

    /// <summary>Jeden dopyt bez úpravy histórie chatu.</summary>
    public Task<string?> CompleteAsync(string userQuestion, string? schemaSnippet = null,
        CancellationToken cancellationToken = default) {

        if (string.IsNullOrWhiteSpace(userQuestion)) {
            return Task.FromResult<string?>(null);
        }

        // The question travels as extraUserMessage, which is appended after the history for this
        // request only.
        return AskCoreAsync(schemaSnippet, userQuestion, cancellationToken);
    }

    protected abstract Task<string?> AskCoreAsync(string? schemaSnippet, string? extraUserMessage,
        CancellationToken cancellationToken);

    protected List<(string Role, string Content)> BuildApiMessages(string? schemaSnippet,
        string? extraUserMessage) {

        List<(string Role, string Content)> result = new() {
            ("system", ResolveSystemPrompt())
        };

        IReadOnlyList<(string Role, string Content)> historyMessages = ChatHistory.ToApiMessages();
        int start = 0;

        // If the history starts with an assistant entry, a user turn carrying SummaryContextPrefix
        // goes before it, so the messages after the system prompt open with a user turn.
        if (historyMessages.Count > 0 && historyMessages[0].Role == "assistant") {
            result.Add(("user", Resources.SummaryContextPrefix));
            result.Add(("assistant", historyMessages[0].Content));
            start = 1;
        }

        for (int i = start; i < historyMessages.Count; i++) {
            string role = historyMessages[i].Role;
            string content = historyMessages[i].Content;

            // The schema joins the last history entry only when that entry is a user turn and no
            // extra message is given; if the last entry is an assistant turn, the schema is not
            // sent. For example, history [user "Q"] with schema "T" becomes
            // "Question:\nQ\n\nDatabase schema:\nT".
            if (i == historyMessages.Count - 1 && role == "user" &&
                string.IsNullOrWhiteSpace(extraUserMessage) &&
                !string.IsNullOrWhiteSpace(schemaSnippet)) {

                content = BuildUserContent(content, schemaSnippet);
            }

            result.Add((role, content));
        }

        if (!string.IsNullOrWhiteSpace(extraUserMessage)) {
            string question = BuildUserContent(extraUserMessage!, schemaSnippet);

            result.Add(("user", question));
        }

        return result;
    }

    protected static string BuildUserContent(string userQuestion, string? schemaSnippet) {
        if (!string.IsNullOrWhiteSpace(schemaSnippet)) {
            return "Question:\n" + userQuestion + "\n\nDatabase schema:\n" + schemaSnippet;
        }

        return userQuestion;
    }

    /// <summary>
    /// A whitespace-only SystemPrompt counts as unset and falls back to the built-in prompt.
    /// </summary>
    protected string ResolveSystemPrompt() {
        return string.IsNullOrWhiteSpace(Options.SystemPrompt)
            ? "You are a database expert. Reply briefly in English. Ask when details are missing. Return SQL only as a Markdown code block with language sql."
            : Options.SystemPrompt!;
    }
}
