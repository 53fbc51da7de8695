/*
 * Persists toolbar and status bar visibility under separate keys through one read helper and one
 * save helper. Visible is the default here. AiChatWindowSettings needs "True" to show its window,
 * but here only "False" hides a bar, so a missing, blank or stray value such as "0" shows it.
 */
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;

public static class ViewLayoutSettings
{
    private const string ToolbarVisibleKey = "MainWindowToolbarVisible";
    private const string StatusBarVisibleKey = "MainWindowStatusBarVisible";

    public static bool LoadToolbarVisible()
    {
        return ReadVisible(ToolbarVisibleKey);
    }

    public static bool LoadStatusBarVisible()
    {
        return ReadVisible(StatusBarVisibleKey);
    }

    public static void SaveToolbarVisible(bool visible)
    {
        SaveVisible(ToolbarVisibleKey, visible);
    }

    public static void SaveStatusBarVisible(bool visible)
    {
        SaveVisible(StatusBarVisibleKey, visible);
    }

    private static bool ReadVisible(string key)
    {
        var options = AppSettingsStorage.ReadSettings();
        if (!options.TryGetValue(key, out var value) || string.IsNullOrWhiteSpace(value))
        {
            return true;
        }

        // "False" is the only disabled option.
        return !value.Equals(bool.FalseString, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Reads the whole map and writes it back so that other settings are kept.
    /// </summary>
    private static void SaveVisible(string key, bool visible)
    {
        var options = AppSettingsStorage.ReadSettings();
        options[key] = visible ? bool.TrueString : bool.FalseString;
        AppSettingsStorage.WriteSettings(options);
    }
}
