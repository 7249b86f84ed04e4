/*
 * Bundles a form's published content with the service, Umbraco context, parent page and Font
 * Awesome class a form view uses; Form stays null until set.
 */
using Microsoft.AspNetCore.Http;
using Jalsanex.Extensions;
using Jalsanex.Services;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Web;

namespace Jalsanex.Models;

public sealed class JalsanexFormModel
{
  public GlobalStateService GlobalStateService { get; set; }
  public IUmbracoContext UmbracoContext { get; set; }
  public IPublishedContent ParentPage { get; set; }
  public string FontAwesomeClass { get; set; }
  public IPublishedContent Form { get; set; }
}
