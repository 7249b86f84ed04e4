using System.Text.Json.Serialization;

namespace Jalsanex.Models;

/// <summary>
/// One field of a form response: the field name and its validation message.
/// </summary>
public sealed class FormResponseItemModel
{
    public string Key { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
}

[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(FormResponse))]
public partial class FormResponseJsonSerializerContext : JsonSerializerContext
{ }
