/*
 * Deserialization target for a set of download links, one string per platform package;
 * JsonPropertyName maps each snake_case JSON key to its property, and keys absent from the JSON
 * leave that property null.
 */
using System.Text.Json.Serialization;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Updates.Model;

public class Downloads
{
    [JsonPropertyName("windows")]
    public string Windows { get; set; }

    [JsonPropertyName("windows32")]
    public string Windows32 { get; set; }

    [JsonPropertyName("linux")]
    public string Linux { get; set; }

    [JsonPropertyName("portable_macos")]
    public string PortableMacOS { get; set; }

    [JsonPropertyName("portable_win64")]
    public string PortableWin64 { get; set; }

    [JsonPropertyName("portable_win32")]
    public string PortableWin32 { get; set; }

    [JsonPropertyName("portable_linux")]
    public string PortableLinux { get; set; }
}
