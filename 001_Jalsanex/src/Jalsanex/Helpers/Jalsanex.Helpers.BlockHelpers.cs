using Humanizer;
using System.Data.Common;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Jalsanex.Attributes;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Jalsanex.Models;
using Jalsanex.Models.Schema;
using Jalsanex.Repositories;
using Jalsanex.Services;
using Umbraco.Cms.Api.Common.Attributes;
using Umbraco.Cms.Api.Management.OpenApi;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Cache;
using Umbraco.Cms.Core.DependencyInjection;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Media;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.Membership;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Cms.Core.Routing;
using Umbraco.Cms.Core.Security;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using System.Linq;

namespace Jalsanex.Helpers
{
    /// <summary>
    /// Rendering helpers for block list items, with optional output caching per block.
    /// </summary>
    public static class BlockHelpers
    {
        /// <summary>
        /// Cached Block List Render for swift rendering of block list with caching of components.
        /// For very large content sets you may be better off using this than the built-in UDIB methods.
        /// By default this vary's the cache key by the full url, this is an override from the site settings file when not set for a block
        /// and it's enabled at the environment level.
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="blockList"></param>
        /// <returns></returns>
        public static async ValueTask<HtmlString> CachedBlockListAsync(
            this IHtmlHelper htmlHelper,
            IPublishedContent parentPage,
            IEnumerable<BlockListItem> blockList,
            IUmbracoContext context,
            GlobalStateService globalStateService,
            ViewDataDictionary viewData,
            bool varyByUrl = true)
        {
            // Any missing required argument yields empty markup rather than an exception.
            if (parentPage == null || blockList == null || globalStateService == null || context == null)
            {
                return new HtmlString(string.Empty);
            }

            // Materialised once so the sequence is not enumerated twice (count check and render
            // loop).
            var items = blockList.ToList();
            if (items.Count == 0)
            {
                return new HtmlString(string.Empty);
            }

            // Partial views read the parent page from view data, so it is set before any block
            // renders.
            viewData["ParentPage"] = parentPage;

            // Render blocks sequentially in actual order
            var blockMarkup = globalStateService.StringBuilderPool.Get();
            // Blocks are awaited one at a time so their markup keeps the list order.
            foreach (var blockItem in items)
            {
                blockMarkup.Append(await CachedBlockAsync(htmlHelper, parentPage, blockItem, context, globalStateService, viewData, varyByUrl));
            }

            // The string is taken before the builder goes back to the pool, since a pooled builder
            // may be reused.
            var result = new HtmlString(blockMarkup.ToString());
            globalStateService.StringBuilderPool.Return(blockMarkup);

            return result;
        }

        /// <summary>
        /// Cached Block Render for swift rendering of individual blocks with caching of components.
        /// By default this vary's the cache key by the full url, this is an override from the site settings file when not set for a block
        /// and it's enabled at the environment level.
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="blockList"></param>
        /// <returns></returns>
        public static async ValueTask<HtmlString> CachedBlockAsync(
            this IHtmlHelper htmlHelper,
            IPublishedContent parentPage,
            BlockListItem block,
            IUmbracoContext context,
            GlobalStateService globalStateService,
            ViewDataDictionary viewData,
            bool varyByUrl = true)
        {
            // Unlike the list method, a null block is not checked here; reading block.Content
            // below would throw.
            if (parentPage == null || globalStateService == null || context == null)
            {
                return new HtmlString(string.Empty);
            }

            viewData["ParentPage"] = parentPage;

            var blockContent = block.Content;
            var blockSettings = block.Settings;

            // A hidden flag on either settings or content suppresses the block entirely, before
            // any cache lookup.
            if (blockSettings.IsTrue("jalsanexHidden") || blockContent.IsTrue("jalsanexHidden"))
            {
                return new HtmlString(string.Empty);
            }

            var cacheSeconds = WebAppHelper.GetContentCacheSeconds(context, globalStateService);

            // A value on the settings element wins; only when settings has no value is the content
            // element's flag used.
            var blockCachingActive = blockSettings.PropValueAvailable("jalsanexCacheBlock") ? blockSettings.IsTrue("jalsanexCacheBlock") : blockContent.IsTrue("jalsanexCacheBlock");

            var blockCacheKey = string.Empty;
            if (globalStateService.EnvironmentUsesCaching && blockCachingActive)
            {
                // With varyByUrl false no HTTP context is passed, so one cached copy serves every
                // URL for this page and block.
                blockCacheKey = CacheHelpers.MakeAppCacheKey(parentPage.Key, blockContent.Key, varyByUrl ? globalStateService.HttpContextAccessor.HttpContext : null);
                // A cache time of zero or less disables both reading and writing, even when
                // caching is enabled.
                if (cacheSeconds > 0 && !string.IsNullOrEmpty(blockCacheKey) && globalStateService.RuntimeCache.ItemExists(blockCacheKey))
                {
                    var cachedContent = CacheHelpers.SafeGetCacheItem(globalStateService.RuntimeCache, blockCacheKey, string.Empty);
                    // A cached entry that is blank after trimming counts as a miss and the block
                    // is rendered again.
                    if (!string.IsNullOrEmpty(cachedContent.Trim()))
                    {
                        // Cached output is wrapped in HTML comments naming the block type and key,
                        // to show a cache hit in page source.
                        return new HtmlString("\r\n" + "<!" + "-- " + "Cache:Start / " + blockContent.ContentType.Alias + " " + blockCacheKey + " -" + "->" + "\r\n" + cachedContent + "\r\n" + "<!" + "-- " + "Cache:End / " + blockContent.ContentType.Alias + " -" + "->" + "\r\n");
                    }
                }
            }

            // The partial path is built from the content type alias in PascalCase; e.g. alias
            // "heroBanner" loads "BlockList/Components/HeroBanner".
            var blockComponent = await htmlHelper.PartialAsync("BlockList/Components/" + blockContent.ContentType.Alias.ToPascalCase(), block, viewData);

            /*
            Unlike grid, you can't set an anchor in a block itself, so we add this where applicable
            You can do anchors on child rte pickers in blocks still of course, because they are static
            */

            var html = blockComponent.ToHtmlString();

            // An empty anchor element is placed before the block markup, with its id slugified
            // from the settings value.
            if (blockSettings?.HasValue("jalsanexAnchorText") == true)
            {
                html = "<a id=\"" + blockSettings.SafeValue("jalsanexAnchorText", "").MakeSlug() + "\"></a>\n" + html;
            }

            // Cache off the final result if configured
            if (globalStateService.EnvironmentUsesCaching
            && blockCachingActive
            && !string.IsNullOrEmpty(blockCacheKey)
            && cacheSeconds > 0)
            {
                // The stored HTML already includes the anchor but not the cache comments, which
                // are added only on a hit.
                globalStateService.RuntimeCache.InsertCacheItem(blockCacheKey, () => html, TimeSpan.FromSeconds(cacheSeconds));
            }

            return new HtmlString(html);
        }
    }
}
