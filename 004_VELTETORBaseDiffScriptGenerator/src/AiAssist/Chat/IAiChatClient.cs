/*
 * Contract for an AI chat client that exposes its history and options and answers a user question,
 * optionally with a schema snippet, as a cancellable async string.
 */
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;

public interface IAiChatClient : IDisposable
{
    AiChatHistory ChatHistory { get; }
    AiChatOptions Options { get; }

    Task<string> AskAsync(
        string userQuestion,
        string? schemaSnippet = null,
        CancellationToken cancellationToken = default);

    Task<string> CompleteAsync(
        string userQuestion,
        string? schemaSnippet = null,
        CancellationToken cancellationToken = default);
}
