/*
 * Release metadata read with System.Text.Json: each snake_case key maps to a property, the
 * downloads object nests as Downloads, and dates stay raw strings that are not parsed here.
 */
using System.Text.Json.Serialization;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Updates.Model;

public class UpdateInfo
{
    [JsonPropertyName("latest_version")]
    public string LatestVersion { get; set; }

    [JsonPropertyName("release_date")]
    public string ReleaseDate { get; set; }

    [JsonPropertyName("release_date_text")]
    public string ReleaseDateText { get; set; }

    [JsonPropertyName("changelog_url")]
    public string ChangelogUrl { get; set; }

    [JsonPropertyName("downloads")]
    public Downloads Downloads { get; set; }
}
