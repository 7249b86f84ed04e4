using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Jalsanex.Configuration;

/// <summary>
/// Defines the jalsanex Swagger document that MapToApi("jalsanex") on the controller base refers to.
/// </summary>
public class ConfigureSwaggerGenOptions : IConfigureOptions<SwaggerGenOptions>
{
    public void Configure(SwaggerGenOptions options)
    {
        // The document name must match the MapToApi value. Operation IDs are bare action names, so
        // actions need unique names.
        options.SwaggerDoc(
            "jalsanex",
            new OpenApiInfo
            {
                Title = "Jalsanex Management Api",
                Version = "Latest"
            });

        // Use the action name as operation ID
        options.CustomOperationIds(e => e.ActionDescriptor.RouteValues["action"] ?? "");
    }
}
