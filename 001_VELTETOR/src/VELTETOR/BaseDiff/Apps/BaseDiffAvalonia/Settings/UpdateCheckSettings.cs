/*
 * Tracks when the update prompt was last shown and which release versions are to be skipped, each
 * under its own key in the shared settings dictionary. Every call reads the settings file again,
 * and every save rewrites the whole file, so adding a version costs one load plus one write.
 * Versions are normalized to three parts before storage and lookup, so "2.1" and "2.1.0" match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Settings;

/// <summary>
/// Manages update check settings: last check date and ignored versions.
/// </summary>
public static class UpdateCheckSettings
{
    private const string LastCheckKey = "LastUpdateCheckDate";
    private const string IgnoredKey = "IgnoredVersions";

    public static DateTime? LoadLastUpdateCheckDate()
    {
        var settings = AppSettingsStorage.ReadSettings();
        // Any stored text that DateTime.TryParse accepts is returned; an absent or unparsable
        // value gives null.
        if (settings.TryGetValue(KeyRegistry.LastUpdateCheckKey(), out var val) &&
            DateTime.TryParse(val, out var date))
        {
            return date;
        }
        return null;
    }

    public static void SaveLastUpdateCheckDate(DateTime date)
    {
        var settings = AppSettingsStorage.ReadSettings();
        settings[KeyRegistry.LastUpdateCheckKey()] = date.ToString(KeyRegistry.DateFormat());
        AppSettingsStorage.WriteSettings(settings);
    }

    public static bool WasShownToday()
    {
        var lastCheck = LoadLastUpdateCheckDate();
        if (lastCheck == null) return false;
        // Only calendar dates are compared, so checks at 23:59 and at 00:01 the next day count as
        // different days.
        return lastCheck.Value.Date == DateTime.Today;
    }

    public static HashSet<string> LoadIgnoredVersions()
    {
        var settings = AppSettingsStorage.ReadSettings();
        if (settings.TryGetValue(KeyRegistry.IgnoredVersionsKey(), out var val) &&
            !string.IsNullOrWhiteSpace(val))
        {
            // Splits on commas, trims each part and drops blanks; the set ignores case, so
            // "1.0.0-Beta" and "1.0.0-beta" collapse into one entry.
            return new HashSet<string>(
                val.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                   .Select(static s => s.Trim())
                   .Where(static s => !string.IsNullOrEmpty(s)),
                StringComparer.OrdinalIgnoreCase);
        }
        return new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }

    public static void SaveIgnoredVersions(HashSet<string> versions)
    {
        var settings = AppSettingsStorage.ReadSettings();
        // A null or empty set removes the key instead of writing an empty value.
        if (versions is { Count: > 0 })
        {
            settings[KeyRegistry.IgnoredVersionsKey()] = string.Join(KeyRegistry.IgnoredVersionsSeparator(), versions);
        }
        else
        {
            settings.Remove(KeyRegistry.IgnoredVersionsKey());
        }
        AppSettingsStorage.WriteSettings(settings);
    }

    public static void AddIgnoredVersion(string version)
    {
        if (string.IsNullOrWhiteSpace(version)) return;

        var normalized = NormalizeForIgnore(version);
        var current = LoadIgnoredVersions();
        current.Add(normalized);
        SaveIgnoredVersions(current);
    }

    public static bool IsVersionIgnored(string version)
    {
        if (string.IsNullOrWhiteSpace(version)) return false;
        var normalized = NormalizeForIgnore(version);
        var ignored = LoadIgnoredVersions();
        return ignored.Contains(normalized);
    }

    /// <summary>
    /// Normalizes a version string for consistent storage/comparison:
    /// - Uses Version.ToString(3) to produce e.g. "1.9.3" from parsed versions
    /// </summary>
    private static string NormalizeForIgnore(string v)
    {
        if (System.Version.TryParse(v, out var parsed))
        {
            if (parsed.Build < 0)
            {
                return $"{parsed.Major}.{parsed.Minor}.0";
            }
            return parsed.ToString(3);
        }
        return v;
    }
}
