/*
 * Defines endpoint classes that map their own routes onto the app, plus a shared helper that
 * builds a version 1.0 API version set with reported versions.
 */
using Asp.Versioning;
using Asp.Versioning.Builder;

namespace Jalsanex.Endpoints;

public interface IJalsanexEndpointBase
{
    public static ApiVersionSet GetApiVersionSet(WebApplication app)
    {
        return app
            .NewApiVersionSet()
            .HasApiVersion(new ApiVersion(1.0))
            .ReportApiVersions()
            .Build();
    }

    public WebApplication MapEndpoint(WebApplication app);
}
