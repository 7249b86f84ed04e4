/*
 * Builds the HTTP request pipeline for an Umbraco site: security headers first, then Umbraco
 * middleware and endpoints (including a SignalR hub), then static files with extra content types,
 * and last a handler that answers robots.txt from content. Stages run in the order they are
 * registered, and a stage that writes a response without calling next ends the request. The
 * environment captured by the constructor decides which header set and cookie policy apply.
 * Settings and content lookups go through the injected state service, both while Configure runs
 * and on each later request.
 */
using Smidge;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Services;
using Jalsanex.Hubs;
using Jalsanex.Middleware;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex
{
    public class Startup
    {
        private readonly IWebHostEnvironment _env;
        private readonly IConfiguration _config;

        public Startup(IWebHostEnvironment webHostEnvironment, IConfiguration config)
        {
            // Both dependencies are required, so a null argument fails construction at once with
            // ArgumentNullException rather than later inside Configure.
            _env = webHostEnvironment ?? throw new ArgumentNullException(nameof(webHostEnvironment));
            _config = config ?? throw new ArgumentNullException(nameof(config));
        }

        /// <summary>
        /// The host calls this once while it builds the pipeline. The robots.txt lambda captures
        /// stateService, so that service is used on every later request too.
        /// </summary>
        public void Configure(IApplicationBuilder app, IStateService stateService)
        {
            stateService.Logger.LogInformation("Jalsanex => Run Configure.");

            // Development Mode
            if (_env.IsDevelopment())
            {
                // Add Development Exception Page
                app.UseDeveloperExceptionPage();
            }

            // Production Mode
            if (_env.IsProduction())
            {
                // Headers are added before next is called, while the response has not started, so
                // they appear on responses produced by later stages. Only this branch sends
                // Strict-Transport-Security (one year, including subdomains), so HSTS is only sent
                // in production.
                app.Use(async (context, next) =>
                {
                    // Operate in standards-compliant mode, and block rendering if an XSS attack is detected.
                    context.Response.Headers.Append("X-Frame-Options", "SAMEORIGIN");
                    context.Response.Headers.Append("X-Content-Type-Options", "nosniff");
                    context.Response.Headers.Append("X-Xss-Protection", "1; mode=block");
                    context.Response.Headers.Append("Strict-Transport-Security", "max-age=31536000; includeSubDomains");
                    context.Response.Headers.Append("Content-Security-Policy", "default-src 'self' 'unsafe-inline' 'unsafe-eval' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com; connect-src 'self' 'unsafe-inline' 'unsafe-eval' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com; script-src 'self' 'unsafe-inline' 'unsafe-eval' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com youtube.com www.youtube.com www.youtube.com/iframe_api; img-src 'self' 'unsafe-inline' 'unsafe-eval' data: jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com *.gravatar.com *.umbraco.com; frame-src 'self' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com youtube.com www.youtube.com www.youtube.com/iframe_api; style-src 'self' 'unsafe-inline' 'unsafe-eval' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com *.googleapis.com *.gstatic.com; font-src 'self' 'unsafe-inline' 'unsafe-eval' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com *.googleapis.com *.gstatic.com;");

                    await next();
                });

                // Force HTTPS
                app.UseCookiePolicy(new CookiePolicyOptions { Secure = CookieSecurePolicy.Always });
            }
            else
            {
                // These are the same headers as the production branch minus
                // Strict-Transport-Security, so browsers are not told to pin HTTPS outside
                // production.
                app.Use(async (context, next) =>
                {
                    // Operate in standards-compliant mode, and block rendering if an XSS attack is detected.
                    context.Response.Headers.Append("X-Frame-Options", "SAMEORIGIN");
                    context.Response.Headers.Append("X-Content-Type-Options", "nosniff");
                    context.Response.Headers.Append("X-Xss-Protection", "1; mode=block");
                    context.Response.Headers.Append("Content-Security-Policy", "default-src 'self' 'unsafe-inline' 'unsafe-eval' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com; connect-src 'self' 'unsafe-inline' 'unsafe-eval' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com; script-src 'self' 'unsafe-inline' 'unsafe-eval' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com youtube.com www.youtube.com www.youtube.com/iframe_api; img-src 'self' 'unsafe-inline' 'unsafe-eval' data: jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com *.gravatar.com *.umbraco.com; frame-src 'self' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com youtube.com www.youtube.com www.youtube.com/iframe_api; style-src 'self' 'unsafe-inline' 'unsafe-eval' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com *.googleapis.com *.gstatic.com; font-src 'self' 'unsafe-inline' 'unsafe-eval' jalsanex.local jalsanexes.local jalsanex.com *.jalsanex.com *.ellelor.com *.staging.ellelor.com our.umbraco.com *.googleapis.com *.gstatic.com;");

                    await next();
                });
            }

            // Umbraco
            app
                .UseUmbraco()
                .WithMiddleware(u =>
                {
                    u.AppBuilder.AddServerJsFile();
                })
                .WithEndpoints(u =>
                {
                    // Exposes FiddleHub as a SignalR endpoint, and clients must connect to exactly
                    // /hubs/fiddle.
                    u.EndpointRouteBuilder.MapHub<FiddleHub>("/hubs/fiddle");

                    u.UmbracoApplicationBuilder
                        .WithAccessRules()
                        .WithPreview()
                        .WithTinyMce()
                        .WithWebsite()
                        .WithBackOffice()
                        .WithDeliveryApi()
                        .WithIdentity();
                });

            // Add custom scss types.
            var provider = new Microsoft.AspNetCore.StaticFiles.FileExtensionContentTypeProvider();
            // The default provider has no .scss entry, and the static file middleware does not
            // serve unknown extensions by default. Without these mappings, .scss and .map files
            // would not be served.
            provider.Mappings[".scss"] = "text/x-scss";
            provider.Mappings[".map"] = "application/json";

            // Add static files
            app.UseStaticFiles(new StaticFileOptions
            {
                ContentTypeProvider = provider
            });

            // Add robots.txt middleware.
            var isPrivate = stateService.Configuration["Jalsanex:IsPrivateApplication"] ?? string.Empty;

            // Add robots.txt middleware.
            app.Use(async (context, next) =>
            {
                // Make sure this is a request for robots.txt.
                if (context.Request.Path.ToString().EndsWith("/robots.txt", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Get the variables needed for the site map XML url.
                    var home = stateService.Home;
                    // Only the first direct child of the home node whose content type alias is
                    // XmlSiteMap, in any casing, is used. A null home gives null here, and the
                    // request then falls through to next. The path check above uses EndsWith, so
                    // both /robots.txt and /any/nested/robots.txt reach this point. Because this
                    // stage is registered after UseStaticFiles, a physical robots.txt file would
                    // be served by that earlier stage and never get here.
                    var xmlSiteMap = home?.Children.FirstOrDefault(c => c.ContentType.Alias.Equals("XmlSiteMap", StringComparison.InvariantCultureIgnoreCase));
                    var cultureString = stateService.GetCultureString();

                    // Get all domains.
                    var domains = stateService.DomainService.GetAll(true);
                    // The culture starts as the state service's value but is replaced by the
                    // language of any configured domain whose name matches the request's domain.
                    // With several matches the last one wins, and with none the default stays. The
                    // domain helper is re-evaluated for each domain in the filter.
                    foreach (var domain in domains.Where(d => d.DomainName.Equals(UrlHelpers.GetDomain(stateService.HttpContextAccessor), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        cultureString = domain.LanguageIsoCode;
                    }

                    // Make sure the site map/sitemap.xml id is set.
                    if (xmlSiteMap is not null)
                    {
                        // Set the content.
                        var content = $"# www.robotstxt.org/\r\n# www.google.com/support/webmasters/bin/answer.py?hl=en&answer=156449\r\n\r\nUser-agent: *\r\nDisallow: /umbraco/\r\n{(isPrivate.NotEquals("true", StringComparison.InvariantCultureIgnoreCase) ? "Sitemap: " + xmlSiteMap.Url(cultureString, UrlMode.Absolute) : string.Empty)}\r\n";
                        // The body is written directly and next is not called, which ends the
                        // pipeline for this request. The Sitemap line is left out only when
                        // Jalsanex:IsPrivateApplication equals "true" in any casing. A missing
                        // setting becomes an empty string, so the line is kept. For example, with
                        // the setting "TRUE", the body ends with an empty line after "Disallow:
                        // /umbraco/".
                        context.Response.ContentType = "text/plain";
                        await context.Response.WriteAsync(content);
                    }

                    else await next();
                }

                else await next();
            });
        }
    }
}
