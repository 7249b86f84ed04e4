using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Jalsanex.Models;

namespace Jalsanex.Helpers;

public static class RestHelpers
{
    /// <summary>
    /// The HTTP status code of the result matches the StatusCode written into the JSON body.
    /// </summary>
    public static ContentResult BadRequestContentResult(string message, HttpStatusCode statusCode = HttpStatusCode.BadRequest) 
    {
        var response = new RestResponseBase
        {
            StatusCode = statusCode,
            Details = message,
        };

        // Serialize the response base as a fall back
        var content = JsonSerializer.Serialize(response, response.GetType(),
            RestResponseBaseJsonSerializerContext.Default);

        return new ContentResult
        {
            Content = content,
            ContentType = "application/json",
            StatusCode = (int)response.StatusCode,
        };
    }
    
    /// <summary>
    /// Base address of the Akismet service: setting Jalsanex:Forms:AkismetUrl, by default the real one.
    /// </summary>
    public static string AkismetUrl(IConfiguration configuration)
    {
        return (configuration.GetValue<string>("Jalsanex:Forms:AkismetUrl") ?? "https://rest.akismet.com").TrimEnd('/');
    }

    /// <summary>
    /// Reads the request body as a string
    /// </summary>
    public static string ReadRequestBodyAsString(this HttpRequest request)
    {
        try
        {
            // Reads to the end of the stream from its current position and disposes the reader,
            // which also closes the request body. Any read error is returned as an empty string.
            using var reader = new StreamReader(request.Body, Encoding.UTF8);
            var rawBody = reader.ReadToEnd();
            return rawBody;
        }
        catch
        {
            return string.Empty;
        }
    }
}
