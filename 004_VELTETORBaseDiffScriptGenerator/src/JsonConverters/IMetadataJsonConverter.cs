/*
 * Lets System.Text.Json read and write the polymorphic IMetadata family through a discriminator
 * property named by ChatStrings.N(). Read picks one of nine concrete metadata types from the tag
 * value and deserializes the whole object as that type. Write chooses a tag per concrete type,
 * serializes the value as its runtime type, and emits the tag followed by that serialization's
 * properties in one flat object.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;

namespace VELTETOR.BaseDiff.ScriptGenerator.JsonConverters;

public class IMetadataJsonConverter : JsonConverter<IMetadata>
{
	#region Public constants

	public const string TYPE_JSON_ELEMENT = "Typ";

	#endregion

	#region Public methods

	public override IMetadata? Read(ref Utf8JsonReader reader, Type typeToConvert,
		JsonSerializerOptions options)
	{
		using var document = JsonDocument.ParseValue(ref reader);
		var root = document.RootElement;

		if (!root.TryGetProperty(ChatStrings.N(), out var kindElement)) throw new JsonException(ChatStrings.n());

		// GetString returns null for a JSON null tag and throws InvalidOperationException for
		// numbers or other non-string kinds.
		var typeName = kindElement.GetString();

		// The tag literal decides which concrete type the raw object text is deserialized into. An
		// unlisted or null tag throws JsonException with ChatStrings.o() followed by the tag.
		return typeName switch
		{
			"A" =>
				JsonSerializer.Deserialize<ColumnMetadata>(root.GetRawText(), options),
			"B" =>
				JsonSerializer.Deserialize<ConstraintMetadata>(root.GetRawText(), options),
			"C" =>
				JsonSerializer.Deserialize<FunctionMetadata>(root.GetRawText(), options),
			"D" =>
				JsonSerializer.Deserialize<IndexMetadata>(root.GetRawText(), options),
			"E" =>
				JsonSerializer.Deserialize<MigrationMetadata>(root.GetRawText(), options),
			"F" =>
				JsonSerializer.Deserialize<StoredProcedureMetadata>(root.GetRawText(), options),
			"G" =>
				JsonSerializer.Deserialize<TableMetadata>(root.GetRawText(), options),
			"H" =>
				JsonSerializer.Deserialize<TriggerMetadata>(root.GetRawText(), options),
			"I" =>
				JsonSerializer.Deserialize<ViewMetadata>(root.GetRawText(), options),
			_ =>
				throw new JsonException(ChatStrings.o() + typeName)
		};
	}

	#endregion

	#region Public methods

	public override void Write(Utf8JsonWriter writer, IMetadata value, JsonSerializerOptions options)
	{
		// A type outside the nine listed throws NotSupportedException before anything is written,
		// so the writer is left untouched.
		var kind = value switch
		{
			ColumnMetadata => ChatStrings.O(),
			ConstraintMetadata => ChatStrings.P(),
			FunctionMetadata => ChatStrings.p(),
			IndexMetadata => ChatStrings.Q(),
			MigrationMetadata => ChatStrings.q(),
			StoredProcedureMetadata => ChatStrings.R(),
			TableMetadata => ChatStrings.r(),
			TriggerMetadata => ChatStrings.S(),
			ViewMetadata => ChatStrings.s(),
			_ => throw new NotSupportedException(ChatStrings.o() + value.GetType().Name)
		};

		// Serializing as the concrete type does not re-enter this converter, because a
		// JsonConverter<T> by default converts only T itself. Parsing the result back lets each
		// property be copied after the tag.
		var element = JsonSerializer.Deserialize<JsonElement>(JsonSerializer.Serialize(value, value.GetType(), options));

		writer.WriteStartObject();
		writer.WriteString(ChatStrings.N(), kind);

		foreach (var p in element.EnumerateObject())
			p.WriteTo(writer);

		writer.WriteEndObject();
	}

	#endregion
}
