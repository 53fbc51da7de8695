using System.Globalization;
using System.IO;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Updates;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        StartUp(ApplicationLifetime as IClassicDesktopStyleApplicationLifetime);
        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Starts, in this order, what nothing else starts: logging, the saved language and theme, the
    /// clipboard copy handlers, and with a desktop lifetime the main window, the project given as
    /// first argument and the update check.
    /// </summary>
    internal void StartUp(IClassicDesktopStyleApplicationLifetime? desktop)
    {
        // The log files go beside the settings file, in its Log folder.
        var settingsDirectory = Path.GetDirectoryName(AppSettingsStorage.GetSettingsFilePath());
        LoggerManager.Initialize(Path.Combine(settingsDirectory ?? string.Empty, "Log"), global::App.Loc.AppName);

        ApplyLanguage(LanguageSettings.LoadLanguage());
        ApplyTheme(ThemeSettings.LoadThemeVariant());
        ClipboardCopyBehaviors.RegisterGlobal();

        if (desktop is null)
            return;

        // The splash (SplashScreenWindow) is not shown: it finds its version text by a hidden
        // control name (StringTable.GetString142) and would fail when it opens (see README).
        var mainWindow = new MainWindow();
        desktop.MainWindow = mainWindow;

        if (global::App.Program.StartupProjectPath is { } startupProjectPath)
        {
            mainWindow.Opened += async (_, _) => await mainWindow.OpenProjectAsync(startupProjectPath);
        }

        // Then the update check, which shows its dialog over the main window at most once a day.
        mainWindow.Opened += async (_, _) => await UpdateChecker.CheckForUpdatesAsync(showDialogAutomatically: true, mainWindow);
    }

    /// <summary>
    /// Sets the interface culture from a language code such as "en", "cs" or "de". Texts missing in
    /// that culture fall back to English; a blank or unknown code leaves the culture as it is.
    /// </summary>
    public static void ApplyLanguage(string? languageCode)
    {
        if (string.IsNullOrWhiteSpace(languageCode))
            return;

        CultureInfo culture;
        try
        {
            culture = CultureInfo.GetCultureInfo(languageCode);
        }
        catch (CultureNotFoundException)
        {
            return;
        }

        CultureInfo.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        Lang.Resources.Culture = culture;
    }

    /// <summary>
    /// Applies a theme variant by its name (the key of Avalonia's ThemeVariant: Light, Dark or
    /// Default); any other name gives the default variant, which follows the system.
    /// </summary>
    public static void ApplyTheme(string? themeVariant)
    {
        if (Current is null)
            return;

        Current.RequestedThemeVariant = ToThemeVariant(themeVariant);
    }

    public static ThemeVariant ToThemeVariant(string? themeVariant)
    {
        if (themeVariant == (string)ThemeVariant.Light.Key)
            return ThemeVariant.Light;
        if (themeVariant == (string)ThemeVariant.Dark.Key)
            return ThemeVariant.Dark;
        return ThemeVariant.Default;
    }
}
