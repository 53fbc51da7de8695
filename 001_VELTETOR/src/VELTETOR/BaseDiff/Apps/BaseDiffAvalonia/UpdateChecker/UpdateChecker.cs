/*
 * Checks a remote version file against the running app's version and, when a newer one exists,
 * either shows an update dialog or hands the details back to the caller. The app version comes
 * from assembly attributes. The remote file is downloaded and deserialized, and a download link is
 * picked for the current platform. In automatic mode the dialog is suppressed if it was already
 * shown today or the version is ignored; otherwise it is posted to the UI thread and the date is
 * recorded. Failures yield null and are logged only in manual mode.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.UpdateChecker.Model;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;
using Microsoft.Extensions.Logging;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.UpdateChecker;

public class UpdateChecker
{
	private const string DEFAULT_URL = "https://updates.example/#download";
	private const string VersionJsonUrl = "https://updates.example/version.json";
	private static readonly ILogger Logger = Logging.LoggerManager.GetLogger(typeof(UpdateChecker));

	private static Version GetCurrentAppVersion()
	{
		try
		{
			var assembly = Assembly.GetExecutingAssembly();
			var informationalAttr = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
			if (informationalAttr != null && !string.IsNullOrEmpty(informationalAttr.InformationalVersion))
			{
				// Drops build metadata after '+' and any pre-release suffix after '-', so
				// "2.3.1-beta+abc" becomes "2.3.1" before parsing.
				var versionStr = informationalAttr.InformationalVersion.Split('+')[0].Split('-')[0];
				if (Version.TryParse(versionStr, out var version))
				{
					return version;
				}
			}
			var assemblyVersion = assembly.GetName().Version;
			if (assemblyVersion != null)
			{
				return assemblyVersion;
			}
		}
		catch
		{
		}
		// Used when neither attribute gives a version or reading them throws.
		return new Version(2, 0, 0);
	}

	/// <summary>
	/// Fire-and-forget entry point for the automatic check; the awaited overload catches its own
	/// exceptions.
	/// </summary>
	public static async void CheckForUpdatesAsync() => await CheckForUpdatesAsync(true);


	public static async Task<(UpdateInfo info, string downloadUrl)?> CheckForUpdatesAsync(bool showDialogAutomatically)
	{
		try
		{
			var currentVersion = GetCurrentAppVersion();
			using var client = new HttpClient();
			// The millisecond timestamp makes each request URL unique, so no cached copy of the
			// version file is returned.
			var unixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			var jsonString = await client.GetStringAsync($"{VersionJsonUrl}?t={unixMs}");
			var updateInfo = JsonSerializer.Deserialize<UpdateInfo>(jsonString, AppJsonContext.Default.UpdateInfo);
			if (updateInfo is null)
				throw new InvalidDataException("Das Update-Info Objekt ist leer");

			// A missing LatestVersion becomes the current version cut to three parts, which never
			// compares greater, so no update is reported. A malformed string throws and ends in
			// the catch below.
			var latestVersion = Version.Parse(updateInfo.LatestVersion ?? currentVersion.ToString(3));
			if (latestVersion <= currentVersion)
			{
				return null;
			}
			var downloadUrl = GetPlatformDownloadUrl(updateInfo);
			if (showDialogAutomatically)
			{
				if (UpdateCheckSettings.WasShownToday() )
				{
					return null;
				}
				if (UpdateCheckSettings.IsVersionIgnored(updateInfo.LatestVersion))
				{
					return null;
				}
				// The dialog must run on the UI thread; the caller gets null at once and does not
				// wait for it.
				Dispatcher.UIThread.Post(async () =>
				{
					try
					{

						var mainWindow = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

						await UpdateDialog.ShowAsync(mainWindow, updateInfo, downloadUrl);

						// The date is saved only after the dialog finishes without error, so a
						// failed display can appear again the same day.
						UpdateCheckSettings.SaveLastUpdateCheckDate(DateTime.Today);
					}
					catch (Exception ex)
					{
						Logger.LogError(ex, "Fehler beim Anzeigen des Update-Dialogs");
					}
				});
				return null;

			}
			else
			{
				return (updateInfo, downloadUrl);
			}
		}
		catch (Exception ex)
		{
			// Automatic background checks fail silently.
			if (!showDialogAutomatically)
			{
				Logger.LogError(ex, "Fehler beim Prüfen auf Updates");
			}
			return null;
		}
	}

	[Obsolete("Use CheckForUpdatesAsync(false) instead.")]
	public static async Task<(UpdateInfo info, string downloadUrl)?> CheckForUpdatesWithResultAsync() => await CheckForUpdatesAsync(false);

	/// <summary>
	/// Picks by OS, bitness and portable install; an unknown OS or a blank entry falls back to
	/// DEFAULT_URL.
	/// </summary>
	private static string GetPlatformDownloadUrl(UpdateInfo updateInfo)
	{
		string? url = null;
		if (OperatingSystem.IsWindows())
		{
			var is64Bit = Environment.Is64BitOperatingSystem;
			if (AppSettingsStorage.IsPortable)
			{
				url = is64Bit ? updateInfo.Downloads?.PortableWin64 : updateInfo.Downloads?.PortableWin32;
			}
			else
			{
				url = is64Bit ? updateInfo.Downloads?.Windows : updateInfo.Downloads?.Windows32;
			}
		}
		else if (OperatingSystem.IsLinux())
		{
			url = updateInfo.Downloads?.Linux;
		}
		else if (OperatingSystem.IsMacOS())
		{
			url = updateInfo.Downloads?.PortableMacOS;
		}

		return !string.IsNullOrWhiteSpace(url) ? url : DEFAULT_URL;
	}
}
