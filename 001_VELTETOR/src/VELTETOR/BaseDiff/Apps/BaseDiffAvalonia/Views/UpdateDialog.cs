/*
 * Presents an available update as a modal window and lets the user ignore that version, postpone,
 * open the changelog or download the update. The two-argument constructor stores the update data
 * and the link in fields and fills three text blocks; the click and pointer handlers read those
 * fields later. Download_Click checks the link and picks a destination: a user-chosen zip path
 * when the app runs portable, otherwise a uniquely named file in the temp folder. It then streams
 * the HTTP response to disk and closes, first launching the file when it is not portable.
 * ShowAsync finds an owner window and awaits the dialog.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Updates.Model;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Diagnostics;
using System.Reflection;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

public partial class UpdateDialog : Window
{
    private static readonly ILogger Logger = LoggerManager.GetLogger(typeof(UpdateDialog));

    private UpdateInfo? _updateData;
    private string? _downloadUrl;
    private string? _latestVersion;
    /// <summary>
    /// Guards against a second click starting a parallel download while the first is still
    /// awaiting; the finally block of Download_Click resets it.
    /// </summary>
    private bool _isDownloading = false;

    public UpdateDialog()
    {
        AvaloniaXamlLoader.Load(this);
        global::App.WindowKeyBinding.BindEnterKey(this, null);

        // Center on screen
        this.Opened += (_, _) =>
        {
            // Posting at Loaded priority defers centering until layout has run, so Bounds usually
            // holds the real size; CenterOnScreen falls back to Width/Height or fixed sizes
            // otherwise.
            Dispatcher.UIThread.Post(CenterOnScreen, DispatcherPriority.Loaded);
        };
    }

    /// <summary>
    /// Chains to the parameterless constructor so the XAML controls exist before FindControl looks
    /// them up below.
    /// </summary>
    public UpdateDialog(UpdateInfo data, string downloadUrl) : this()
    {
        _updateData = data;
        _downloadUrl = downloadUrl;
        // data is read with ?. so a null UpdateInfo leaves _latestVersion null instead of throwing
        // here.
        _latestVersion = data?.LatestVersion;

        var headerMessage = this.FindControl<TextBlock>("HeaderMessage");
        var releasedMessage = this.FindControl<TextBlock>("ReleasedMessage");
        var downloadInfo = this.FindControl<TextBlock>("DownloadInfo");

        var appName = Assembly.GetExecutingAssembly().GetName().Name ?? "BaseDiff";
        var versionForDisplay = _latestVersion ?? "1.0.7";
        if (!string.IsNullOrEmpty(_latestVersion) && Version.TryParse(_latestVersion, out var parsedVersion))
        {
            versionForDisplay = parsedVersion.ToString(3);
        }

        // Each lookup is null-checked, so a missing named control just leaves that text unset.
        if (headerMessage != null)
        {
            headerMessage.Text = Lang.Resources.UpdateDialog_Updated;
        }

        if (releasedMessage != null)
        {
            releasedMessage.Text = string.Format(Lang.Resources.UpdateDialog_Released, appName + " " + versionForDisplay);
        }

        if (downloadInfo != null)
        {
            downloadInfo.Text = Lang.Resources.UpdateDialog_DownloadNow;
        }
    }

    private void Ignore_Click(object? sender, RoutedEventArgs e)
    {
        // Track ignored version
        if (!string.IsNullOrEmpty(_latestVersion))
        {
            // Only a non-empty version is recorded; with none, Ignore behaves like Later.
            UpdateCheckSettings.AddIgnoredVersion(_latestVersion);
        }

        this.Close();
    }

    private void Later_Click(object? sender, RoutedEventArgs e) => Close();

    private async void ChangelogLink_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(_updateData?.ChangelogUrl))
            {
                // UseShellExecute hands the URL to the operating system's default handler, which
                // opens a web address in the browser.
                Process.Start(new ProcessStartInfo
                {
                    FileName = _updateData.ChangelogUrl,
                    UseShellExecute = true
                });
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged; the dialog stays open and the user sees no message.
            Logger.LogError(ex, Lang.Resources.UpdateDialog_Log_OpenChangelogFailed);
        }
    }

    private async void Download_Click(object? sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(_downloadUrl) || _isDownloading)
            return;

        if (!IsSafeDownloadScheme(_downloadUrl))
        {
            Logger.LogWarning("Rejected a download link with an unsupported scheme.");
            return;
        }

        var progressText = this.FindControl<TextBlock>("DownloadInfo");
        // Set before the first await so a click during the picker or the transfer is rejected by
        // the check above.
        _isDownloading = true;
        SetDownloadInProgress(true);

        string? tempPath = null;
        // Portable mode saves the zip to a picked path and keeps it unopened; otherwise the file
        // goes to the temp folder and is launched after download.
        var isPortable = AppSettingsStorage.IsPortable;
        try
        {
            string? selectedPath = null;
            if (isPortable)
            {
                var topLevel = TopLevel.GetTopLevel(this);
                if (topLevel?.StorageProvider == null)
                {
                    Logger.LogWarning(Lang.Resources.UpdateDialog_Log_NoStorageProvider);
                    if (progressText != null)
                        progressText.Text = Lang.Resources.UpdateDialog_CannotPickSaveLocation;
                    // A return inside try still runs finally, which clears _isDownloading and
                    // re-enables the buttons.
                    return;
                }

                var defaultName = SanitizeFileNamePart(_latestVersion);
                var saveOptions = new FilePickerSaveOptions
                {
                    Title = Lang.Resources.UpdateDialog_SavePortableZipTitle,
                    FileTypeChoices = new[]
                    {
                        new FilePickerFileType(Lang.Resources.UpdateDialog_FileTypeZip)
                        {
                            Patterns = new[] { "*.zip" }
                        }
                    },
                    SuggestedFileName = "BaseDiff-" + defaultName + "-portable-win-x64.zip",
                    DefaultExtension = "zip"
                };

                // ConfigureAwait(true) keeps each continuation on the UI thread, which the text
                // and button updates after every await rely on.
                var file = await topLevel.StorageProvider.SaveFilePickerAsync(saveOptions).ConfigureAwait(true);
                // A cancelled picker, or a picked item with no local path, restores the original
                // prompt and ends without an error.
                if (file == null)
                {
                    if (progressText != null)
                        progressText.Text = Lang.Resources.UpdateDialog_DownloadNow;
                    return;
                }

                selectedPath = file.TryGetLocalPath();
                if (selectedPath == null)
                {
                    if (progressText != null)
                        progressText.Text = Lang.Resources.UpdateDialog_DownloadNow;
                    return;
                }
            }
            else
            {
                var extension = GetExtensionForInstaller(_downloadUrl!);
                var defaultName = SanitizeFileNamePart(_latestVersion);
                // Example: version "2.4.1" with a link ending in ".exe" gives "BaseDiff-2.4.1-"
                // plus 32 hex digits plus ".exe"; the GUID keeps the name unique so
                // FileMode.CreateNew below does not hit an earlier download.
                var fileName = $"BaseDiff-{defaultName}-{Guid.NewGuid():N}{extension}";
                tempPath = Path.Combine(Path.GetTempPath(), fileName);
            }

            if (progressText != null)
            {
                progressText.Text = Lang.Resources.UpdateDialog_Downloading;
            }

            using var handler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };
            using var client = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromMinutes(30)
            };
            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "BaseDiffAvalonia/1.0");

            // ResponseHeadersRead returns once headers arrive, so the body is streamed to disk
            // rather than buffered in memory first.
            using var response = await client.GetAsync(_downloadUrl!, HttpCompletionOption.ResponseHeadersRead)
                .ConfigureAwait(true);
            // A non-success status throws here and lands in the catch block, which shows the
            // exception message.
            response.EnsureSuccessStatusCode();
            if (isPortable)
                tempPath = selectedPath;

            // Create overwrites the picked file; CreateNew throws if the temp name already exists.
            var fileMode = isPortable ? FileMode.Create : FileMode.CreateNew;
            await using (var responseStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(true))
            await using (var file = new FileStream(tempPath, fileMode, FileAccess.Write, FileShare.None))
            {
                await responseStream.CopyToAsync(file).ConfigureAwait(true);
            }

            if (isPortable)
            {
                Close();
            }
            else
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = tempPath,
                    UseShellExecute = true
                });
                Close();
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, Lang.Resources.UpdateDialog_Log_DownloadFailed);
            // Removes a partially written file so a failed download leaves nothing behind.
            DeleteFileIfExists(tempPath);
            if (progressText != null)
            {
                progressText.Text = string.Format(Lang.Resources.UpdateDialog_DownloadFailed, ex.Message);
            }
        }
        finally
        {
            _isDownloading = false;
            // When the dialog has already closed, the buttons are left alone.
            if (this.IsVisible)
                SetDownloadInProgress(false);
        }
    }

    // The installer is run after the download, so it comes over https only; plain http is
    // taken from this machine alone.
    private static bool IsSafeDownloadScheme(string url)
    {
        return url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
            || (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsLoopback);
    }

    private void SetDownloadInProgress(bool inProgress)
    {
        // All three buttons are toggled together, so nothing can close or re-trigger the dialog
        // mid-download.
        var downloadButton = this.FindControl<Button>("DownloadButton");
        if (downloadButton != null)
            downloadButton.IsEnabled = !inProgress;
        var laterButton = this.FindControl<Button>("LaterButton");
        if (laterButton != null)
            laterButton.IsEnabled = !inProgress;
        var ignoreButton = this.FindControl<Button>("IgnoreButton");
        if (ignoreButton != null)
            ignoreButton.IsEnabled = !inProgress;
    }

    private static string GetExtensionForInstaller(string url)
    {
        try
        {
            var uri = new Uri(url);
            var path = uri.AbsolutePath;
            var ext = Path.GetExtension(path);
            // Example: a path ending "setup.msi" yields ".msi"; no extension, one longer than 8
            // characters including the dot, or an unparsable URL falls through to the platform
            // default.
            if (!string.IsNullOrEmpty(ext) && ext.Length <= 8)
                return ext;
        }
        catch (UriFormatException) { }
        if (OperatingSystem.IsWindows()) return ".exe";
        if (OperatingSystem.IsMacOS()) return ".pkg";
        return ".deb";
    }

    private static string SanitizeFileNamePart(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return "update";
        }

        var cleaned = value.Trim();
        // Example: " 2.4.1/beta " is trimmed, then "/" is replaced, giving "2.4.1_beta".
        foreach (var invalid in Path.GetInvalidFileNameChars())
        {
            cleaned = cleaned.Replace(invalid, '_');
        }

        // Stripping leading and trailing dots, underscores and spaces can empty the string, e.g.
        // "..." becomes "" and then "update".
        cleaned = cleaned.Trim('.', '_', ' ');
        return string.IsNullOrEmpty(cleaned) ? "update" : cleaned;
    }

    private static void DeleteFileIfExists(string? path)
    {
        if (string.IsNullOrEmpty(path)) return;
        // Exceptions are swallowed so this cleanup, called from a catch block, cannot raise a
        // second exception out of the handler.
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch
        {
        }
    }

    private void CenterOnScreen()
    {
        // With no screens reported the position is left unchanged.
        var screen = Screens.Primary ?? Screens.All.FirstOrDefault();
        if (screen != null)
        {
            var workingArea = screen.WorkingArea;
            var width = Bounds.Width;
            var height = Bounds.Height;
            if (double.IsNaN(width) || width <= 0)
                width = Width > 0 ? Width : 450;
            if (double.IsNaN(height) || height <= 0)
                height = Height > 0 ? Height : 240;
            // Example: a 1920x1040 working area at (0,0) and a 450x240 window give position (735,
            // 400).
            Position = new PixelPoint(
                (int)(workingArea.X + (workingArea.Width - width) / 2),
                (int)(workingArea.Y + (workingArea.Height - height) / 2));
        }
    }

    /// <summary>
    /// Shows the update dialog modally over the given owner, or over the main window when no owner is given.
    /// </summary>
    public static async Task<bool> ShowAsync(Window? owner, UpdateInfo data, string downloadLink)
    {
        // Without an owner and without a desktop main window, the dialog is never shown.
        if (owner == null && Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime lifetime)
            owner = lifetime.MainWindow;
        if (owner != null)
        {
            await new UpdateDialog(data, downloadLink).ShowDialog(owner);
        }

        return false;
    }
}
