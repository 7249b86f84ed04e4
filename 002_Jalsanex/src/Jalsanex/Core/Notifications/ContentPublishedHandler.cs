/*
 * Keeps per-site caches and the search index in step with publishing. For each published item it
 * resolves the published version and its level-1 ancestor, whose key names that site's "head" and
 * "content" caches in StateService.CacheService. Publishing anything at or under a settings node
 * clears those caches and then the whole cache service. Publishing one of the listed page types
 * drops only that page's cached entries and the site map entries, and reindexes the page. Other
 * types cause no action.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;

namespace Jalsanex.Core.Notifications
{
    public class ContentPublishedHandler : INotificationHandler<ContentPublishedNotification>
    {
        public ContentPublishedHandler(IStateService stateService)
        {
            StateService = stateService;
        }

        IStateService StateService { get; }

        public void Handle(ContentPublishedNotification notification)
        {
            var pages = new string[] { "fourOhFourPage", "blockContentPage", "blockContentPageChildrenListView", "homePage" };
            foreach (var node in notification.PublishedEntities)
            {
                var nodePage = StateService.UmbracoContext.Content.GetById(node.Key);
                // Items missing from the published cache are skipped.
                if (nodePage != null)
                {
                    var isSettingsNode = nodePage.AncestorsOrSelf().Where(c => c.ContentType.Alias == "settings");
                    var isHomeNode = nodePage.AncestorOrSelf(1);
                    if (isSettingsNode.Any())
                    {
                        StateService.Logger.LogInformation("Published => Setting; all website caches cleared");
                        StateService.CacheService["head" + isHomeNode.Key.ToString()]?.Clear();
                        StateService.CacheService["content" + isHomeNode.Key.ToString()]?.Clear();
                        StateService.CacheService.Clear();
                    }
                    else if (pages.Contains(nodePage.ContentType.Alias))
                    {
                        // The not-found page is evicted from the caches but not reindexed.
                        if (nodePage.ContentType.Alias != "fourOhFourPage")
                        {
                            SearchDataHelpers.ReindexPublishedContent(nodePage, StateService);
                        }
                        // Removes the entries whose keys start with this page's key from both site
                        // caches; entries prefixed "xml-site-map" in the content cache are removed
                        // as well.
                        StateService.CacheService["head" + isHomeNode.Key.ToString()]?.DeleteByKeyPrefix(nodePage.Key.ToString());
                        StateService.CacheService["content" + isHomeNode.Key.ToString()]?.DeleteByKeyPrefix(nodePage.Key.ToString());
                        StateService.CacheService["content" + isHomeNode.Key.ToString()]?.DeleteByKeyPrefix("xml-site-map");
                    }
                }
            }
        }
    }
}
