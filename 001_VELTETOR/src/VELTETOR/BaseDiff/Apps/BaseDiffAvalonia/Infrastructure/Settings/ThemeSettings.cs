using App.Text;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;

public static class ThemeSettings
{
    private const string ThemeVariantKey = "ThemeVariant";

    /// <summary>
    /// Loads the stored theme variant; falls back to the default variant when it is unset or not recognized.
    /// </summary>
    public static string LoadThemeVariant()
    {
        var options = AppSettingsStorage.ReadSettings();
        if (!options.TryGetValue(ThemeVariantKey, out var value) || string.IsNullOrWhiteSpace(value))
        {
            return StringTable.GetString258();
        }

        value = value.Trim();
        // Only these three variants are kept; anything else reads as the default, so an unknown
        // saved value never reaches the caller.
        var isDark = value == StringTable.GetString74() || value == StringTable.GetString75() || value == StringTable.GetString258();
        if (!isDark)
        {
            return StringTable.GetString258();
        }

        return value;
    }

    /// <summary>
    /// Saves the theme variant; null stores the default variant.
    /// </summary>
    public static void SaveThemeVariant(string variant)
    {
        var options = AppSettingsStorage.ReadSettings();
        options[ThemeVariantKey] = variant ?? StringTable.GetString258();
        AppSettingsStorage.WriteSettings(options);
    }
}
