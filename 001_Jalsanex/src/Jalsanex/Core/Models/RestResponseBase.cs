/*
 * Carries an HTTP status and a detail string, defaulting to 200 OK with empty details, plus a
 * source-generated System.Text.Json context that writes it unindented and omits null properties.
 */
using System.Net;
using System.Text.Json.Serialization;

namespace Jalsanex.Core.Models
{
    public class RestResponseBase
    {
        public RestResponseBase()
        {
            StatusCode = HttpStatusCode.OK;
            Details = string.Empty;
        }

        public HttpStatusCode StatusCode { get; set; }

        public string Details { get; set; }
    }

    [JsonSerializable(typeof(RestResponseBase))]
    [JsonSourceGenerationOptions(WriteIndented = false, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
    public partial class RestResponseBaseJsonSerializerContext : JsonSerializerContext
    {

    }
}
