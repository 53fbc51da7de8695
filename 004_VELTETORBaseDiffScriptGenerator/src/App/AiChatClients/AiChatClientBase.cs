/*
 * Abstract base for chat clients that keeps a conversation history, checks the options, either
 * owns or borrows an HttpClient, and builds an OpenAI-style message list that subclasses send
 * through SendCompletionAsync. AskAsync records the question in the history, sends it, and stores
 * the reply as an assistant turn. CompleteAsync sends a one-off question without touching the
 * history. BuildApiMessages puts the system prompt first, then an optional summary pair, then the
 * history. The schema snippet goes to the last user message, or to the new question when no
 * history remains.
 */
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Resources = VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Resources;

namespace App.AiChatClients
{
    /// <summary>
    /// Basisklasse der Chat-/API-Clients.
    /// Konkrete Implementierungen leiten hiervon ab und implementieren den Versand der Anfrage.
    /// </summary>
    internal abstract class AiChatClientBase : IAiChatClient, IDisposable
    {
        private readonly AiChatHistory _chatHistory;
        private readonly AiChatOptions _options;
        protected readonly HttpClient httpClient;
        /// <summary>
        /// True only when this instance created the HttpClient itself, so Dispose never disposes a
        /// client that was passed in by its owner.
        /// </summary>
        private readonly bool _isHttpClient;

        public AiChatHistory ChatHistory => _chatHistory;
        public AiChatOptions Options => _options;

        /// <summary>
        /// The other constructors chain through this one, so the history exists before the options
        /// are checked.
        /// </summary>
        protected AiChatClientBase()
        {
            _chatHistory = new AiChatHistory(this);
        }

        protected AiChatClientBase(AiChatOptions options) : this()
        {
            // A null options argument fails before the Model check, and a blank model name raises
            // AiClientException.
            _options = options ?? throw new ArgumentNullException(nameof(options));
            if (string.IsNullOrWhiteSpace(Options.Model))
                throw new AiClientException(Resources.AiAssistResources.AI_MODEL_NOT_SPECIFIED_TECHNICAL);
        }

        protected AiChatClientBase(AiChatOptions options, HttpClient? httpClient = null) : this(options)
        {
            if (httpClient == null)
            {
                // The timeout comes from the options, so a TimeoutSeconds of 60 gives a 60-second
                // request limit.
                this.httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(Options.TimeoutSeconds) };
                _isHttpClient = true;
            }
            else
            {
                this.httpClient = httpClient;
                _isHttpClient = false;
            }
        }

        public virtual void Dispose()
        {
            // An injected client is left open for its owner to dispose.
            if (_isHttpClient)
                httpClient.Dispose();
        }

        /// <inheritdoc />
        public async Task<string?> AskAsync(
            string? userQuestion,
            string? schemaSnippet = null,
            CancellationToken cancellationToken = default)
        {
            // A blank question returns null without changing the history or sending anything.
            if (string.IsNullOrWhiteSpace(userQuestion))
                return null;

            ChatHistory.AddUser(userQuestion);
            // userQuestion is passed as null because the question is already the last history
            // entry, where BuildApiMessages attaches the schema. A null reply becomes an empty
            // string.
            string assistantReply = await SendCompletionAsync(schemaSnippet, null, cancellationToken)
                                            .ConfigureAwait(false)
                                          ?? string.Empty;
            // An empty or whitespace reply is replaced by a resource placeholder, which is both
            // stored and returned. Any other reply loses its trailing whitespace.
            string assistantReplyStored = string.IsNullOrWhiteSpace(assistantReply)
                ? Resources.AiAssistResources.AI_NO_CONTENT_RECEIVED
                : assistantReply.TrimEnd();

            ChatHistory.AddAssistant(assistantReplyStored);
            return assistantReplyStored;
        }

        /// <inheritdoc />
        public Task<string?> CompleteAsync(
            string? userQuestion,
            string? schemaSnippet = null,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(userQuestion))
                return Task.FromResult<string?>(null);

            // The history is not updated, and the question travels only as a parameter. The reply
            // is returned untrimmed, and an empty reply gets no placeholder.
            return SendCompletionAsync(
                schemaSnippet,
                userQuestion,
                cancellationToken);
        }

        /// <summary>
        /// Erstellt die vollständige Konversation (OpenAI-Chat-Nachrichtenliste) für den Endpunkt.
        /// Das Schema-Snippet wird an die letzte User-Nachricht des Verlaufs angehängt; die User-Frage — falls angegeben —
        /// wird als letzte User-Nachricht angehängt und erhält das Schema, wenn noch kein Verlauf vorhanden ist.
        /// </summary>
        protected List<(string role, string content)> BuildApiMessages(string? schemaSnippet, string? userQuestion)
        {
            var messages = new List<(string role, string content)> {
                ("system", GetSystemPrompt())
            };

            var apiMessages = ChatHistory.ToApiMessages();
            // Counts the history entries already used by the summary pair, so the loop skips them.
            int i = 0;

            // optionale Summary-Nachricht voranstellen
            if (apiMessages.Count > 0 && apiMessages[0].role == "assistant")
            {
                // The summary is sent as the assistant's answer to a user turn carrying the
                // summary prefix, so the message roles alternate.
                messages.Add(("user", AiChatHistory.SummaryContextPrefix));
                messages.Add(("assistant", apiMessages[0].content));
                i = 1;
            }

            // hinzufügen der verbleibenden Nachrichten
            for (int index = i; index < apiMessages.Count; index++)
            {
                var message = apiMessages[index];
                string question = message.content;

                // falls diese Nachricht die letzte ist und vom Nutzer stammt, muss das SchemaSnippet
                // hinzugefügt werden
                if (message.role == "user" && index == apiMessages.Count - 1 && !string.IsNullOrWhiteSpace(schemaSnippet))
                {
                    question = ComposeUserMessage(question, schemaSnippet);
                }

                messages.Add((message.role, question));
            }

            // hinzufügen der eingegebenen Abfrage
            if (!string.IsNullOrWhiteSpace(userQuestion))
            {
                // The count is zero when nothing follows the summary. With a single summary entry
                // (Count 1, i 1) the question gets the schema. With three history entries the
                // question is sent plain, and if the last entry is an assistant turn, the schema
                // is not sent at all.
                string lastMessageConent = apiMessages.Count - i == 0
                    ? ComposeUserMessage(userQuestion, schemaSnippet)
                    : userQuestion;

                messages.Add(("user", lastMessageConent));
            }

            return messages;
        }

        protected static string ComposeUserMessage(string s, string? schemaSnippet)
        {
            if (string.IsNullOrWhiteSpace(schemaSnippet))
                return s;

            // Wraps the question and the schema in fixed marker lines, with the question first.
            return $"<<<FRAGE>>>\n{s}\n<<<SCHEMA>>>\n{schemaSnippet}";
        }

        protected string GetSystemPrompt()
        {
            // A null or whitespace SystemPrompt falls back to the default prompt from the
            // resources.
            return string.IsNullOrWhiteSpace(Options.SystemPrompt)
                ? Resources.AiAssistResources.AI_SYSTEM_PROMPT_DEFAULT
                : Options.SystemPrompt;
        }

        /// <summary>
        /// Sendet die Anfrage an den Endpunkt. Wird von der Unterklasse implementiert.
        /// </summary>
        /// <param name="schemaSnippet">Optionaler Schemakontext.</param>
        /// <param name="userQuestion">Optionale User-Frage.</param>
        /// <param name="ct">Cancellation-Token der Anfrage.</param>
        /// <returns>Die Antwort der KI in Textform.</returns>
        protected abstract Task<string> SendCompletionAsync(
            string? schemaSnippet,
            string? userQuestion,
            CancellationToken ct
            );
    }
}
