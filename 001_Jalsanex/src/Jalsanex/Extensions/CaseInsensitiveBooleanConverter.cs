/*
 * Reads a bool from a JSON true or false token, or from a string that bool.TryParse accepts after
 * trimming, which ignores letter case. Writing always emits a JSON boolean, never a string.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Jalsanex.Extensions;

/// <summary>
/// Reads JSON booleans and the strings "true"/"false" in any letter case as bool.
/// </summary>
public sealed class CaseInsensitiveBooleanConverter : JsonConverter<bool>
{
    public override bool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // For example, " TRUE " trims and parses to true, while "yes", "1", numbers and null all
        // reach the exception.
        return reader.TokenType switch
        {
            JsonTokenType.True => true,
            JsonTokenType.False => false,
            JsonTokenType.String when bool.TryParse(reader.GetString()?.Trim(), out var value) => value,
            _ => throw new JsonException($"Cannot read {reader.TokenType} as a boolean")
        };
    }

    public override void Write(Utf8JsonWriter writer, bool value, JsonSerializerOptions options)
    {
        writer.WriteBooleanValue(value);
    }
}
