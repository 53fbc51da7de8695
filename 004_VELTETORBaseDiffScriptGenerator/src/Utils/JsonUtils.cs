using System.Text.Json;
using VELTETOR.BaseDiff.ScriptGenerator.JsonConverters;

namespace VELTETOR.BaseDiff.ScriptGenerator.Utils
{
    /// <summary>
    /// JSON of project files and schema snapshots, with the converters of the interface-typed
    /// members (metadata objects, options, connections).
    /// </summary>
    public static class JsonUtils
    {
        private static readonly JsonSerializerOptions Options = new()
        {
            WriteIndented = true,
            Converters =
            {
                new IMetadataJsonConverter(),
                new IRootMetadataJsonConverter(),
                new IMetadataOptionsJsonConverter(),
                new IDatabaseConnectionJsonConverter(),
            },
        };

        public static string ToJson(this object value)
        {
            return JsonSerializer.Serialize(value, value.GetType(), Options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Options);
        }
    }
}
