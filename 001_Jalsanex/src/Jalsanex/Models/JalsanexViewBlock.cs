/*
 * Base Razor view for block list items, the BlockListItem counterpart of the rich text block base.
 * Content and settings come straight from the model, GlobalStateService is resolved from request
 * services, and ParentPage is taken from ViewData. JsSelector yields a stable id for scripts: the
 * jalsanexStaticId setting when it is non-empty, or else a generated unique id.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.Extensions.DependencyInjection;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Web.Common.Views;

namespace Jalsanex.Models;

public abstract class JalsanexViewBlock : UmbracoViewPage<BlockListItem>
{
  string _jsSelector;

  /// <summary>
  /// Resolved again on each access rather than stored in a field.
  /// </summary>
  protected GlobalStateService GlobalStateService => Context.RequestServices.GetRequiredService<GlobalStateService>();
  protected IPublishedElement BlockContent => Model.Content;
  protected IPublishedElement BlockSettings => Model.Settings;
  /// <summary>
  /// Null if the ViewData entry is missing or holds a non-IPublishedContent value.
  /// </summary>
  protected IPublishedContent ParentPage => ViewData.TryGetValue("ParentPage", out object value) == true ? value as IPublishedContent : null;
  protected string JsSelector
  {
    get
    {
      // Once set, the id is reused for this view, keeping markup and script references in step.
      if (_jsSelector != null) return _jsSelector;

      // A non-empty jalsanexStaticId setting takes precedence over a generated unique id.
      if (!string.IsNullOrEmpty(PublishedElementHelpers.SafeValue(BlockSettings, "jalsanexStaticId", "")))
        _jsSelector = PublishedElementHelpers.SafeValue(BlockSettings, "jalsanexStaticId", "");
      else
        _jsSelector = Strings.CreateUniqueId();

      return _jsSelector;
    }
  }
}
