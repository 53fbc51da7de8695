/*
 * Holds one chat message with get-only properties: who said it, its text and when, with
 * GetRoleLabel giving the role as a lowercase label.
 */
using System;

using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;

public sealed class AiChatHistoryEntry
{
    public AiChatRole Role { get; }
    public string Content { get; }
    public DateTimeOffset Timestamp { get; }

    internal AiChatHistoryEntry(AiChatRole role, string content, DateTimeOffset? timestamp = null)
    {
        // Null, empty and whitespace-only content are all rejected, so every entry carries visible
        // text.
        if (string.IsNullOrWhiteSpace(content))
        {
            throw new ArgumentException("Message content must not be empty.", nameof(content));
        }

        Role = role;
        Content = content;
        // Without an explicit time, the entry is stamped with the current UTC time at
        // construction.
        Timestamp = timestamp ?? DateTimeOffset.UtcNow;
    }

    internal string GetRoleLabel() =>
        Role switch
        {
            AiChatRole.You => "user",
            AiChatRole.Ai => "assistant",
            _ => throw new InvalidOperationException($"Unsupported role {Role}"),
        };
}
