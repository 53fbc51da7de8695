using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;
using Avalonia;
using Avalonia.Controls;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Updates.Model;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Reflection;
using System.Text.Json;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Updates
{
    /// <summary>
    /// Static helper that reads the running version, fetches the remote update manifest and
    /// optionally shows the update dialog at most once per day.
    /// </summary>
    public class UpdateChecker
    {
        #region Vars

        private static readonly Microsoft.Extensions.Logging.ILogger logger
            = LoggerManager.GetLogger(typeof(UpdateChecker));

        #endregion Vars
        #region Methods

        /// <summary>
        /// Returns the current version of this app stated in the assembly info.
        /// </summary>
        public static Version GetCurrentVersion()
        {
            try
            {
                var asm = System.Reflection.Assembly.GetExecutingAssembly();

                // Prefer the informational version when it is a valid System.Version (e.g. "2.1.0" or "2.1.0.1")
                var infoVersion = asm.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                if (!string.IsNullOrEmpty(infoVersion))
                {
                    // Strip prerelease/metadata (e.g. "-alpha", "+build.7") and validate as a System.Version
                    if (Version.TryParse(infoVersion.Split('+')[0].Split('-')[0], out var parsed))
                        return parsed;
                }

                // Fallback to assembly version
                var assemblyVersion = asm.GetName().Version;
                if (assemblyVersion != null)
                    return assemblyVersion;
            }
            catch
            {
                // ignore
            }
            // Returned when reflection throws or neither version attribute yields a parsable
            // value.
            return new Version(2, 0, 4); // Fallback if version info is unavailable
        }

        /// <summary>
        /// Checks for updates by retrieving the latest version info from a remote server.
        /// </summary>
        /// <returns>
        /// A tuple containing the <see cref="UpdateInfo"/> and the appropriate download URL
        /// if a newer version is available; otherwise <c>null</c>.
        /// </returns>
        public static async Task<(UpdateInfo updateInfo, string downloadUrl)?> CheckForUpdatesAsync(bool showDialogAutomatically, Window? updateDialogOwner = null)
        {
            try
            {
                // Only the automatic path is throttled, so a manual check always reaches the
                // server even after the dialog was shown today.
                if (showDialogAutomatically && UpdateCheckSettings.WasShownToday())
                    return null;

                // Compared against the manifest below; a missing LatestVersion falls back to this
                // version, which then compares equal and reports no update.
                Version currentVersion = GetCurrentVersion();

                // Retrieve the latest version information
                UpdateInfo updateInfo = await GetLatestVersionAsync();

                // Check if a newer version is available
                if (Version.Parse(updateInfo.LatestVersion ?? currentVersion.ToString()) <= currentVersion)
                    return null;

                var downloadUrl = GetLocallyApplicableDownloadUrl(updateInfo);

                // Manual checks return the result to the caller instead of showing the dialog, and
                // skip the hidden-version filter.
                if (!showDialogAutomatically)
                    return (updateInfo, downloadUrl);
                else // non-silent update check
                {
                    // Check if the version is hidden by the user
                    if (IsVersionHidden(updateInfo))
                        return null;

                    // An explicit owner wins; otherwise the desktop main window is used, which is
                    // null before startup finishes or outside a classic desktop lifetime.
                    Window? owner = updateDialogOwner
                        ?? (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

                    if (owner is null)
                    {
                        logger.LogWarning(Lang.Resources.UpdateChecker_Log_NoOwnerWindow);
                        return null;
                    }

                    try
                    {
                        // The dialog must be created on the UI thread because this method can
                        // resume on a pool thread after the network await.
                        await Dispatcher.UIThread.InvokeAsync(async () =>
                        {
                            await UpdateDialog.ShowAsync(owner, updateInfo, downloadUrl);
                            // The date is saved only after the dialog returns without throwing, so
                            // a failed open lets the next automatic check try again the same day.
                            UpdateCheckSettings.SaveLastUpdateCheckDate(DateTime.Today);
                        });
                    }
                    catch (Exception _exd)
                    {
                        logger.LogError(_exd, Lang.Resources.UpdateChecker_Log_DialogServiceOpenFailed);

                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Automatic checks fail silently so a background check never logs noise at
                // startup; only manual checks record the error.
                if (!showDialogAutomatically)
                    logger.LogError(ex, Lang.Resources.UpdateChecker_Log_CheckFailed);
            }

            return null;
        }

        /// <summary>
        /// Determines whether the specified version should be hidden from update notifications.
        /// </summary>
        /// <param name="updateInfo">The update info containing version details.</param>
        /// <returns><c>true</c> if the version is hidden; otherwise, <c>false</c>.</returns>
        static bool IsVersionHidden(UpdateInfo updateInfo)
        {
            return UpdateCheckSettings.IsVersionIgnored(updateInfo.LatestVersion);
        }

        /// <summary>
        /// Asynchronously retrieves update information from the server.
        /// </summary>
        /// <returns>The update information.</returns>
        /// <exception cref="InvalidDataException">Thrown when the server response does not contain valid update information.</exception>
        private static async Task<UpdateInfo> GetLatestVersionAsync()
        {
            using HttpClientHandler httpClientHandler = new()
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };

            using HttpClient httpClient = new(httpClientHandler);
            // The feed's address comes from the resources unless the settings file overrides it.
            string feedUrl = UpdateCheckSettings.LoadFeedUrl()
                ?? $"{Lang.Resources.Updates_Json_ServerUrl}{Lang.Resources.Updates_Json_NameWithExtension}";
            // The millisecond timestamp query makes each request URL unique so caches and proxies
            // cannot serve a stale manifest.
            string json = await httpClient.GetStringAsync($"{feedUrl}?t={DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}");

            // A JSON body of literal null deserializes to null and is turned into an exception, so
            // callers never receive a null UpdateInfo.
            return JsonSerializer.Deserialize(json, global::App.SettingsJsonContext.Default.UpdateInfo)
                ?? throw new InvalidDataException(Lang.Resources.UpdateChecker_Exception_NoJsonData);
        }

        /// <summary>
        /// Determines the appropriate download URL based on the current platform, architecture, and distribution mode.
        /// </summary>
        /// <param name="updateInfo">The update info containing download URLs for different platforms and architectures.</param>
        /// <returns>The download URL corresponding to the current platform and distribution mode.</returns>
        /// <remarks>
        /// Picks the <em>portable</em> URL when <see cref="AppSettingsStorage.IsPortable"/> is <c>true</c>,
        /// otherwise the <em>installer</em> URL. On Windows, the architecture (64-bit vs 32-bit) is checked
        /// first so that a 32-bit OS never downloads the 64-bit installer.
        /// </remarks>
        static string GetLocallyApplicableDownloadUrl(UpdateInfo updateInfo)
        {
            Downloads? _dlInfo = updateInfo.Downloads;
            string? os = null;

            if (OperatingSystem.IsWindows())
            {
                // The OS bitness is checked, not the process bitness, so a 32-bit build on 64-bit
                // Windows still gets the 64-bit download.
                bool is64Bit = Environment.Is64BitOperatingSystem;

                os = AppSettingsStorage.IsPortable
                    ? is64Bit ? _dlInfo?.PortableWin64 : _dlInfo?.PortableWin32
                    : is64Bit ? _dlInfo?.Windows : _dlInfo?.Windows32;
            }
            else if (OperatingSystem.IsLinux())
            {
                os = _dlInfo?.Linux;
            }
            else if (OperatingSystem.IsMacOS())
            {
                os = _dlInfo?.PortableMacOS;
            }

            // Unknown platforms, a missing Downloads block and empty entries all fall back to the
            // website link, so a caller always gets a non-empty URL.
            if (!string.IsNullOrWhiteSpace(os))
                return os;

            return Lang.Resources.UpdateChecker_Url_OfficialWebsite;
        }

        #endregion Methods
    }
}
