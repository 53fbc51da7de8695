/*
 * Persists the AI chat window's visibility as "True" or "False" in the shared settings map; a
 * missing key or any value other than case-insensitive "True" loads as hidden.
 */
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;

public static class AiChatWindowSettings
{
    private const string VisibleKey = "AiChatWindowVisible";

    public static bool LoadWindowVisible()
    {
        var options = AppSettingsStorage.ReadSettings();
        return options.TryGetValue(VisibleKey, out var value) &&
               value.Equals(bool.TrueString, System.StringComparison.OrdinalIgnoreCase);
    }

    public static void SaveWindowVisible(bool visible)
    {
        var options = AppSettingsStorage.ReadSettings();
        options[VisibleKey] = visible ? bool.TrueString : bool.FalseString;
        AppSettingsStorage.WriteSettings(options);
    }
}
