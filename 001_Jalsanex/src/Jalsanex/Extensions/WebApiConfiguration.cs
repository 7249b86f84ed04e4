/*
 * Finds each type returned for IJalsanexEndpointBase, creates them in name order through
 * parameterless constructors, and lets each map its routes, logging every mapped name.
 */
using Serilog;
using Jalsanex.Endpoints;

namespace Jalsanex.Extensions;

public static class WebApiConfiguration
{
    /// <summary>
    ///     Adds all the Api Endpoints that the owner has added to his solution
    /// </summary>
    public static WebApplication UseJalsanexEndpoints(this WebApplication app)
    {
        var endpoints = Objects.GetInheritedTypes(typeof(IJalsanexEndpointBase), true).OrderBy(o => o.Name);
        foreach (var endpoint in endpoints)
        {
            // An instance that is null or of another type stops startup with an exception naming
            // the type.
            if (Activator.CreateInstance(endpoint) is not IJalsanexEndpointBase instance)
            {
                throw new Exception("UseApiEndpoints() => Could not instantiate IJalsanexEndpointBase object for " +
                                    endpoint.Name);
            }

            instance.MapEndpoint(app);

            Log.Information($"Mapped => {endpoint.Name}");
        }

        return app;
    }
}
