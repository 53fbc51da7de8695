/*
 * Loads and saves the language code in the shared settings dictionary, and loads null when no
 * entry is stored.
 */
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Settings;

public static class LanguageSettings
{
    private const string Key = "Language";

    public static string? LoadLanguage()
    {
        var settings = AppSettingsStorage.ReadSettings();
        return settings.TryGetValue(KeyRegistry.LanguageKey(), out var val) ? val : null;
    }

    public static void SaveLanguage(string? languageCode)
    {
        var settings = AppSettingsStorage.ReadSettings();
        // Saving null stores the default language rather than removing the entry.
        settings[KeyRegistry.LanguageKey()] = languageCode ?? KeyRegistry.DefaultLanguage();
        AppSettingsStorage.WriteSettings(settings);
    }
}
