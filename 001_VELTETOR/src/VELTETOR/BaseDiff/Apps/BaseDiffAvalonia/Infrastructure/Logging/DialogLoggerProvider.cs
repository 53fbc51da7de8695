namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;

// Surfaces library-level errors to the user without coupling the
// non-UI library assemblies (ScriptGenerator, MetadataExplorer) to
// Avalonia.
public partial class DialogLoggerProvider : Microsoft.Extensions.Logging.ILoggerProvider
{
    private readonly string _appName;

    public DialogLoggerProvider(string appName) => _appName = appName;

    /// <summary>
    /// The category name is ignored; each logger only carries the application name for the dialog.
    /// </summary>
    public Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName)
        => new DialogLogger(_appName);

    public void Dispose() { }

    private partial class DialogLogger(string appName) : Microsoft.Extensions.Logging.ILogger
    {
        /// <summary>
        /// Scopes are not tracked; returning null means any using block around BeginScope gets
        /// nothing to dispose.
        /// </summary>
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        /// <summary>
        /// Every level counts as enabled, so filtering by level has to come from the logging
        /// configuration, not from this logger.
        /// </summary>
        public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel) => true;

    }

    private static Avalonia.Controls.Window? GetActiveWindow()
    {
        if (Avalonia.Application.Current?.ApplicationLifetime
                is not Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop)
            return null;

        // Prefer the window that actually has OS focus; falls back to MainWindow.
        foreach (var w in desktop.Windows)
            if (w is not null && w.IsActive) return w;
        return desktop.MainWindow;
    }

    private static async Task ShowAsync(string appName, string message, Views.MessageDialogKind kind)
    {
        // Any failure while showing the dialog is swallowed, so reporting a problem can never
        // throw back into the caller.
        try
        {
            var owner = GetActiveWindow();
            // With no desktop lifetime and no window there is nothing to own a modal, so the
            // message is dropped.
            if (owner is null) return;
            await new Views.MessageDialog(appName, message,
                    Views.MessageDialogButtons.Ok, kind)
                .ShowDialog(owner);
            // Some compositors don't reliably give focus back to the owning window
            // after a modal closes; without this the user has to alt-tab to unblock
            // further interaction with the parent.
            Views.MessageDialog.RestoreOwnerFocusAfterModal(owner);
        }
        catch { }
    }
}
