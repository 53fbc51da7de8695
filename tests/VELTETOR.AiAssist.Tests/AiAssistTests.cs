/*
 * Runs the chat client and the update-script translator for each provider through
 * AiChatClientFactory against the fixture's HTTP server. That server answers by echoing the
 * question and the roles of the messages it received. The tests can therefore check what each
 * request carried: the system prompt, earlier turns, a summary, or a schema snippet. They also
 * check the history, Markdown export, SQL extraction, and how empty answers and HTTP errors become
 * AiClientException.
 */
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Dialect;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;

namespace VELTETOR.AiAssist.Tests;

/// <summary>
/// Chat and translation through the factory against the stand-in AI server (stubs/ai_server.py).
/// </summary>
public sealed class AiAssistTests(AiServerFixture server) : IClassFixture<AiServerFixture>
{
    /// <summary>
    /// The token is cancelled when the test run is cancelled, so pending HTTP calls stop with it.
    /// </summary>
    private static CancellationToken Ct => TestContext.Current.CancellationToken;

    /// <summary>
    /// Options start from the provider's defaults, but the base URL is redirected to the fixture or
    /// to the given URL. Every provider except Ollama gets an API key.
    /// </summary>
    private AiChatOptions OptionsFor(AiProvider provider, string baseUrl = null)
    {
        AiChatOptions options = AiChatClientFactory.CreateDefaultOptions(provider);
        options.BaseUrl = baseUrl ?? server.BaseUrl;
        if (provider != AiProvider.Ollama)
        {
            options.ApiKey = "test-key";
        }

        return options;
    }

    [Theory]
    [InlineData(AiProvider.Ollama)]
    [InlineData(AiProvider.OpenAi)]
    [InlineData(AiProvider.Kimi)]
    public async Task AskTwice_HistoryHoldsBothTurns_AndRequestCarriesSystemPromptAndEarlierTurns(AiProvider provider)
    {
        using IAiChatClient client = AiChatClientFactory.Create(OptionsFor(provider));

        string first = await client.AskAsync("first question", cancellationToken: Ct);
        string second = await client.AskAsync("second question", cancellationToken: Ct);

        // The first request carries only the system prompt and the question.
        Assert.Equal("You said: first question (roles: system,user)", first);
        // The second request also carries the first question and its answer, so earlier turns are
        // sent again.
        Assert.Equal("You said: second question (roles: system,user,assistant,user)", second);
        // The system prompt is sent but not kept in the history, which holds only the four turns
        // in order.
        Assert.Equal(
            [(AiChatRole.You, "first question"), (AiChatRole.Ai, first), (AiChatRole.You, "second question"), (AiChatRole.Ai, second)],
            client.ChatHistory.Entries.Select(e => (e.Role, e.Content)));

        // A one-off question after those turns still carries its schema snippet.
        Assert.Contains("Question:\nthird question\n\nDatabase schema:\nt(id int)", await client.CompleteAsync("third question", "t(id int)", Ct));
    }

    [Theory]
    [InlineData(AiProvider.Ollama)]
    [InlineData(AiProvider.OpenAi)]
    public async Task Summarize_ReplacesHistoryWithOneAssistantEntry_SentAsContextLater(AiProvider provider)
    {
        using IAiChatClient client = AiChatClientFactory.Create(OptionsFor(provider));
        await client.AskAsync("first question", cancellationToken: Ct);

        string summary = await client.ChatHistory.SummarizeAsync(Ct);

        // The echoed request shows the client sent a summarize instruction as the question.
        Assert.StartsWith("You said: Summarize the conversation above", summary);
        // Summarizing replaces the whole history with a single AI entry holding the summary.
        AiChatHistoryEntry entry = Assert.Single(client.ChatHistory.Entries);
        Assert.Equal((AiChatRole.Ai, summary), (entry.Role, entry.Content));

        // The summary goes out behind a user turn holding the summary context prefix.
        string next = await client.AskAsync("next question", cancellationToken: Ct);
        // The four roles show the first question is no longer sent; only the summary stands for
        // it.
        Assert.EndsWith("(roles: system,user,assistant,user)", next);
    }

    [Theory]
    [InlineData(AiProvider.Ollama)]
    [InlineData(AiProvider.OpenAi)]
    public async Task ToMarkdown_ExportsBothTurns_EscapingUserText(AiProvider provider)
    {
        using IAiChatClient client = AiChatClientFactory.Create(OptionsFor(provider));
        // The asterisk checks that user text is escaped for Markdown.
        string answer = await client.AskAsync("a*b", cancellationToken: Ct);

        string markdown = client.ChatHistory.ToMarkdown();

        // Entries are split by the "---" line between newlines, so two turns give exactly two
        // parts.
        string[] parts = markdown.Split(Environment.NewLine + "---" + Environment.NewLine);
        Assert.Equal(2, parts.Length);
        Assert.StartsWith("### ", parts[0]);
        // Each header names the role, followed by a colon and a blank line. "a*b" comes out as
        // "a\*b".
        Assert.Contains(" - You:" + Environment.NewLine + Environment.NewLine + "a\\*b", parts[0]);
        Assert.Contains(" - AI:" + Environment.NewLine + Environment.NewLine + answer, parts[1]);
    }

    [Theory]
    [InlineData(AiProvider.Ollama)]
    [InlineData(AiProvider.OpenAi)]
    public async Task TranslateItem_ReturnsSqlFromTheAnswer(AiProvider provider)
    {
        // The generated script has leading spaces and a trailing newline.
        UpdateScriptItem item = new() { UpdateScriptGenerated = "  CREATE TABLE t (id int);\n" };

        string sql = await UpdateScriptAiTranslator.TranslateItemAsync(item, SqlDialectTranslation.ToPostgreSql, OptionsFor(provider), Ct);

        // Only the trimmed SQL comes back, not the rest of the echoed answer.
        Assert.Equal("CREATE TABLE t (id int);", sql);
    }

    [Theory]
    [InlineData(AiProvider.Ollama)]
    [InlineData(AiProvider.OpenAi)]
    public async Task Translate_EmptyAnswerOrHttpError_ThrowsAiClientException(AiProvider provider)
    {
        AiChatOptions emptyModel = OptionsFor(provider);
        // The model name "empty" makes the fixture return an empty answer.
        emptyModel.Model = "empty";
        AiClientException empty = await Assert.ThrowsAsync<AiClientException>(
            () => UpdateScriptAiTranslator.TranslateAsync("SELECT 1;", DatabaseType.MSSQL, emptyModel, Ct));
        // An empty answer is reported by the message text itself as the error key.
        Assert.Equal(ChatStrings.MsgSqlDialectTranslationEmpty, empty.ErrorKey);

        // An unknown path makes the server answer 404.
        AiClientException http = await Assert.ThrowsAsync<AiClientException>(
            () => UpdateScriptAiTranslator.TranslateAsync("SELECT 1;", DatabaseType.MSSQL, OptionsFor(provider, server.BaseUrl + "/missing"), Ct));
        // The exception carries the HTTP status and the response body.
        Assert.Equal((AiErrorKeys.HttpError, 404), (http.ErrorKey, http.HttpStatusCode));
        Assert.Contains("unknown path", http.HttpResponseBody);
    }
}
