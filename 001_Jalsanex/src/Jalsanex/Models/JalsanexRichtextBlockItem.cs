/*
 * Base Razor view for rich text block items. It exposes the block's content and settings from the
 * model, gets GlobalStateService from request services, and reads the parent page from ViewData.
 * JsSelector gives each view an element id.
 */
using Microsoft.Extensions.DependencyInjection;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Web.Common.Views;

namespace Jalsanex.Models;

public abstract class JalsanexRichtextBlockItem : UmbracoViewPage<RichTextBlockItem>
{
  string _jsSelector;

  /// <summary>
  /// Looked up from the request's container on every access; GetRequiredService throws if the
  /// service is not registered.
  /// </summary>
  protected GlobalStateService GlobalStateService => Context.RequestServices.GetRequiredService<GlobalStateService>();
  protected IPublishedElement BlockContent => Model.Content;
  protected IPublishedElement BlockSettings => Model.Settings;
  /// <summary>
  /// Null when ViewData has no ParentPage entry or the entry is not IPublishedContent.
  /// </summary>
  protected IPublishedContent ParentPage => ViewData.TryGetValue("ParentPage", out object value) == true ? value as IPublishedContent : null;
  protected string JsSelector
  {
    get
    {
      // Cached per view instance, so every use in one render gets the same id.
      if (_jsSelector != null) return _jsSelector;

      // A non-empty jalsanexStaticId setting gives a fixed id; otherwise a generated one is used.
      if (!string.IsNullOrEmpty(PublishedElementHelpers.SafeValue(BlockSettings, "jalsanexStaticId", "")))
        _jsSelector = PublishedElementHelpers.SafeValue(BlockSettings, "jalsanexStaticId", "");
      else
        _jsSelector = Strings.CreateUniqueId();

      return _jsSelector;
    }
  }
}
