/*
 * Extension methods that turn an Umbraco media item into a media UDI, test whether a crop-aware
 * media value has an image source, and wrap a content or element property in a ThemedImage. The
 * ThemedImage is built from the current Umbraco context and the GlobalStateService.
 */
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Services.Navigation;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Web.Website.Controllers;
using Umbraco.Cms.Web.Website.Models;
using Umbraco.Extensions;
using Jalsanex.Models;
using Jalsanex.Services;
using Microsoft.Extensions.Caching.Memory;
using Umbraco.Cms.Core.Cache;
using Jalsanex.Models.Media;

namespace Jalsanex.Helpers;

public static class MediaHelpers
{
  public static Udi? GetUdi(this IMedia? mediaItem)
  {
    // A null item gives null; otherwise the UDI is built from the item's Key Guid rather than its
    // integer id.
    return mediaItem != null ? new GuidUdi(Constants.UdiEntityType.Media, mediaItem.Key) : null;
  }

  public static bool HasImage(this MediaWithCrops? mediaWithCrops)
  {
    // A null value, or one whose local crop source is null or empty, counts as having no image.
    return !string.IsNullOrEmpty(mediaWithCrops?.LocalCrops.Src);
  }

  public static ThemedImage GetThemedImage(this IPublishedContent publishedContent, IUmbracoContext context, GlobalStateService globalStateService, string propertyAlias, string? culture = null, string? segment = null, Fallback fallback = default)
  {
    return new ThemedImage(context, globalStateService, publishedContent, propertyAlias, culture, segment, fallback);
  }

  public static ThemedImage GetThemedImage(this IPublishedElement publishedElement, IUmbracoContext context, GlobalStateService globalStateService, string propertyAlias, string? culture = null, string? segment = null)
  {
    // This element overload takes no Fallback argument and passes none on to ThemedImage.
    return new ThemedImage(context, globalStateService, publishedElement, propertyAlias, culture, segment);
  }
}
