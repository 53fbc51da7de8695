using System.Collections.Generic;
using System.Text.Json.Serialization;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Updates.Model;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;

namespace App;

/// <summary>
/// Source-generated JSON type information for the settings file (a flat string dictionary), the AI
/// connection kept in it and the update feed.
/// </summary>
[JsonSourceGenerationOptions(WriteIndented = true)]
[JsonSerializable(typeof(Dictionary<string, string>))]
[JsonSerializable(typeof(UpdateInfo))]
[JsonSerializable(typeof(AiConnectionOptions))]
[JsonSerializable(typeof(AiChatOptions))]
internal partial class SettingsJsonContext : JsonSerializerContext
{
}
