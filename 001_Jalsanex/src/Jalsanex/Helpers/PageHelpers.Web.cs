using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Services.Navigation;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Web.Website.Controllers;
using Umbraco.Cms.Web.Common.Controllers;
using Umbraco.Cms.Web.Website.Models;
using Umbraco.Extensions;
using Jalsanex.Configuration;
using Jalsanex.Extensions;
using Jalsanex.Features.HybridCaching;
using Jalsanex.Features.ShortCodes;
using Jalsanex.Models;
using Jalsanex.Models.Messaging;
using Jalsanex.Models.Rendering;
using Jalsanex.Services;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Umbraco.Cms.Web.Common.Views;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace Jalsanex.Helpers;

public static partial class PageHelpers
{
  //An extension for handling cachable partial views
  public static async ValueTask<HtmlString> CachedPartialAsync(this IHtmlHelper html, IUmbracoContext context, GlobalStateService globalStateService, IPublishedContent page, string partialName, bool varyByUrl = false, ViewDataDictionary? viewDataDictionary = null)
  {
    //Handle never when we can't get stuff
    if (context == null || globalStateService == null)
    {
      return new HtmlString(string.Empty);
    }

    //Set some helpful variables for deciding if we're caching and how
    var useCache = WebAppHelper.GetContentCacheSeconds(context, globalStateService) > 0 && globalStateService.EnvironmentUsesCaching;
    // The partial name is lower-cased before hashing, so names differing only in case share a
    // cache entry.
    var cacheKey = Secrets.Crc32(partialName.ToLower()).ToString();

    //Use a cachekey based on the page key and a seed for this partial
    //Optionally vary by url, which is useful for partials that are the same on every page, but might contain links to the current page
    cacheKey = CacheHelpers.MakeAppCacheKey(page.Key, cacheKey, varyByUrl ? globalStateService.HttpContextAccessor.HttpContext : null);

    //Return the cached version if the item exists
    if (useCache && globalStateService.RuntimeCache.ItemExists(cacheKey))
    {
      // The cached markup is wrapped in comments marking where the cached section starts and ends
      // in the page source.
      return new HtmlString($"{Environment.NewLine}<!-- Cache:Start -->{Environment.NewLine}{globalStateService.RuntimeCache.SafeGetCacheItem<string>(cacheKey, string.Empty)}{Environment.NewLine}<!-- Cache:End -->{Environment.NewLine}");
    }

    //Cache it since it doesn't exist
    var markup = (await html.PartialAsync(partialName, page, viewDataDictionary)).ToHtmlString();

    //We are overriding default caching with the app cache here, becasue we don't want people to be able to access the "preview first view" until after publishing
    //This was happening because the head content was being cached when users viewed the unpublished site
    if (useCache)
    {
      // The entry expires after the content cache seconds for this context; markup is stored only
      // when caching is on, so uncached renders never fill the cache.
      globalStateService.RuntimeCache.InsertCacheItem(cacheKey, () => markup!, TimeSpan.FromSeconds(WebAppHelper.GetContentCacheSeconds(context, globalStateService)), false);
    }

    return new HtmlString(markup!);
  }
}
