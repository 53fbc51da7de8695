/*
 * Persists whether synchronized scrolling is on as "True" or "False". A missing or blank value
 * loads as on, but any other text besides case-insensitive "True", such as "yes", loads as off.
 */
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;

public static class SharedScrollSettings
{
    private const string SharedScrollEnabledKey = "SharedScrollEnabled";

    public static bool LoadSharedScrollEnabled()
    {
        var options = AppSettingsStorage.ReadSettings();
        if (!options.TryGetValue(SharedScrollEnabledKey, out var value) || string.IsNullOrWhiteSpace(value))
        {
            return true; // default: synchronized scrolling is enabled
        }

        return value.Equals(bool.TrueString, System.StringComparison.OrdinalIgnoreCase);
    }

    public static void SaveSharedScrollEnabled(bool enabled)
    {
        // Read, change and write keeps the other settings intact.
        var options = AppSettingsStorage.ReadSettings();
        options[SharedScrollEnabledKey] = enabled ? bool.TrueString : bool.FalseString;
        AppSettingsStorage.WriteSettings(options);
    }
}
