/*
 * Gathers what a file attachment view needs: a list of MediaWithCrops files with the service,
 * Umbraco context and parent page, icon and CSS class options, and four mask strings for title,
 * details, download and view text. The model only stores these values.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using Jalsanex.Extensions;
using Jalsanex.Services;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Web;

namespace Jalsanex.Models;

public sealed class JalsanexFileAttachmentModel
{
  public GlobalStateService GlobalStateService { get; set; }
  public IUmbracoContext UmbracoContext { get; set; }
  public IPublishedContent ParentPage { get; set; }

  /// <summary>
  /// Defaults to true if not supplied
  /// </summary>
  public bool ShowIcon { get; set; } = true;
  public string FontAwesomeIconClass { get; set; }
  public string FontAwesomeClass { get; set; }
  public string CssClass { get; set; }
  public string ForceIconClass { get; set; }
  /// <summary>
  /// The masks are kept exactly as given; nothing here formats them.
  /// </summary>
  public string TitleMask { get; set; }
  public string DetailsMask { get; set; }
  public string DownloadMask { get; set; }
  public string ViewMask { get; set; }

  /// <summary>
  /// Null until assigned, because no empty list is created by default.
  /// </summary>
  public List<MediaWithCrops> Files { get; set; }
}
