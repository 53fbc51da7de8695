using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Updates;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Updates.Model;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

namespace VELTETOR.Desktop.Tests;

/// <summary>
/// The update check against the stand-in feed, which the settings key UpdateFeedUrl points at.
/// </summary>
public class UpdateTests : IClassFixture<UpdateFeedFixture>
{
    private readonly UpdateFeedFixture _feed;

    public UpdateTests(UpdateFeedFixture feed) => _feed = feed;

    /// <summary>
    /// Points the check at the stand-in, with no version ignored; keepIgnored keeps the ignored
    /// versions and only forgets that the dialog was shown today.
    /// </summary>
    private void ResetSettings(bool keepIgnored = false)
    {
        var settings = AppSettingsStorage.ReadSettings();
        settings["UpdateFeedUrl"] = _feed.FeedUrl;
        settings.Remove("LastUpdateCheckDate");
        if (!keepIgnored)
            settings.Remove("IgnoredVersions");
        AppSettingsStorage.WriteSettings(settings);
    }

    private static async Task<UpdateDialog> DialogOver(Window owner)
    {
        await AiTests.Until(() => owner.OwnedWindows.OfType<UpdateDialog>().Any());
        return owner.OwnedWindows.OfType<UpdateDialog>().Single();
    }

    private static void Click(UpdateDialog dialog, string buttonName) =>
        dialog.FindControl<Button>(buttonName)!.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    [AvaloniaFact]
    public async Task NewerVersion_ShowsTheDialog_LaterWaitsADay_IgnoreHidesTheVersion()
    {
        ResetSettings();
        var owner = new Window();
        owner.Show();

        var check = UpdateChecker.CheckForUpdatesAsync(showDialogAutomatically: true, owner);
        var dialog = await DialogOver(owner);
        Assert.Contains("2.1.0", dialog.FindControl<TextBlock>("ReleasedMessage")!.Text);
        Click(dialog, "LaterButton");
        Assert.Null(await check);

        // Shown today: the next automatic check does not show it again.
        Assert.Null(await UpdateChecker.CheckForUpdatesAsync(showDialogAutomatically: true, owner));
        Assert.Empty(owner.OwnedWindows);

        ResetSettings();
        check = UpdateChecker.CheckForUpdatesAsync(showDialogAutomatically: true, owner);
        Click(await DialogOver(owner), "IgnoreButton");
        await check;
        Assert.True(UpdateCheckSettings.IsVersionIgnored("2.1.0"));

        ResetSettings(keepIgnored: true);
        Assert.Null(await UpdateChecker.CheckForUpdatesAsync(showDialogAutomatically: true, owner));
        Assert.Empty(owner.OwnedWindows);
        // A manual check (Help > Check for updates) still finds the ignored version.
        var manual = await UpdateChecker.CheckForUpdatesAsync(showDialogAutomatically: false, owner);
        Assert.Equal("2.1.0", manual?.updateInfo.LatestVersion);
    }

    [AvaloniaFact]
    public void Download_OverPlainHttpFromAnotherHost_IsRejectedBeforeAnyRequest()
    {
        var dialog = new UpdateDialog(new UpdateInfo { LatestVersion = "2.1.0" }, "http://updates.invalid/BaseDiff-2.1.0-setup-x64.exe");
        dialog.Show();
        string before = dialog.FindControl<TextBlock>("DownloadInfo")!.Text!;

        Click(dialog, "DownloadButton");

        // The installer would be run after the download, so it is not fetched without https.
        Assert.True(dialog.FindControl<Button>("DownloadButton")!.IsEnabled);
        Assert.Equal(before, dialog.FindControl<TextBlock>("DownloadInfo")!.Text);
        dialog.Close();
    }
}
