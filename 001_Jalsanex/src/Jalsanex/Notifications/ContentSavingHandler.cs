/*
 * Adjusts two content types as they are saved. For category items, each culture's name is split on
 * colons and written into that culture's segments property, one part per line. For settings items,
 * the blocks in siteAccessKeys are read as JSON. Each unexpired key becomes a paragraph of links,
 * one per domain of the site's home node, and the result is stored as HTML in
 * validSiteAccessKeyURLs. BlockValue reads single values out of those stored blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Jalsanex.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Web.Common;
using Umbraco.Cms.Web.Common.DependencyInjection;
using Umbraco.Extensions;

namespace Jalsanex.Notifications;

public sealed class ContentSavingHandler : INotificationHandler<ContentSavingNotification>
{
    private GlobalStateService gss;

    public ContentSavingHandler(GlobalStateService globalStateService)
    {
        gss = globalStateService;
    }

    public void Handle(ContentSavingNotification notification)
    {
        // The Umbraco context is ensured for the whole loop because the home-node lookup in the
        // settings branch reads through it.
        using (var referenceFactory = gss.UmbracoContextFactory.EnsureUmbracoContext())
        {
            foreach (var item in notification.SavedEntities)
            {
                // Other content types pass through untouched; the category branch ends with
                // continue, so the settings branch below only sees settings items.
                if (item.ContentType.Alias.InvariantEquals("jalsanexSettings") || item.ContentType.Alias.InvariantEquals("jalsanexCategory"))
                {
                    if (item.ContentType.Alias.InvariantEquals("jalsanexCategory"))
                    {
                        // Handle is synchronous, so it blocks on Result to get the language list.
                        var allLanguages = gss.LanguageService.GetAllAsync().Result;
                        foreach (var lang in allLanguages)
                        {
                            string segmentString = item.GetCultureName(lang.IsoCode);
                            if (!string.IsNullOrEmpty(segmentString))
                            {
                                List<string> segments = [];
                                // A name with no colon becomes one segment; otherwise empty pieces
                                // are dropped and each piece is trimmed, so "Shoes : Kids:" gives
                                // "Shoes" and "Kids".
                                if (!segmentString.Contains(':'))
                                    segments.Add(segmentString.Trim());
                                else
                                    foreach (var segment in segmentString.Split(':', System.StringSplitOptions.RemoveEmptyEntries))
                                        segments.Add(segment.Trim());
                                // Stores the segments newline-separated for this culture only; the
                                // null-conditional skips types that have no segments property.
                                item.Properties["segments"]?.SetValue(string.Join(System.Environment.NewLine, segments), lang.IsoCode, null);
                            }
                        }
                        continue;
                    }

                    if (item.ContentType.Alias.InvariantEquals("jalsanexSettings"))
                    {
                        string urlsForAccessKeys = string.Empty;
                        var homeNode = WebAppHelper.GetHomeNode(referenceFactory.UmbracoContext, gss);
                        // Without a home node the id stays -1, and validSiteAccessKeyURLs is not
                        // written at all.
                        var homeID = homeNode?.Id ?? -1;
                        if (homeID != -1)
                        {
                            var siteDomains = gss.GetDomains(homeID).ToList();
                            var siteAccessKeys = item.GetEditedValue<string>("siteAccessKeys");

                            if (!string.IsNullOrEmpty(siteAccessKeys))
                            {
                                try
                                {
                                    var siteAccessKeysNode = JsonDocument.Parse(siteAccessKeys).RootElement;
                                    var siteAccessIterator = siteAccessKeysNode.GetProperty("contentData");
                                    // Sorting by access key makes the listing alphabetical; a
                                    // block with no key sorts as an empty string.
                                    var siteAccesses = siteAccessIterator.EnumerateArray().ToList().OrderBy(x => { return BlockValue(x, "accessKey") ?? string.Empty; });
                                    foreach (var siteAccess in siteAccesses)
                                    {
                                        var key = BlockValue(siteAccess, "accessKey") ?? string.Empty;
                                        // A missing expiration date defaults to 99 years ahead, so
                                        // that key never expires. A date that fails to parse
                                        // throws, which ends the loop; the paragraphs built so far
                                        // are kept.
                                        var expDate = DateTimeOffset.Parse(BlockValue(siteAccess, "expirationDate") ?? DateTimeOffset.UtcNow.AddYears(99).ToString());
                                        if (!string.IsNullOrEmpty(key) && expDate > DateTimeOffset.UtcNow)
                                        {
                                            urlsForAccessKeys += "<p><strong>" + key + "</strong><br />";
                                            foreach (var siteHost in siteDomains)
                                            {
                                                urlsForAccessKeys += $"<a href=\"https://{siteHost}/{key}\" target=\"_blank\">https://{siteHost}/{key}</a><br />";
                                            }
                                            // Removes the line break after the last link before
                                            // the paragraph is closed; with no domains it removes
                                            // the break after the bold key instead.
                                            urlsForAccessKeys = urlsForAccessKeys.TrimEnd("<br />");
                                            urlsForAccessKeys += "</p>";
                                        }
                                    }
                                }
                                catch
                                {

                                }
                            }
                            // Stored as an invariant value; when no key qualified, or the JSON
                            // could not be read, the placeholder text is stored instead.
                            item.Properties["validSiteAccessKeyURLs"]?.SetValue(string.IsNullOrEmpty(urlsForAccessKeys) ? "No Site Access Keys" : urlsForAccessKeys, null);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// The value of a property of a stored block item: Umbraco keeps them as "values": [{ "alias", "value" }].
    /// A date value stored as { "date": ... } gives its date.
    /// </summary>
    private static string? BlockValue(JsonElement block, string alias)
    {
        // A block with no values array throws here; in the caller that exception is caught by its
        // try.
        foreach (var value in block.GetProperty("values").EnumerateArray())
        {
            if (value.GetProperty("alias").GetString() == alias && value.TryGetProperty("value", out var v))
            {
                // Only an object with a date member, or a plain string, gives text; numbers,
                // arrays and other shapes give null, just like a missing alias.
                return v.ValueKind == JsonValueKind.Object && v.TryGetProperty("date", out var date) ? date.GetString() : v.ValueKind == JsonValueKind.String ? v.GetString() : null;
            }
        }

        return null;
    }
}
