/*
 * Describes the JSON error body, a status code and details text, with a source-generated
 * System.Text.Json context that writes camel-case names and omits default-valued properties.
 */
using System.Net;
using System.Text.Json.Serialization;

namespace Jalsanex.Models;

// Used with Jalsanex.Helpers.RestHelpers.BadRequestContentResult
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault)]
[JsonSerializable(typeof(RestResponseBase))]
public partial class RestResponseBaseJsonSerializerContext : JsonSerializerContext
{ }

public class RestResponseBase
{
	public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
	public string Details { get; set; } = string.Empty;
}
