using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;

public static class UpdateCheckSettings
{
    private const string LastUpdateCheckKey = "LastUpdateCheckDate";
    private const string IgnoredVersionsKey = "IgnoredVersions";
    private const string FeedUrlKey = "UpdateFeedUrl";

    /// <summary>
    /// The address of the update feed (the whole URL of its JSON) when the settings file gives
    /// one, so a run can point the check at another server; otherwise null. Nothing writes it.
    /// </summary>
    public static string? LoadFeedUrl()
    {
        var options = AppSettingsStorage.ReadSettings();
        return options.TryGetValue(FeedUrlKey, out var value) && !string.IsNullOrWhiteSpace(value) ? value.Trim() : null;
    }

    public static DateTime? LoadLastUpdateCheckDate()
    {
        var options = AppSettingsStorage.ReadSettings();
        // An unparsable or missing date gives null, which WasShownToday treats as not yet shown.
        if (options.TryGetValue(LastUpdateCheckKey, out var value) && DateTime.TryParse(value, out var date))
        {
            return date;
        }
        return null;
    }

    public static void SaveLastUpdateCheckDate(DateTime date)
    {
        var options = AppSettingsStorage.ReadSettings();
        // The round-trip "o" format keeps the date, time and kind independent of culture.
        options[LastUpdateCheckKey] = date.ToString("o");
        AppSettingsStorage.WriteSettings(options);
    }

    public static bool WasShownToday()
    {
        var lastCheck = LoadLastUpdateCheckDate();
        if (lastCheck == null)
            return false;

        // Compares calendar days only: a check stored yesterday at 23:59 gives false right after
        // midnight.
        return lastCheck.Value.Date == DateTime.Today;
    }

    public static HashSet<string> LoadIgnoredVersions()
    {
        var options = AppSettingsStorage.ReadSettings();
        if (options.TryGetValue(IgnoredVersionsKey, out var value) && !string.IsNullOrWhiteSpace(value))
        {
            // For example "1.2.3, ,1.2.4" becomes {"1.2.3", "1.2.4"}, and lookups ignore case.
            var versions = value.Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(v => v.Trim())
                .Where(v => !string.IsNullOrEmpty(v));
            return new HashSet<string>(versions, StringComparer.OrdinalIgnoreCase);
        }
        return new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }

    public static void SaveIgnoredVersions(HashSet<string> versions)
    {
        var options = AppSettingsStorage.ReadSettings();
        // An empty or null set removes the key instead of storing an empty string.
        if (versions != null && versions.Count > 0)
        {
            options[IgnoredVersionsKey] = string.Join(",", versions);
        }
        else
        {
            options.Remove(IgnoredVersionsKey);
        }
        AppSettingsStorage.WriteSettings(options);
    }

    public static void AddIgnoredVersion(string version)
    {
        if (string.IsNullOrWhiteSpace(version))
            return;

        // Normalize version to major.minor.build when it parses
        var normalized = NormalizeVersion(version);

        var ignored = LoadIgnoredVersions();
        ignored.Add(normalized);
        SaveIgnoredVersions(ignored);
    }

    public static bool IsVersionIgnored(string version)
    {
        if (string.IsNullOrWhiteSpace(version))
            return false;

        var normalized = NormalizeVersion(version);
        var ignored = LoadIgnoredVersions();
        return ignored.Contains(normalized);
    }

    private static string NormalizeVersion(string version)
    {
        if (System.Version.TryParse(version, out var parsed))
        {
            // keep only major.minor.build to avoid suffix noise
            return parsed.Build >= 0 ? parsed.ToString(3) : parsed.ToString();
        }

        // Fallback: return the input as is
        return version;
    }
}
