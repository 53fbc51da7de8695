/*
 * Drives the AI chat window, its settings dialog and the migration editor's translate button in
 * the headless Avalonia app against the HTTP server from AiServerFixture, which xUnit creates once
 * for this class. Each test first saves Ollama settings through AiChatSettings with the base URL
 * it needs, because the windows read that URL from the saved settings and all tests share one
 * settings file. Answers arrive on other threads, so the tests poll with Until instead of
 * asserting right after a click.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using VELTETOR.AiAssist.Tests;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;
using Lang = VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;

namespace VELTETOR.Desktop.Tests;

/// <summary>
/// The AI chat, its settings dialog and the editors' AI translation against the stand-in AI server.
/// </summary>
public class AiTests : IClassFixture<AiServerFixture>
{
    /// <summary>
    /// Its BaseUrl is written into the saved settings so the windows reach the fixture's server.
    /// </summary>
    private readonly AiServerFixture _aiServer;

    public AiTests(AiServerFixture aiServer) => _aiServer = aiServer;

    /// <summary>
    /// Raises the click routed event directly, which runs the button's handlers without any pointer
    /// input on the headless platform.
    /// </summary>
    private static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    /// <summary>
    /// Starts from the provider's default options so that only the base URL differs, then saves
    /// them where the windows load them from.
    /// </summary>
    private static void SaveOllamaSettings(string baseUrl)
    {
        var options = AiChatClientFactory.CreateDefaultOptions(AiProvider.Ollama);
        options.BaseUrl = baseUrl;
        AiChatSettings.Save(options);
    }

    /// <summary>
    /// Lets the dispatcher run until the condition holds (the requests answer on other threads).
    /// </summary>
    internal static async Task Until(Func<bool> condition)
    {
        // Checks every 20 ms and fails once 20000 ms have passed, which is about 1000 checks.
        for (var waited = 0; !condition(); waited += 20)
        {
            Assert.True(waited < 20000, "Timed out.");
            await Task.Delay(20);
        }
    }

    [AvaloniaFact]
    public void SettingsDialog_SavesUsableSettings_AndKeepsUnusableOnesOpen()
    {
        SaveOllamaSettings("http://127.0.0.1:1");
        var dialog = new AiChatSettingsWindow();
        dialog.Show();

        // An empty model makes the dialog refuse OK. The validation text shows, and the base URL
        // saved earlier is unchanged, which shows that nothing was saved.
        dialog.BaseUrlBox.Text = _aiServer.BaseUrl;
        dialog.ModelBox.Text = "";
        Click(dialog.OkButton);

        Assert.True(dialog.ValidationText.IsVisible);
        Assert.Equal("http://127.0.0.1:1", AiChatSettings.Load().BaseUrl);

        // Once a model is given, OK closes the dialog and saves the base URL and the model
        // together.
        dialog.ModelBox.Text = "stand-in";
        Click(dialog.OkButton);

        Assert.False(dialog.IsVisible);
        var saved = AiChatSettings.Load();
        Assert.Equal((_aiServer.BaseUrl, "stand-in"), (saved.BaseUrl, saved.Model));
    }

    [AvaloniaFact]
    public async Task Chat_Asks_Summarizes_AndClears()
    {
        SaveOllamaSettings(_aiServer.BaseUrl);
        var window = new AiChatWindow();
        window.Show();

        window.InputBox.Text = "Which tables differ?";
        Click(window.SendButton);
        // The reply contains the question, so finding it in the rendered markdown shows that the
        // round trip finished.
        await Until(() => window.MarkdownViewer.Markdown.Contains("You said: Which tables differ?"));

        Click(window.SummarizeButton);
        await Until(() => window.MarkdownViewer.Markdown.Contains("You said: Summarize"));
        // The history became one assistant entry.
        Assert.DoesNotContain("Which tables differ?", window.MarkdownViewer.Markdown);

        // Clearing empties the rendered history at once and disables Summarize.
        Click(window.ClearButton);
        Assert.Equal(string.Empty, window.MarkdownViewer.Markdown);
        Assert.False(window.SummarizeButton.IsEnabled);
    }

    [AvaloniaFact]
    public async Task Chat_WarnsWhenTheServiceCannotBeReached()
    {
        SaveOllamaSettings("http://127.0.0.1:1");
        var window = new AiChatWindow();
        window.Show();

        window.InputBox.Text = "Anyone there?";
        Click(window.SendButton);
        // The failure is shown in a dialog owned by the chat window. The progress bar is still
        // visible while that dialog is open and hides after it closes.
        await Until(() => window.OwnedWindows.OfType<MessageDialog>().Any());

        var warning = window.OwnedWindows.OfType<MessageDialog>().Single();
        Assert.Equal(Lang.Resources.AiChat_Title, warning.Title);
        Assert.True(window.ProgressBar.IsVisible);
        warning.Close();
        await Until(() => !window.ProgressBar.IsVisible);
    }

    /// <summary>
    /// The migration editor's translate button sends the item's script to the AI and writes the
    /// answer into its custom script.
    /// </summary>
    [AvaloniaFact]
    public async Task Translation_WritesTheTranslatedScriptIntoTheEditor()
    {
        SaveOllamaSettings(_aiServer.BaseUrl);
        // The project is created but not reloaded. The editor only needs it together with the
        // item's generated script.
        var connection = new DatabaseConnection { DatabaseType = DatabaseType.PostgreSQL, ServerName = "127.0.0.1", Port = 5432, DatabaseName = "shop" };
        var project = CompareProject.Create(connection, connection, new MetadataOptions());
        var item = new MigrationScriptItem { UpdateScriptGenerated = "ALTER TABLE shop.orders ADD note text;" };
        var editor = new MigrateScriptQueryEditorWindow();
        editor.SetData(item, project);
        editor.Show();

        var toMssql = editor.FindControl<Button>("ToMssqlButton")!;
        Assert.True(toMssql.IsVisible && toMssql.IsEnabled);
        Click(toMssql);
        // The answer equals the script that was sent, so the custom script ends up identical to
        // the generated one, and the busy overlay is hidden by then.
        await Until(() => !string.IsNullOrEmpty(item.UpdateScriptCustom));

        Assert.Equal("ALTER TABLE shop.orders ADD note text;", item.UpdateScriptCustom);
        Assert.False(editor.FindControl<Border>("BusyBorder")!.IsVisible);
    }
}
