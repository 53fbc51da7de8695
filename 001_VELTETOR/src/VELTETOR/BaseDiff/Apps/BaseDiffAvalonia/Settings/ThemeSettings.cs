/*
 * Loads and saves the theme variant name in the shared settings dictionary, and loads null when
 * the entry is missing.
 */
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Settings;

public static class ThemeSettings
{
    private const string Key = "ThemeVariant";

    public static string? LoadThemeVariant()
    {
        var settings = AppSettingsStorage.ReadSettings();

        return settings.TryGetValue(KeyRegistry.ThemeVariantKey(), out string? value) ? value : null;
    }

    public static void SaveThemeVariant(string? variant)
    {
        var settings = AppSettingsStorage.ReadSettings();

        // A null variant is replaced by the default, so the key stays present after any save.
        settings[KeyRegistry.ThemeVariantKey()] = variant ?? KeyRegistry.DefaultThemeVariant();

        AppSettingsStorage.WriteSettings(settings);
    }
}
