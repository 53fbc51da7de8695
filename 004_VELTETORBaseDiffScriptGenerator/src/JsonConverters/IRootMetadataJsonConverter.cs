/*
 * Lets System.Text.Json read and write IRootMetadata values through a discriminator property named
 * by ChatStrings.N(). The only supported concrete type is SchemaMetadata, tagged ChatStrings.O().
 * Read deserializes it from the buffered object, and Write re-emits its runtime-type serialization
 * behind the tag.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;

namespace VELTETOR.BaseDiff.ScriptGenerator.JsonConverters;

public class IRootMetadataJsonConverter : JsonConverter<IRootMetadata>
{
	#region Public constants

	public const string TYPE_JSON_ELEMENT = "Typ";

	#endregion

	#region Public methods

	public override IRootMetadata Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		using var document = JsonDocument.ParseValue(ref reader);
		var root = document.RootElement;

		// The root must be a JSON object; any other kind makes TryGetProperty throw
		// InvalidOperationException instead of JsonException.
		if (!root.TryGetProperty(ChatStrings.N(), out var kindElement)) throw new JsonException(ChatStrings.n());

		var typeName = kindElement.GetString();

		// For an object root, Deserialize cannot return null, which is what lets the non-nullable
		// return type hold here.
		return typeName == ChatStrings.O()
			? JsonSerializer.Deserialize<SchemaMetadata>(root.GetRawText(), options)!
			: throw new JsonException(ChatStrings.o() + typeName);
	}

	#endregion

	#region Public methods

	public override void Write(Utf8JsonWriter writer, IRootMetadata value, JsonSerializerOptions options)
	{
		var kind = value switch
		{
			SchemaMetadata => ChatStrings.O(),
			_ => throw new NotSupportedException(ChatStrings.o() + value.GetType().Name)
		};

		var element = JsonSerializer.Deserialize<JsonElement>(JsonSerializer.Serialize(value, value.GetType(), options));

		writer.WriteStartObject();
		writer.WriteString(ChatStrings.N(), kind);

		foreach (var p in element.EnumerateObject())
			p.WriteTo(writer);

		writer.WriteEndObject();
	}

	#endregion
}
