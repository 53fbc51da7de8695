/*
 * Stores the UI language code under one key; loading returns whatever was stored, blank included,
 * or null when the key is missing.
 */
using App.Text;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;

public static class LanguageSettings
{
    private const string LanguageKey = "Language";

    public static string? LoadLanguage()
    {
        var options = AppSettingsStorage.ReadSettings();
        if (options.TryGetValue(LanguageKey, out var value))
        {
            return value;
        }
        return null;
    }

    public static void SaveLanguage(string languageCode)
    {
        var options = AppSettingsStorage.ReadSettings();
        // A null code is replaced by the StringTable.GetString79 value.
        options[LanguageKey] = languageCode ?? StringTable.GetString79();
        AppSettingsStorage.WriteSettings(options);
    }
}
