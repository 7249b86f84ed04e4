using Umbraco.Cms.Api.Common.OpenApi;

namespace Jalsanex.Configuration;

/// <summary>
/// Defines the jalsanex OpenAPI document that MapToApi("jalsanex") on the controller base refers to.
/// </summary>
public class ConfigureSwaggerGenOptions
{
    public void Configure(BackOfficeOpenApiDocumentBuilder document)
    {
        // The document name (the composer's) must match the MapToApi value. Operation IDs are bare
        // action names, so actions need unique names.
        document.WithTitle("Jalsanex Management Api").ConfigureOpenApiOptions(options =>
        {
            options.AddDocumentTransformer((doc, _, _) =>
            {
                doc.Info.Version = "Latest";
                return Task.CompletedTask;
            });

            // Use the action name as operation ID
            options.AddOperationTransformer((operation, context, _) =>
            {
                operation.OperationId = context.Description.ActionDescriptor.RouteValues["action"] ?? "";
                return Task.CompletedTask;
            });
        });
    }
}
