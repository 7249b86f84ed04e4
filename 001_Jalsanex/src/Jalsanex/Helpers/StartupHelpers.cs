/*
 * Registers this application's services and content event handlers on the Umbraco builder, then
 * wires its request handling into the web application at startup. UseJalsanex runs in a fixed
 * order: EnsureAppSettings writes any missing settings to appsettings.json and reloads
 * configuration before UseJalsanexFileMappings first resolves the singleton GlobalStateService, so
 * that service reads the completed settings. The static file mappings and the robots.txt
 * middleware both draw their values from that one shared GlobalStateService instance.
 * UseJalsanexRouting is a separate entry point that only adds RoutingMiddleware.
 */
using System.Reflection;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Serilog;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Jalsanex.Components;
using Jalsanex.Extensions;
using Jalsanex.Notifications;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.DependencyInjection;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Web.Common.ApplicationBuilder;
using Umbraco.Extensions;

// ReSharper disable CheckNamespace
namespace Jalsanex.Helpers;
// ReSharper restore CheckNamespace

// ReSharper disable InconsistentNaming
public static class StartupHelpers
{
    #region Constant Fields

    /// <summary>
    /// Default CSS class list written under Jalsanex:StaticFiles:FontAwesomeClasses when the
    /// setting is added on startup.
    /// </summary>
    private static readonly string[] DefaultFontAwesomeClasses = ["fa-light", "fa-solid"];

    /// <summary>
    /// Default extension-to-content-type pairs for Jalsanex:StaticFiles:StaticFileMappings, which
    /// later feed UseJalsanexFileMappings.
    /// </summary>
    private static readonly List<KeyValuePair<string, string>> DefaultStaticFileMappings =
    [
        new(".map", "application/json")
    ];

    #endregion

    #region Methods

    /// <summary>
    /// Returns the same builder so calls can be chained.
    /// </summary>
    public static IUmbracoBuilder AddJalsanex(this IUmbracoBuilder builder)
    {
        #region Version Information
        // When the assembly has no version, the log shows 2.0.0; each missing part falls back on
        // its own.
        var version = Assembly.GetExecutingAssembly().GetName().Version;
        Log.Information($"Jalsanex => Version {version?.Major ?? 2}.{version?.Minor ?? 0}.{version?.Build ?? 0}, Schema {16002}");
        #endregion
        
        #region Set Forwarded Headers

        // Only the X-Forwarded-For and X-Forwarded-Proto headers are honoured, so the client
        // address and scheme come from the proxy.
        builder.Services.Configure<ForwardedHeadersOptions>(options => { options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedProto; });

        #endregion

        #region Add State Service

        builder.Services.AddSingleton<GlobalStateService>();
        // WebAppService reads the content tree when it is created, so each request gets its own.
        builder.Services.AddScoped<WebAppService>();

        #endregion

        // Each handler is tied to one Umbraco content or media notification; the chain hands back
        // the builder for the caller.
        return builder.AddNotificationHandler<ContentSavingNotification, ContentSavingHandler>()
                      .AddNotificationHandler<ContentPublishedNotification, ContentPublishedHandler>()
                      .AddNotificationHandler<ContentMovingToRecycleBinNotification, ContentTrashingHandler>()
                      .AddNotificationHandler<ContentMovedToRecycleBinNotification, ContentTrashedHandler>()
                      .AddNotificationHandler<MediaSavingNotification, MediaSavingHandler>();
    }

    public static void UseJalsanexRouting(this WebApplication app)
    {
        // A null app is ignored rather than throwing, as in the other entry points here.
        app?.UseMiddleware<RoutingMiddleware>();
    }

    public static void UseJalsanex(this WebApplication app)
    {
        #region Use Forwarded Headers
        // Runs first so the scheme and host read later by the robots.txt middleware already
        // reflect the proxy's headers.
        app?.UseForwardedHeaders(new ForwardedHeadersOptions { ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedProto });
        #endregion

        #region EnsureAppSettings
        // Must precede UseJalsanexFileMappings, which is where GlobalStateService is first
        // resolved.
        app?.EnsureAppSettings();
        #endregion
        
        #region UseStaticFiles
        app?.UseJalsanexFileMappings();
        #endregion

        #region Robots.txt
        app?.UseJalsanexRobotsTxt();
        #endregion
        
        #region API

        app?.UseJalsanexEndpoints();

        #endregion
    }

    /// <summary>
    /// Fills in any missing Jalsanex settings in the content root's appsettings.json, leaving
    /// existing values in place, and rewrites the file only when its content changed.
    /// </summary>
    public static void EnsureAppSettings(this WebApplication app)
    {
        #region Validate

        if (app is null)
        {
            return;
        }

        var appSettingsPath = Path.Combine(app.Environment.ContentRootPath, "appsettings.json");

        if (!File.Exists(appSettingsPath))
        {
            // A missing file stops startup with an exception instead of creating a new file.
            throw new Exception("Jalsanex => Could not find appsettings.json");
        }

        // Parse returns null only for a literal JSON null; invalid JSON or a non-object root
        // throws from Parse or AsObject.
        var rootJsonObject = JsonNode.Parse(File.ReadAllText(appSettingsPath))?.AsObject();

        if (rootJsonObject is null)
        {
            throw new Exception("Jalsanex => Could not parse appsettings.json");
        }

        // Snapshot of the whole document taken before any defaults are added; it is compared
        // against the result at the end.
        var rootJsonString = rootJsonObject.Root.Serialize();

        if (string.IsNullOrEmpty(rootJsonString))
        {
            throw new Exception("Jalsanex => Could not process appsettings.json");
        }

        #endregion

        var jalsanexConfiguration = rootJsonObject.EnsureObjectExists("Jalsanex");

        #region Caching

        var cachingConfiguration = jalsanexConfiguration.EnsureObjectExists("Caching");
        cachingConfiguration.EnsureValueExists("CacheDevelopment", false);
        cachingConfiguration.EnsureValueExists("CacheQa", true);
        cachingConfiguration.EnsureValueExists("CacheStaging", true);
        cachingConfiguration.EnsureValueExists("CacheProduction", true);

        #endregion

        #region Minification

        var minificationConfiguration = jalsanexConfiguration.EnsureObjectExists("Minification");
        minificationConfiguration.EnsureValueExists("MinifyDevelopment", false);
        minificationConfiguration.EnsureValueExists("MinifyQa", true);
        minificationConfiguration.EnsureValueExists("MinifyStaging", true);
        minificationConfiguration.EnsureValueExists("MinifyProduction", true);

        #endregion

        #region DocumentTypes

        var documentTypesConfiguration = jalsanexConfiguration.EnsureObjectExists("DocumentTypes");
        documentTypesConfiguration.EnsureValueExists("PageNotFoundAlias", "PageNotFound");
        documentTypesConfiguration.EnsureValueExists("XmlSiteMapAlias", "XmlSiteMap");

        #endregion

        #region Security

        var securityConfiguration = jalsanexConfiguration.EnsureObjectExists("Security");
        // Produces a fresh random value on each call, so it is only kept if the key is absent and
        // the file gets written.
        securityConfiguration.EnsureValueExists("Secret128BytesBase64", Secrets.GenerateRandomBytes(128).ToUrlBase64String());
        securityConfiguration.EnsureValueExists("IsPrivateApplication", false);

        #endregion
        
        #region StaticFiles

        var staticFilesConfiguration = jalsanexConfiguration.EnsureObjectExists("StaticFiles");
        staticFilesConfiguration.EnsureValueExists("StaticFileMappings", DefaultStaticFileMappings);
        staticFilesConfiguration.EnsureValueExists("FontAwesomeClasses", DefaultFontAwesomeClasses);

        #endregion

        #region Persist Settings If Changed

        // Equal text means every setting was already present, so the file is left untouched and
        // configuration is not reloaded.
        if (rootJsonObject.Root.Serialize() == rootJsonString)
        {
            return;
        }

        // Null-valued properties are dropped from the written file.
        var formattedJson = rootJsonObject.ToJsonString(new JsonSerializerOptions { WriteIndented = true, IncludeFields = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull });
        var normalizedJson = formattedJson.NormalizeIndentation(2, 4);

        File.WriteAllText(appSettingsPath, normalizedJson);

        // Reloaded at once, so the services created after this (GlobalStateService) read the
        // written defaults on this first start instead of after the file watcher's delay.
        ((IConfigurationRoot)app.Configuration).Reload();

        #endregion
    }

    public static void UseJalsanexFileMappings(this WebApplication app)
    {
        #region Validate

        if (app is null)
        {
            return;
        }

        #endregion

        // First resolution of the singleton, so it reads the configuration that EnsureAppSettings
        // just reloaded.
        var globalStateService = app.Services.GetRequiredService<GlobalStateService>();
        var provider = new FileExtensionContentTypeProvider();

        foreach (var mapping in globalStateService.StaticFileMappings)
        {
            // TryAdd keeps the provider's built-in type for an extension it already knows; a
            // configured pair for such an extension is ignored.
            provider.Mappings.TryAdd(mapping.Key, mapping.Value);
        }

        // Served from Umbraco's pipeline, after its image processor (an earlier filter), so that
        // media URLs with resize commands are processed rather than served as stored.
        app.Services.GetRequiredService<IOptions<UmbracoPipelineOptions>>().Value.AddFilter(new UmbracoPipelineFilter("JalsanexStaticFiles")
        {
            PrePipeline = pipeline => pipeline.UseStaticFiles(new StaticFileOptions
            {
                ContentTypeProvider = provider,
                ServeUnknownFileTypes = true
            })
        });
    }

    /// <summary>
    /// Answers any request whose path ends in /robots.txt, in any letter case, with generated text,
    /// and passes all other requests on.
    /// </summary>
    public static void UseJalsanexRobotsTxt(this WebApplication app)
    {
        #region Validate

        if (app is null)
        {
            return;
        }

        #endregion

        // Resolved once at startup and captured by the middleware delegate below.
        var globalStateService = app.Services.GetRequiredService<GlobalStateService>();

        app.Use(async (context, next) =>
        {
            if (context.Request.Path.ToString().InvariantEndsWith("/robots.txt"))
            {
                // Gives the content query a fresh service scope for this request, disposed when
                // the branch ends.
                using var scope = globalStateService.ServiceProvider.CreateScope();
                // Umbraco's own middleware gives file requests such as robots.txt no Umbraco
                // context, and the absolute URLs below need one.
                using var umbracoContextReference = globalStateService.UmbracoContextFactory.EnsureUmbracoContext();
                var publishedContentQuery = scope.ServiceProvider.GetRequiredService<IPublishedContentQuery>();

                // Base URL of the request with the trailing file name cut off; a request for
                // /shop/robots.txt keeps the scheme, host and /shop/.
                var absoluteUrl = $"{context.Request.Scheme}://{context.Request.Host}{context.Request.Path.ToString().TrimEnd("robots.txt")}";
                // Picks the first root node whose absolute URL begins with that base, which
                // matches the robots.txt request to its site when several roots exist.
                var publishedContentRoot = publishedContentQuery.ContentAtRoot().FirstOrDefault(c => c.Url(mode: UrlMode.Absolute).InvariantStartsWith(absoluteUrl));
                // Only direct children of the matched root are searched, and the alias comparison
                // ignores case.
                var xmlSiteMap = publishedContentRoot is not null
                    ? publishedContentRoot.Children().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals(globalStateService.XmlSiteMapAlias))
                    : null;

                // Remains empty when no root or no sitemap node was found, which removes the
                // Sitemap line below.
                var siteMapUrl = string.Empty;

                if (xmlSiteMap is not null)
                {
                    // The sitemap URL is built for the culture of the thread handling this
                    // request.
                    var culture = Thread.CurrentThread.CurrentCulture.Name;
                    siteMapUrl = xmlSiteMap.Url(culture, UrlMode.Absolute);
                }

                var robotsTxtContent = $"""
                                        # www.robotstxt.org/
                                        # www.google.com/support/webmasters/bin/answer.py?hl=en&answer=156449

                                        User-agent: *
                                        Disallow: /umbraco/
                                        {(!globalStateService.IsPrivateApplication && !string.IsNullOrEmpty(siteMapUrl) ? "Sitemap: " + siteMapUrl : string.Empty)}
                                        """;

                context.Response.ContentType = "text/plain";
                await context.Response.WriteAsync(robotsTxtContent);
            }
            else
            {
                // Requests other than robots.txt continue down the pipeline unchanged.
                await next.Invoke();
            }
        });
    }

    #endregion
}
// ReSharper restore InconsistentNaming
