/*
 * Keeps an ordered, in-memory list of chat messages and raises Changed after each change to it.
 * Single messages come in through the Append and Add wrappers, which all call AddEntry, and whole
 * conversations come in through RestoreFrom, which replaces the list. SummarizeAsync makes one
 * completion call on the bound client and then collapses the list into a single assistant entry
 * holding the result. ToMarkdown renders the list as a readable transcript with user text escaped,
 * and ToApiMessages returns role/content pairs in stored order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Lang;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;

/// <summary>
/// In-memory conversation log.
/// </summary>
public class AiChatHistory
{
    /// <summary>
    /// Only AddEntry, Clear and RestoreFrom change this list, and each of them raises Changed when
    /// it does.
    /// </summary>
    private readonly List<AiChatHistoryEntry> _entries = new();

    /// <summary>
    /// Provider-bound client used for summarization.
    /// </summary>
    internal AiChatHistory(IAiChatClient client)
    {
        Client = client ?? throw new ArgumentNullException(nameof(client));
    }

    /// <summary>
    /// Active provider client.
    /// </summary>
    public IAiChatClient Client { get; }

    /// <summary>
    /// Read-only entries in order.
    /// </summary>
    public IReadOnlyList<AiChatHistoryEntry> Entries => _entries;

    /// <summary>
    /// Raised when messages are added, cleared, or restored.
    /// </summary>
    public event EventHandler? Changed;

    /// <summary>
    /// Number of messages.
    /// </summary>
    public int Count => _entries.Count;

    /// <summary>
    /// Adds a user message.
    /// </summary>
    public AiChatHistoryEntry AppendUser(string content) =>
        AddEntry(AiChatRole.You, content);

    /// <summary>
    /// Adds an assistant message.
    /// </summary>
    public AiChatHistoryEntry AppendAssistant(string content) =>
        AddEntry(AiChatRole.Ai, content);

    internal AiChatHistoryEntry AddUser(string content) => AddEntry(AiChatRole.You, content);

    internal AiChatHistoryEntry AddAssistant(string content) => AddEntry(AiChatRole.Ai, content);

    /// <summary>
    /// All four append methods share this path. A null timestamp is passed to the entry constructor
    /// as is, and Changed fires once for each added entry.
    /// </summary>
    internal AiChatHistoryEntry AddEntry(
        AiChatRole role,
        string content,
        DateTimeOffset? timestamp = null)
    {
        AiChatHistoryEntry entry = new(role, content, timestamp);
        _entries.Add(entry);
        NotifyChanged();
        return entry;
    }

    /// <summary>
    /// Removes all stored messages.
    /// </summary>
    public void Clear()
    {
        // Returning early on an empty list means Clear raises no Changed event when nothing was
        // removed.
        if (_entries.Count == 0)
        {
            return;
        }

        _entries.Clear();
        NotifyChanged();
    }

    /// <summary>
    /// Replaces entries with a restored conversation.
    /// </summary>
    public void RestoreFrom(IEnumerable<AiChatHistoryEntry>? entries)
    {
        _entries.Clear();
        if (entries is not null)
        {
            foreach (AiChatHistoryEntry entry in entries)
            {
                // Null entries and entries with blank content are dropped, so restoring [null,
                // entry with "  "] leaves an empty list. The other entries are rebuilt as new
                // entries with the same role, content and timestamp.
                if (entry is null || string.IsNullOrWhiteSpace(entry.Content))
                {
                    continue;
                }

                _entries.Add(new AiChatHistoryEntry(entry.Role, entry.Content, entry.Timestamp));
            }
        }

        // Unlike Clear, this raises Changed every time, even when the list was empty and stays
        // empty.
        NotifyChanged();
    }

    private void NotifyChanged() => Changed?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Condenses the transcript into a short assistant context via one model call and replaces history with it.
    /// </summary>
    public async Task<string?> SummarizeAsync(CancellationToken cancellationToken = default)
    {
        // An empty history returns null without calling the client, so callers can tell "nothing
        // to summarize" apart from a summary.
        if (_entries.Count == 0)
        {
            return null;
        }

        string summary = await Client.CompleteAsync(
                Resources.SummarizeHistoryPrompt,
                cancellationToken: cancellationToken)
            .ConfigureAwait(false);
        // A blank reply is replaced by a localized fallback; otherwise only trailing whitespace is
        // trimmed.
        string normalized = string.IsNullOrWhiteSpace(summary)
            ? ChatStrings.AiChatHistorySummaryFallback
            : summary.TrimEnd();

        // Clearing and then adding raises Changed twice and leaves exactly one Ai entry, which
        // holds the returned text.
        Clear();
        AddEntry(AiChatRole.Ai, normalized);
        return normalized;
    }

    /// <summary>
    /// Markdown export of the full transcript.
    /// </summary>
    public string ToMarkdown(IFormatProvider? formatProvider = null)
    {
        if (_entries.Count == 0)
        {
            return string.Empty;
        }

        formatProvider ??= System.Globalization.CultureInfo.CurrentUICulture;
        string youLabel = Resources.Label_You;
        string aiLabel = Resources.Label_Ai;
        StringBuilder sb = new();
        for (int i = 0; i < _entries.Count; i++)
        {
            AiChatHistoryEntry entry = _entries[i];
            // The separator goes only between entries, so a two-entry transcript has one separator
            // and none before the first header.
            if (i > 0)
            {
                sb.Append(ChatStrings.MarkdownConversationEntrySeparator).AppendLine();
                sb.AppendLine();
            }

            string author = entry.Role == AiChatRole.You ? youLabel : aiLabel;
            // Timestamps are shown in local time and formatted with the caller's provider, or with
            // the current UI culture when none is given.
            string timestamp = entry.Timestamp
                .ToLocalTime()
                .ToString(ChatStrings.MarkdownConversationTimestampFormat, formatProvider);
            // Only user text is escaped. Assistant text is written as is, so any Markdown it
            // contains still renders.
            string body = entry.Role == AiChatRole.You
                ? EscapeMarkdownUserBody(entry.Content)
                : entry.Content;

            sb.Append(ChatStrings.MarkdownConversationEntryHeaderStart)
                .Append(timestamp)
                .Append(ChatStrings.MarkdownConversationEntryHeaderMid)
                .Append(author)
                .Append(ChatStrings.MarkdownConversationEntryHeaderEnd)
                .AppendLine()
                .AppendLine()
                .Append(body)
                .AppendLine()
                .AppendLine();
        }

        return sb.ToString();
    }

    /// <summary>
    /// Converts the in-memory transcript to API message tuples.
    /// </summary>
    public IReadOnlyList<(string Role, string Content)> ToApiMessages()
    {
        List<(string Role, string Content)> messages = new(_entries.Count);
        for (int i = 0; i < _entries.Count; i++)
        {
            AiChatHistoryEntry entry = _entries[i];
            // Entries map one to one in stored order, and each entry supplies its own role text.
            messages.Add((entry.GetRoleLabel(), entry.Content));
        }

        return messages;
    }

    private static string EscapeMarkdownUserBody(string content)
    {
        if (string.IsNullOrEmpty(content))
        {
            return content;
        }

        StringBuilder sb = new(content.Length + 8);
        foreach (char ch in content)
        {
            // Each of these characters gets a backslash in front of it, so "a_b*" becomes
            // "a\_b\*". Null or empty input was already returned unchanged above.
            if (ch is '\\' or '`' or '*' or '_' or '[' or ']' or '#' or '|' or '>')
            {
                sb.Append('\\');
            }

            sb.Append(ch);
        }

        return sb.ToString();
    }
}
