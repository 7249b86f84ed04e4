/*
 * Adds one JalsanexOpenIddictServerEventsHandler to the OpenIddict server's handler list twice:
 * once for the GenerateTokenContext event and once for ApplyRevocationResponseContext.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using OpenIddict.Server;
using System.Security.Claims;
using Umbraco.Cms.Core.Composing;
using Umbraco.Cms.Core.DependencyInjection;
using Umbraco.Extensions;

namespace Jalsanex.Composers.CookieAuth;

/// <summary>
/// Registers OpenIddict server event handlers for token generation and revocation responses.
/// </summary>
public class JalsanexOpenIdDictServerEventsComposer : IComposer
{
    public void Compose(IUmbracoBuilder builder)
    {

        // Both descriptors name this handler type, and it is registered here as a singleton, so
        // both events are served by one instance.
        builder.Services.AddSingleton<JalsanexOpenIddictServerEventsHandler>();
        // Each Configure callback runs when the server options are built, and each appends one
        // descriptor to the handler list.
        builder.Services.Configure<OpenIddictServerOptions>(options => options.Handlers.Add(OpenIddictServerHandlerDescriptor
            .CreateBuilder<OpenIddictServerEvents.GenerateTokenContext>()
            .UseSingletonHandler<JalsanexOpenIddictServerEventsHandler>()
            .Build()));

        builder.Services.Configure<OpenIddictServerOptions>(options => options.Handlers.Add(OpenIddictServerHandlerDescriptor
            .CreateBuilder<OpenIddictServerEvents.ApplyRevocationResponseContext>()
            .UseSingletonHandler<JalsanexOpenIddictServerEventsHandler>()
            .Build()));
    }
}
