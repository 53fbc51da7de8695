using System.Collections.Generic;
using System.Text.Json.Serialization;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Updates.Model;

namespace App;

/// <summary>
/// Source-generated JSON type information for the settings file (a flat string dictionary) and the
/// update feed.
/// </summary>
[JsonSourceGenerationOptions(WriteIndented = true)]
[JsonSerializable(typeof(Dictionary<string, string>))]
[JsonSerializable(typeof(UpdateInfo))]
internal partial class SettingsJsonContext : JsonSerializerContext
{
}
