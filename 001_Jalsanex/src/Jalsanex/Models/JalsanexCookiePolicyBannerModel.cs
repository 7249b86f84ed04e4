/*
 * Holds the settings a cookie policy banner view reads: the shared GlobalStateService, CSS class
 * strings for the wrappers, grid, busy icon, text sizes and colours, the banner text, and the text
 * and alt text for the "only required" and "accept all" anchors. It has no logic, and each
 * property is a plain settable value.
 */
using Microsoft.AspNetCore.Http;
using Jalsanex.Extensions;
using Jalsanex.Services;

namespace Jalsanex.Models;

public sealed class JalsanexCookiePolicyBannerModel
{
  /// <summary>
  /// Set by whoever builds the model; nothing in this class reads it.
  /// </summary>
  public GlobalStateService GlobalStateService { get; set; }
  public string CookieBannerEffectsClasses { get; set; }
  public string OuterWrapperClasses { get; set; }
  public string ElasticWrapperClasses { get; set; }
  public string InnerWrapperClasses { get; set; }
  public string GridClasses { get; set; }
  public string IconBusyClasses { get; set; }
  public string BannerTextSizeClasses { get; set; }
  public string OnlyRequiredAnchorTextSizeClasses { get; set; }
  public string AcceptAllAnchorTextSizeClasses { get; set; }
  public string BannerColorClasses { get; set; }
  public string OnlyRequiredAnchorColorClasses { get; set; }
  public string AcceptAllAnchorColorClasses { get; set; }
  public string OnlyRequiredAnchorClasses { get; set; }
  public string OnlyRequiredAnchorIconClasses { get; set; }
  public string AcceptAllAnchorClasses { get; set; }
  public string AcceptAllAnchorIconClasses { get; set; }
  public string BannerTextHtml { get; set; }
  /// <summary>
  /// Each anchor has its own visible text and a separate alt text string.
  /// </summary>
  public string OnlyRequiredAnchorText { get; set; }
  public string OnlyRequiredAnchorAltText { get; set; }
  public string AcceptAllAnchorText { get; set; }
  public string AcceptAllAnchorAltText { get; set; }
}
