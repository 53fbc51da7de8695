/*
 * Data classes that map a JSON update manifest through System.Text.Json property names: latest
 * version, release date with per-language text, a changelog link and download links per platform
 * and package kind. Every property is nullable with a public setter, so fields missing from the
 * JSON simply stay null.
 */
using System.Text.Json.Serialization;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.UpdateChecker.Model;

/// <summary>
/// Portable packages use keys separate from the installer entries, and each entry is null when the
/// manifest omits it.
/// </summary>
public class Downloads
{
    [JsonPropertyName("windows")]
    public string? Windows { get; set; }

    [JsonPropertyName("windows32")]
    public string? Windows32 { get; set; }

    [JsonPropertyName("linux")]
    public string? Linux { get; set; }

    [JsonPropertyName("portable_macos")]
    public string? PortableMacOS { get; set; }

    [JsonPropertyName("portable_win64")]
    public string? PortableWin64 { get; set; }

    [JsonPropertyName("portable_win32")]
    public string? PortableWin32 { get; set; }

    [JsonPropertyName("portable_linux")]
    public string? PortableLinux { get; set; }
}

public class ReleaseDateText
{
    [JsonPropertyName("cs")]
    public string? cs { get; set; }

    [JsonPropertyName("en")]
    public string? en { get; set; }

    [JsonPropertyName("de")]
    public string? de { get; set; }
}

public class UpdateInfo
{
    [JsonPropertyName("latest_version")]
    public string? LatestVersion { get; set; }

    /// <summary>
    /// The release date is kept as raw text, and nothing here parses it into a date.
    /// </summary>
    [JsonPropertyName("release_date")]
    public string? ReleaseDate { get; set; }

    [JsonPropertyName("release_date_text")]
    public ReleaseDateText? ReleaseDateText { get; set; }

    [JsonPropertyName("changelog_url")]
    public string? ChangelogUrl { get; set; }

    [JsonPropertyName("downloads")]
    public Downloads? Downloads { get; set; }
}
