using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core.Composing;
using Umbraco.Cms.Core.DependencyInjection;
using Umbraco.Cms.Core.Security;
using Umbraco.Extensions;

namespace Jalsanex.Composers.CookieAuth;

/// <summary>
/// Registers a custom cookie authentication scheme and the marker cookie service.
/// </summary>
public class JalsanexCookieAuthComposer : IComposer
{
    /// <summary>
    /// Adds JalsanexCookieScheme next to the existing schemes without making it the default scheme.
    /// </summary>
    public void Compose(IUmbracoBuilder builder)
    {
        builder.Services
            .AddAuthentication()
            .AddCookie("JalsanexCookieScheme", options =>
            {
                options.Cookie.Name = "JalsanexCookieName";
                options.Cookie.Path = "/";
                options.Cookie.HttpOnly = true;
                // The cookie is sent only over HTTPS and is hidden from scripts. Sliding
                // expiration renews it while it is in use.
                options.Cookie.SecurePolicy = CookieSecurePolicy.Always;
                options.SlidingExpiration = true;
            });

        // A singleton works here because the service holds only a data protector and keeps no
        // per-request state.
        builder.Services.AddSingleton<IJalsanexMarkerCookieService, JalsanexMarkerCookieService>();
    }
}
