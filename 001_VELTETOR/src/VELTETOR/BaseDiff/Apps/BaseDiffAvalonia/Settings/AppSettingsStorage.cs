/*
 * Persists application settings as one flat string-to-string JSON dictionary in a single file. The
 * file lives beside the executable when a settings file already exists there (portable mode).
 * Otherwise it lives in a subfolder under the user's local application data, which is created on
 * demand. Callers read the whole dictionary, change entries and write it all back, so each save
 * replaces the file and read or write errors never reach them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Settings;

public static class AppSettingsStorage
{
    private const string StandardAppFolderName = "Example Software Ltd.";
    private static readonly string SettingsFileName = KeyRegistry.SettingsFileName();
    private static readonly string _standardSettingsSubFolder = KeyRegistry.SettingsSubFolder();

    /// <summary>
    /// Returns the path in the base directory only when the settings file already exists there; a
    /// missing file means non-portable mode.
    /// </summary>
    private static string? GetPortablePath()
    {
        var basePath = AppContext.BaseDirectory;
        if (string.IsNullOrEmpty(basePath))
        {
            basePath = AppDomain.CurrentDomain.BaseDirectory;
        }

        if (!string.IsNullOrEmpty(basePath))
        {
            var portablePath = Path.Combine(basePath, SettingsFileName);
            if (File.Exists(portablePath))
            {
                return portablePath;
            }
        }

        return null;
    }

    public static bool IsPortable => GetPortablePath() is not null;

    /// <summary>
    /// Creates the local-app-data folder as a side effect, so even a plain read can create a
    /// directory.
    /// </summary>
    internal static string GetSettingsFilePath()
    {
        var portable = GetPortablePath();
        if (portable is not null) return portable;

        var folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            KeyRegistry.AppName(),
            _standardSettingsSubFolder);
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        return Path.Combine(folder, SettingsFileName);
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
            // A JSON null literal deserializes to null, so an empty dictionary is substituted.
            return JsonSerializer.Deserialize(json, AppSettingsStorageJsonContext.Default.DictionaryStringString)
                   ?? new Dictionary<string, string>();
        }
        catch
        {
            return new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// Any exception, including one from path resolution, is discarded, so callers cannot tell
    /// whether a write succeeded.
    /// </summary>
    internal static void WriteSettings(Dictionary<string, string> settings)
    {
        try
        {
            var path = GetSettingsFilePath();
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var json = JsonSerializer.Serialize(settings, AppSettingsStorageJsonContext.Default.DictionaryStringString);
            File.WriteAllText(path, json);
        }
        catch
        { }
    }
}
