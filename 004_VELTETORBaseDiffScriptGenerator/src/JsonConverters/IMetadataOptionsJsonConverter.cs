/*
 * Lets System.Text.Json read and write IMetadataOptions values through a discriminator property
 * named by ChatStrings.N(). Read accepts only the tag ChatStrings.O() and deserializes a
 * MetadataOptions from the buffered object. Write accepts only MetadataOptions and emits the tag
 * followed by that object's serialized properties.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using VELTETOR.BaseDiff.MetadataExplorer.Model;

namespace VELTETOR.BaseDiff.ScriptGenerator.JsonConverters;

public class IMetadataOptionsJsonConverter : JsonConverter<IMetadataOptions>
{
	#region Public constants

	public const string TYPE_JSON_ELEMENT = "Typ";

	#endregion

	#region Public methods

	public override IMetadataOptions? Read(ref Utf8JsonReader reader, Type typeToConvert,
		JsonSerializerOptions options)
	{
		using var document = JsonDocument.ParseValue(ref reader);
		var root = document.RootElement;

		if (!root.TryGetProperty(ChatStrings.N(), out var kindElement)) throw new JsonException(ChatStrings.n());

		var typeName = kindElement.GetString();

		return typeName == ChatStrings.O()
			? JsonSerializer.Deserialize<MetadataOptions>(root.GetRawText(), options)
			: throw new JsonException(ChatStrings.o() + typeName);
	}

	#endregion

	#region Public methods

	public override void Write(Utf8JsonWriter writer, IMetadataOptions value, JsonSerializerOptions options)
	{
		var kind = value switch
		{
			MetadataOptions => ChatStrings.O(),
			_ => throw new NotSupportedException(ChatStrings.o() + value.GetType().Name)
		};

		// Serializing as MetadataOptions rather than the interface keeps this converter out of the
		// nested call, since JsonConverter<T> by default converts only T itself.
		var element = JsonSerializer.Deserialize<JsonElement>(JsonSerializer.Serialize(value, value.GetType(), options));

		writer.WriteStartObject();
		writer.WriteString(ChatStrings.N(), kind);

		foreach (var p in element.EnumerateObject())
			p.WriteTo(writer);

		writer.WriteEndObject();
	}

	#endregion
}
