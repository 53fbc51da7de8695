/*
 * Locates the single appsettings.json that the settings classes shown here share, and reads or
 * writes it as a flat string-to-string JSON map. A file beside the executable takes precedence.
 * Otherwise the file lives in a fixed vendor folder and a Loc.AppName subfolder under local
 * application data. The path is resolved on every call, reads fall back to an empty map and writes
 * swallow errors, so callers do a full read, change and write cycle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using App;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;

public static class AppSettingsStorage
{
    private const string CompanyName = "Example Vendor Ltd.";
    private const string SettingsFileName = "appsettings.json";
    private static readonly string SettingsDirectory = Loc.AppName;

    private static string? TryFindPortableSettingsPath()
    {
        // In portable mode appsettings.json lives beside the executable instead of in the local application data folder.
        var folder = AppContext.BaseDirectory;
        if (string.IsNullOrEmpty(folder))
        {
            folder = AppDomain.CurrentDomain.BaseDirectory;
        }

        if (!string.IsNullOrEmpty(folder))
        {
            var embedded = Path.Combine(folder, SettingsFileName);
            // Portable mode depends only on the file already existing here; deleting it switches
            // later calls back to the application data path.
            if (File.Exists(embedded))
                return embedded;
        }

        return null;
    }

    /// <summary>
    /// True when the settings file lives beside the executable.
    /// </summary>
    public static bool IsPortable => TryFindPortableSettingsPath() != null;

    internal static string GetSettingsFilePath()
    {
        var portable = TryFindPortableSettingsPath();
        if (portable != null)
            return portable;

        var appDataDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "ExampleVendor",
            SettingsDirectory);
        // Created even when only reading, so the folder exists before any write.
        if (!Directory.Exists(appDataDirectory))
        {
            Directory.CreateDirectory(appDataDirectory);
        }
        return Path.Combine(appDataDirectory, SettingsFileName);
    }

    internal static Dictionary<string, string> ReadSettings()
    {
        try
        {
            var path = GetSettingsFilePath();
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }
            var json = File.ReadAllText(path);
            return JsonSerializer.Deserialize(json, SettingsJsonContext.Default.DictionaryStringString) ?? new Dictionary<string, string>();
        }
        catch
        {
            // Unreadable or malformed content yields an empty map, so the next WriteSettings call
            // replaces the file with only the keys the caller set.
            return new Dictionary<string, string>();
        }
    }

    internal static void WriteSettings(Dictionary<string, string> options)
    {
        try
        {
            var path = GetSettingsFilePath();
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var json = JsonSerializer.Serialize(options, SettingsJsonContext.Default.DictionaryStringString);
            File.WriteAllText(path, json);
        }
        catch
        {
            // ignore persistence errors
        }
    }
}
