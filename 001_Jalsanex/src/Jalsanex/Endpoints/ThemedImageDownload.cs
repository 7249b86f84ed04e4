/*
 * Maps a GET route that redirects to the light or dark variant of a media image, found by its
 * permalink field in the external Examine index. The handler validates the theme, takes the first
 * matching media entry and reads the optional width and quality query values. It then resolves the
 * image URL from the published media cache or, when the cache has no item yet, from the index
 * values. A positive width on a non-SVG image becomes a processed image URL before the redirect.
 * Index misses give 404 and any exception gives 500.
 */
using System;
using Examine;
using Examine.Search;
using Microsoft.AspNetCore.Antiforgery;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Extensions;

namespace Jalsanex.Endpoints;

public sealed class ThemedImageDownload : IJalsanexEndpointBase
{
    public WebApplication MapEndpoint(WebApplication app)
    {
        // Route values are bound from the path, and GlobalStateService is resolved per request to
        // supply the Examine manager, context factory and image URL generator.
        app.MapGet("/themedimage/{permalink}/{theme}", async (string permalink, string theme, HttpContext httpContext, GlobalStateService globalStateService) =>
        {
            // Theme matching is case-sensitive, so "Dark" gets the same 400 as an empty segment.
            if (string.IsNullOrEmpty(permalink) || string.IsNullOrEmpty(theme) || (theme != "light" && theme != "dark"))
            {
                httpContext.Response.StatusCode = 400;
                await httpContext.Response.WriteAsync("Invalid request");
                return;
            }

            try
            {
                // A missing index falls through to the 404 below, as an empty search result does.
                if (globalStateService.ExamineManager.TryGetIndex(Constants.UmbracoIndexes.ExternalIndexName, out IIndex? index))
                {
                    var searchResults = index.Searcher
                        .CreateQuery("media", BooleanOperation.And)
                        .Field("permalink", permalink)
                        .Execute();

                    if (searchResults.Any())
                    {
                        // Width 0 means no resizing, and quality only matters when a width is
                        // given; unparseable query values keep these defaults.
                        int width = 0;
                        int quality = 90;

                        // Extracting optional query string parameters
                        if (httpContext.Request.Query.TryGetValue("width", out var widthKey) && widthKey.Count > 0 && int.TryParse(widthKey[0], out int widthValue))
                        {
                            width = widthValue;
                        }

                        if (httpContext.Request.Query.TryGetValue("quality", out var qualityKey) && qualityKey.Count > 0 && int.TryParse(qualityKey[0], out int qualityValue))
                        {
                            quality = qualityValue;
                        }

                        // The range check runs after parsing, so ?width=5000 gives 400 while
                        // ?width=abc keeps width 0.
                        if (width < 0 || width > 3184)
                        {
                            httpContext.Response.StatusCode = 400;
                            await httpContext.Response.WriteAsync("Invalid width");
                            return;
                        }

                        if (quality < 1 || quality > 100)
                        {
                            httpContext.Response.StatusCode = 400;
                            await httpContext.Response.WriteAsync("Invalid quality");
                            return;
                        }

                        // Only the first search result is used; a missing or non-numeric node id
                        // ends the handler without writing a status or body.
                        if (!searchResults.First().Values.TryGetValue("__NodeId", out string? sNodeId))
                        {
                            return;
                        }

                        if (!int.TryParse(sNodeId, out int nodeId))
                        {
                            return;
                        }

                        // Fetch a media item by its NodeID
                        using var cref = globalStateService.UmbracoContextFactory.EnsureUmbracoContext();

                        // The Umbraco context is disposed when the lambda ends, so the cache
                        // lookup must stay inside this handler.
                        var media = cref.UmbracoContext.Media?.GetById(nodeId);
                        string imageUrl = string.Empty;

                        if (media == null)
                        {
                            // we are retrieving it from the index because we cannot retrieve it from the cache yet
                            searchResults.First().Values.TryGetValue("umbracoFile", out imageUrl);
                            if (theme != "light")
                            {
                                // TryGetValue resets imageUrl when the key is absent, which is why
                                // the fallback to umbracoFile follows.
                                bool hasDarkImage = searchResults.First().Values.TryGetValue("darkModeImage", out imageUrl);

                                // Fallback in case the dev has not filled the dark image
                                if (!hasDarkImage || string.IsNullOrEmpty(imageUrl))
                                {
                                    searchResults.First().Values.TryGetValue("umbracoFile", out imageUrl);
                                }
                            }

                            // No image, no party :)
                            if (string.IsNullOrEmpty(imageUrl))
                            {
                                return;
                            }
                        }
                        else
                        {
                            // The media is there now, we can retrieve it
                            imageUrl = media.Value<ImageCropperValue>("umbracoFile")?.Src;
                            if (theme != "light")
                            {
                                // The dark image replaces the default only when the property has a
                                // value, so this branch needs no separate fallback.
                                if (media.HasValue("darkModeImage"))
                                {
                                    imageUrl = media.Value<ImageCropperValue>("darkModeImage")?.Src;
                                }
                            }
                        }

                        // The ".svg" check is case-sensitive, and a null URL gets no parameters.
                        // For example, width=800 with the default quality appends
                        // "?width=800&quality=90" and the HMAC signature the image processor checks.
                        if (width > 0 && !imageUrl?.EndsWith(".svg") == true)
                        {
                            imageUrl = globalStateService.ImageUrlGenerator.GetImageUrl(new ImageUrlGenerationOptions(imageUrl) { Width = width, Quality = quality });
                        }

                        httpContext.Response.Redirect(imageUrl ?? string.Empty);
                        return;
                    }
                }

                httpContext.Response.StatusCode = 404;
                await httpContext.Response.WriteAsync("Themed image does not exist");
            }
            catch
            {
                // Any exception from the search, the cache or URL generation becomes this 500
                // response.
                httpContext.Response.StatusCode = 500;
                await httpContext.Response.WriteAsync("Could not retrieve the themed image");
            }
        }).DisableAntiforgery();

        return app;
    }
}
