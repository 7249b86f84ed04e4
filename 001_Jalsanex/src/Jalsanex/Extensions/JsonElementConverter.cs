/*
 * Converts JsonElement values. Reading parses the current value as it is, and writing rebuilds
 * objects and arrays recursively so that property names at every depth pass through the options'
 * PropertyNamingPolicy.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Jalsanex.Extensions;

/// <summary>
/// Writes a <see cref="JsonElement"/> with its property names passed through the options'
/// naming policy (e.g. camelCase), at every depth.
/// </summary>
public sealed class JsonElementConverter : JsonConverter<JsonElement>
{
    public override JsonElement Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Reads the whole value at the reader's position, including nested content, into an
        // element that does not depend on the reader's buffer.
        return JsonElement.ParseValue(ref reader);
    }

    public override void Write(Utf8JsonWriter writer, JsonElement value, JsonSerializerOptions options)
    {
        switch (value.ValueKind)
        {
            case JsonValueKind.Object:
                writer.WriteStartObject();
                foreach (var property in value.EnumerateObject())
                {
                    // With a camelCase policy "FirstName" is written as "firstName"; with no
                    // policy the name is kept, and names that collide after conversion are both
                    // written.
                    writer.WritePropertyName(options.PropertyNamingPolicy?.ConvertName(property.Name) ?? property.Name);
                    Write(writer, property.Value, options);
                }
                writer.WriteEndObject();
                break;
            case JsonValueKind.Array:
                writer.WriteStartArray();
                foreach (var item in value.EnumerateArray())
                {
                    Write(writer, item, options);
                }
                writer.WriteEndArray();
                break;
            default:
                // Strings, numbers, booleans and null are copied unchanged, since only property
                // names are converted and never string values.
                value.WriteTo(writer);
                break;
        }
    }
}
