/*
 * Takes questions from the input box, builds or reuses a chat client from the saved settings, and
 * redraws the markdown viewer whenever that client's history raises Changed. Send and summarize
 * share one cancellation source and one busy state. The progress bar shows that state, and its
 * visibility is also the check that blocks overlapping requests. When settings change, the client
 * is replaced and the earlier entries are copied into the new one. History redraws run on the UI
 * thread, and the wrapping and scroll fixes are posted at Loaded priority so they run after the
 * viewer has built its visual tree.
 */
using App;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Avalonia.VisualTree;
using AvaloniaEdit;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Chat;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;
using Markdown.Avalonia;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

/// <summary>
/// Non-modal AI chat window.
/// Sends questions to the configured AI provider and shows the accumulated
/// chat history as a single markdown document.
/// </summary>
public partial class AiChatWindow : Window
{
    /// <summary>
    /// Gap kept between this window and the right and bottom edges of the owner or screen; also the
    /// default extra bottom offset.
    /// </summary>
    private const int CornerInset = 20;
    /// <summary>
    /// Used as the bottom offset instead when the main window's status match bar is visible, which
    /// lifts the chat above that bar.
    /// </summary>
    private const int DockAboveStatusBarHeight = 52;

    /// <summary>
    /// Cancelled and replaced by each send or summarize, and cancelled by Clear and on closing.
    /// </summary>
    private CancellationTokenSource? busyCts;
    /// <summary>
    /// Null until first needed; its ChatHistory's Changed event drives every redraw of the viewer.
    /// </summary>
    private IAiChatClient? client;

    public AiChatWindow()
    {
        InitializeComponent();
        Title = Lang.Resources.AiChat_Title;
        WindowKeyBinding.BindEnterKey(this, null);
        Opened += OnWindowOpened;
        SendButton.Click += OnSendClicked;
        SummarizeButton.Click += OnSummarizeClicked;
        ClearButton.Click += OnClearClicked;
        // A tunnel handler sees Enter before the text box handles the key itself, so a plain Enter
        // can send instead of typing a newline.
        InputBox.AddHandler(KeyDownEvent, OnInputKeyDown, RoutingStrategies.Tunnel);
        Closing += OnWindowClosing;
        // Runs once here so Summarize and Clear start disabled while there is no history.
        UpdateButtonsEnabled();
    }

    private void OnWindowClosing(object? sender, WindowClosingEventArgs e)
    {
        // A pending request is cancelled before the client is disposed; DisposeClient also
        // detaches the Changed handler.
        busyCts?.Cancel();
        busyCts?.Dispose();
        busyCts = null;
        DisposeClient();
    }

    private void OnWindowOpened(object? sender, EventArgs e)
    {
        // The owner is set only when the main window is a different window, so the window never
        // becomes its own owner.
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop &&
            desktop.MainWindow is { } ownerWindow &&
            !ReferenceEquals(ownerWindow, this))
            Owner = ownerWindow;

        PositionWindow();
        Dispatcher.UIThread.Post(FocusInputBox, DispatcherPriority.Input);
    }

    private void PositionWindow()
    {
        // Bounds can still be zero at this point, so a 340x440 size is assumed. Example: owner at
        // (100,50), sized 1200x800, chat 340x440, status bar visible: X = 100+1200-340-20 = 940, Y
        // = 50+800-440-20-52 = 338.
        var width = (int)Bounds.Width;
        var height = (int)Bounds.Height;
        if (width <= 0) width = 340;
        if (height <= 0) height = 440;

        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop &&
            desktop.MainWindow is { } ownerWindow)
        {
            var owner = ownerWindow.Position;
            var ownerWidth = (int)ownerWindow.Bounds.Width;
            var ownerHeight = (int)ownerWindow.Bounds.Height;
            var bottomOffset = ownerWindow is MainWindow { StatusMatchBar.IsVisible: true }
                ? DockAboveStatusBarHeight
                : CornerInset;
            Position = new PixelPoint(
                owner.X + ownerWidth - width - CornerInset,
                owner.Y + ownerHeight - height - CornerInset - bottomOffset);
            return;
        }

        // With no main window the window is placed in the screen's working area; if no screen is
        // found, the position is left unchanged.
        var screen = Screens.ScreenFromWindow(this) ?? Screens.Primary;
        if (screen is null) return;

        var workingArea = screen.WorkingArea;
        Position = new PixelPoint(
            workingArea.X + workingArea.Width - width - CornerInset,
            workingArea.Y + workingArea.Height - height - CornerInset);
    }

    private void OnInputKeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
    {
        // Only a plain Enter sends; Shift+Enter goes through to the text box.
        if (e.Key != Avalonia.Input.Key.Enter || e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Shift))
            return;

        // Marking the event handled keeps the text box from also acting on this Enter.
        e.Handled = true;
        _ = SendAsync();
    }

    private void OnSendClicked(object? sender, RoutedEventArgs e)
    {
        _ = SendAsync();
    }

    private void OnSummarizeClicked(object? sender, RoutedEventArgs e)
    {
        _ = SummarizeAsync();
    }

    private async Task SendAsync()
    {
        // A visible progress bar means a request is running, so a second send is ignored.
        if (ProgressBar.IsVisible)
            return;

        var question = InputBox.Text?.Trim();
        if (string.IsNullOrWhiteSpace(question))
        {
            FocusInput();
            return;
        }

        var options = TryGetConfiguredOptions();
        // The input is cleared even without a configuration, because the question then goes into
        // the history next to the hint.
        InputBox.Text = string.Empty;

        if (options is null)
        {
            // No usable configuration — append the question + a "configure first" hint
            // so the user still sees their own input in the doc.
            AppendHistory(question);
            FocusInput();
            return;
        }

        busyCts?.Cancel();
        busyCts = new CancellationTokenSource();
        var cancellationToken = busyCts.Token;

        // The client may be replaced here if the settings changed since the last request; the
        // history is carried over.
        var chatClient = EnsureClient(options);
        SetBusy(true);

        try
        {
            // The returned result is not used; the view updates through the history's Changed
            // event.
            await chatClient.AskAsync(question, cancellationToken: cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Window closed or Clear invalidated this send — nothing to surface.
        }
        catch (Exception ex)
        {
            // Any failure other than cancellation is turned into a user-facing message and shown
            // in a warning dialog.
            await MessageDialog.ShowWarning(this, AiErrorMessages.GetErrorMessage(ex), Lang.Resources.AiChat_Title);
        }
        finally
        {
            SetBusy(false);
            // Focus goes back to the input unless the user has moved it into the viewer.
            if (!MarkdownViewer.IsFocused)
                FocusInput();
        }
    }

    private void OnClearClicked(object? sender, RoutedEventArgs e)
    {
        if (ProgressBar.IsVisible)
            return;

        // There is nothing to clear when no client exists or its history is empty.
        if (client is null || client.ChatHistory.Count == 0)
            return;

        busyCts?.Cancel();
        client.ChatHistory.Clear();
        FocusInput();
    }

    private async Task SummarizeAsync()
    {
        if (ProgressBar.IsVisible)
            return;

        // Summarizing needs existing history, so it never creates the first client.
        if (client is null || client.ChatHistory.Count == 0)
            return;

        var options = TryGetConfiguredOptions();
        if (options is null)
        {
            // Without a configuration only the hint is appended, with no question.
            AppendHistory();
            return;
        }

        busyCts?.Cancel();
        busyCts = new CancellationTokenSource();
        var cancellationToken = busyCts.Token;

        var chatClient = EnsureClient(options);
        SetBusy(true);

        try
        {
            await chatClient.ChatHistory.SummarizeAsync(cancellationToken);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            await MessageDialog.ShowWarning(this, AiErrorMessages.GetErrorMessage(ex), Lang.Resources.AiChat_Title);
        }
        finally
        {
            SetBusy(false);
            if (!MarkdownViewer.IsFocused)
                FocusInput();
        }
    }

    private AiChatOptions? TryGetConfiguredOptions()
    {
        // Settings are reloaded on every call, so edits take effect on the next request.
        var options = AiChatSettings.Load();
        if (options is null || !options.IsConfigured())
            return null;

        // A blank prompt is defaulted before OptionsMatch sees it, so the defaulted value is what
        // gets compared.
        if (string.IsNullOrWhiteSpace(options.SystemPrompt))
            options.SetDefaultSystemPrompt();
        return options;
    }

    /// <summary>Appends a "configure first" suggestion to the aggregated markdown doc.</summary>
    private void AppendHistory(string? question = null)
    {
        // This overload keeps any existing client as it is, including one created from real
        // settings.
        var chatClient = EnsureClient();
        if (!string.IsNullOrWhiteSpace(question))
            chatClient.ChatHistory.AppendUser(question);
        chatClient.ChatHistory.AppendAssistant(AiErrorMessages.GetConfigurationMessage(AiChatSettings.Load()));
    }

    private IAiChatClient EnsureClient()
    {
        if (client is not null) return client;

        // With no configuration there are no real options, so a default client of the default
        // provider (which needs no API key) is created only to hold the history and the hint.
        // EnsureClient(options) replaces it once settings are usable.
        var defaults = AiChatClientFactory.CreateDefaultOptions(AiChatClientFactory.DefaultAiProvider);
        client = AiChatClientFactory.Create(defaults);
        client.ChatHistory.Changed += OnHistoryChanged;
        return client;
    }

    private IAiChatClient EnsureClient(AiChatOptions options)
    {
        // A difference in any compared field forces a new client.
        if (client is not null && OptionsMatch(client.Options, options))
            return client;

        // The entries are copied into a list before the old client is disposed.
        var previousHistory = client?.ChatHistory.Entries.ToList();
        DisposeClient();

        client = AiChatClientFactory.Create(options);
        client.ChatHistory.Changed += OnHistoryChanged;
        if (previousHistory is { Count: > 0 })
            client.ChatHistory.RestoreFrom(previousHistory);
        return client;
    }

    /// <summary>
    /// Strings are compared ordinally, so a change only in letter case still counts as different
    /// settings.
    /// </summary>
    private static bool OptionsMatch(AiChatOptions current, AiChatOptions requested) =>
        current.Provider == requested.Provider &&
        string.Equals(current.ApiKey, requested.ApiKey, StringComparison.Ordinal) &&
        string.Equals(current.Model, requested.Model, StringComparison.Ordinal) &&
        string.Equals(current.BaseUrl, requested.BaseUrl, StringComparison.Ordinal) &&
        current.Temperature.Equals(requested.Temperature) &&
        current.TimeoutSeconds == requested.TimeoutSeconds &&
        string.Equals(current.SystemPrompt, requested.SystemPrompt, StringComparison.Ordinal) &&
        string.Equals(current.SqlDialectTranslationRules, requested.SqlDialectTranslationRules, StringComparison.Ordinal);

    private void DisposeClient()
    {
        if (client is null) return;
        // The handler is detached before disposal so the old client can no longer trigger redraws.
        client.ChatHistory.Changed -= OnHistoryChanged;
        client.Dispose();
        client = null;
    }

    private void OnHistoryChanged(object? sender, EventArgs e)
    {
        // Changed may be raised off the UI thread while a request is awaited, so the redraw is
        // posted in that case.
        if (Dispatcher.UIThread.CheckAccess())
            RefreshHistoryView();
        else
            Dispatcher.UIThread.Post(RefreshHistoryView);
    }

    private void FocusInputBox() => InputBox.Focus();

    private void FocusInput() =>
        Dispatcher.UIThread.Post(() =>
        {
            // The check matters because the input is disabled while busy; in that case focus is
            // skipped.
            if (InputBox.IsEnabled)
                InputBox.Focus();
        }, DispatcherPriority.Input);

    private void SetBusy(bool busy)
    {
        ProgressBar.IsVisible = busy;
        // Send and the input follow the busy flag directly; Summarize and Clear also depend on the
        // history.
        SendButton.IsEnabled = !busy;
        InputBox.IsEnabled = !busy;
        UpdateButtonsEnabled();
    }

    private void UpdateButtonsEnabled()
    {
        // Enabled only when idle and the history has at least one entry.
        var enabled = !ProgressBar.IsVisible &&
                      (client?.ChatHistory.Count ?? 0) > 0;
        SummarizeButton.IsEnabled = enabled;
        ClearButton.IsEnabled = enabled;
    }

    private void RefreshHistoryView()
    {
        // The whole history is re-rendered as one document on each change.
        MarkdownViewer.Markdown = client?.ChatHistory.ToMarkdown() ?? string.Empty;
        UpdateButtonsEnabled();
        ResetContentLayout();
        ScrollHistoryToEnd();
    }

    /// <summary>Re-applies highlighter overrides and scroll policy after each history markdown update.</summary>
    private void ResetContentLayout()
    {
        // Loaded priority lets the viewer create its code-block editors before they are adjusted.
        Dispatcher.UIThread.Post(
            ApplyHistoryScrollPolicy,
            DispatcherPriority.Loaded);
    }

    private void ScrollHistoryToEnd()
    {
        Dispatcher.UIThread.Post(
            ApplyHistoryScroll,
            DispatcherPriority.Loaded);
    }

    private void ApplyHistoryScrollPolicy()
    {
        // Each code-block editor wraps its text and shows no horizontal scroll bar.
        foreach (var editor in MarkdownViewer.GetVisualDescendants().OfType<TextEditor>())
        {
            editor.WordWrap = true;
            editor.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            SqlTextEditorBehaviors.AttachIfNeeded(editor);
        }

        foreach (var scrollViewer in MarkdownViewer.GetVisualDescendants().OfType<ScrollViewer>())
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
    }

    private void ApplyHistoryScroll()
    {
        // The first ScrollViewer found is treated as the one for the whole document.
        var scrollViewer = MarkdownViewer.FindDescendantOfType<ScrollViewer>();
        if (scrollViewer is null)
            return;

        var extent = scrollViewer.Extent;
        var viewport = scrollViewer.Viewport;
        // Scrolls to the bottom, e.g. extent 1500 and viewport 400 give offset 1100; content
        // shorter than the viewport gives 0.
        scrollViewer.Offset = new Avalonia.Vector(
            0,
            Math.Max(0, extent.Height - viewport.Height));
    }
}
