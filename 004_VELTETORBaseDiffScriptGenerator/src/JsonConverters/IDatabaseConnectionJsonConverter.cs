/*
 * Lets System.Text.Json read and write IDatabaseConnection values by tagging each object with a
 * discriminator property whose name comes from ChatStrings.N(). Read accepts only the tag
 * ChatStrings.O() and builds a DatabaseConnection. Write handles only DatabaseConnection: it
 * serializes the value as its runtime type and copies its properties in after the tag.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using VELTETOR.BaseDiff.MetadataExplorer.Model;

namespace VELTETOR.BaseDiff.ScriptGenerator.JsonConverters;

public class IDatabaseConnectionJsonConverter : JsonConverter<IDatabaseConnection>
{
	#region Public constants

	public const string TYPE_JSON_ELEMENT = "Typ";

	#endregion

	#region Public methods

	public override IDatabaseConnection? Read(ref Utf8JsonReader reader, Type typeToConvert,
		JsonSerializerOptions options)
	{
		// ParseValue buffers the whole object, so the tag may appear at any position. The raw text
		// is copied out before the document is disposed.
		using var document = JsonDocument.ParseValue(ref reader);
		var root = document.RootElement;

		if (!root.TryGetProperty(ChatStrings.N(), out var kindElement)) throw new JsonException(ChatStrings.n());

		var typeName = kindElement.GetString();

		return typeName == ChatStrings.O()
			? JsonSerializer.Deserialize<DatabaseConnection>(root.GetRawText(), options)
			: throw new JsonException(ChatStrings.o() + typeName);
	}

	#endregion

	#region Public methods

	public override void Write(Utf8JsonWriter writer, IDatabaseConnection value, JsonSerializerOptions options)
	{
		var kind = value switch
		{
			DatabaseConnection => ChatStrings.O(),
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
