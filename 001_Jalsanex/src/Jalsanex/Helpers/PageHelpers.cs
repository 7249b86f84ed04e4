using System.Text;
using Microsoft.Extensions.Hosting;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Services.Navigation;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Web.Website.Controllers;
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
using Microsoft.AspNetCore.Http;

namespace Jalsanex.Helpers;


//Page Head Output
public static partial class PageHelpers
{
  /// <summary>
  /// Renders the cached meta head partial for the page, or nothing when no head should be output.
  /// </summary>
  public static async ValueTask<HtmlString> RenderPageHeadAsync(this IHtmlHelper html, PageState pageState, IUmbracoContext context, GlobalStateService globalStateService, IPublishedContent page)
  {
    //Handle rendering an empty string if the page state is redirecting
    if (pageState == null || pageState.Redirecting || pageState.Forbidden)
    {
      return new HtmlString(string.Empty);
    }

    //Return the cachable partial's results
    return await html.CachedPartialAsync(context, globalStateService, page, "Jalsanex/_JalsanexMetaHead" );
  }
}


//Forbidden Content Output
public static partial class PageHelpers
{
  /// <summary>
  /// Renders the cached access-denied partial only when the page state is forbidden.
  /// </summary>
  public static async ValueTask<HtmlString> RenderForbiddenContentAsync(this IHtmlHelper html, PageState pageState, IUmbracoContext context, GlobalStateService globalStateService, IPublishedContent page)
  {
    //Handle rendering an empty string if the page state is not forbidden
    if (pageState == null || !pageState.Forbidden)
    {
      return new HtmlString(string.Empty);
    }

    //Return the cachable partial's results
    return await html.CachedPartialAsync(context, globalStateService, page, "Jalsanex/_JalsanexForbiddenContent");
  }
}


//Code Injection Output
public static partial class PageHelpers
{
  //Head Output
  public static async ValueTask<HtmlString> RenderCodeInjectionBeforeHeadEndAsync(this IHtmlHelper html, PageState pageState, IUmbracoContext context, GlobalStateService globalStateService, IPublishedContent page)
  {
    return await html.RenderCodeInjectionAsync(pageState, context, globalStateService, page, "Before </head>");
  }

  //After Body Output
  public static async ValueTask<HtmlString> RenderCodeInjectionAfterBodyAsync(this IHtmlHelper html, PageState pageState, IUmbracoContext context, GlobalStateService globalStateService, IPublishedContent page)
  {
    return await html.RenderCodeInjectionAsync(pageState, context, globalStateService, page, "After <body>");
  }

  //Body End Output
  public static async ValueTask<HtmlString> RenderCodeInjectionBeforeBodyEndAsync(this IHtmlHelper html, PageState pageState, IUmbracoContext context, GlobalStateService globalStateService, IPublishedContent page)
  {
    // Interpolation turns the result into a new HtmlString carrying the same markup.
    var codeInjectionHtml = await html.RenderCodeInjectionAsync(pageState, context, globalStateService, page, "Before </body>");

    return new HtmlString($"{codeInjectionHtml}");
  }

  //Shared Code Injection Output Logic
  private static async ValueTask<HtmlString> RenderCodeInjectionAsync(this IHtmlHelper html, PageState pageState, IUmbracoContext context, GlobalStateService globalStateService, IPublishedContent page, string codeId)
  {
    //We don't want to render this if the page is redirecting or forbidden
    if (pageState == null || pageState.Redirecting || pageState.Forbidden)
    {
      // Redirecting and forbidden pages get no injected snippets.
      return new HtmlString(string.Empty);
    }

    //return nothing if there is no request context or umbraco context
    if (context == null || globalStateService == null)
    {
      // Without the Umbraco context or the global state service shortcodes cannot be expanded, so
      // nothing is injected.
      return new HtmlString(string.Empty);
    }

    //Return the placeholder
    return await ValueTask.FromResult(new HtmlString(
      page.GetInjectableCode("inheritedInjectedCode", codeId, globalStateService.WebHostEnvironment, globalStateService.HttpContextAccessor.HttpContext ?? new DefaultHttpContext(), true).WithShortCodes(context, globalStateService, true) +
      page.GetInjectableCode("isolatedInjectedCode", codeId, globalStateService.WebHostEnvironment, globalStateService.HttpContextAccessor.HttpContext ?? new DefaultHttpContext()).WithShortCodes(context, globalStateService, true)
    ));
  }

  //Check if they have cookie consent
  public static bool HasCookieConsent(HttpContext context)
  {
    // Only the exact value "all", ignoring case, counts as consent; a missing cookie counts as
    // none.
    return (context.Request.Cookies["cookie-consent"] ?? string.Empty).InvariantEquals("all");
  }

  //Get Injectable Code
  public static string GetInjectableCode(this IPublishedContent pubContent, string propertyAlias, string location, Microsoft.AspNetCore.Hosting.IWebHostEnvironment env, HttpContext context, bool inheritable = false)
  {
    //If the page is null, or the value is empty, return an empty string
    if (pubContent == null || string.IsNullOrEmpty(propertyAlias)) return string.Empty;

    //Check if the property value is available
    var propValueAvailable = pubContent.PropValueAvailable(propertyAlias);

    //If the property value is not available and it's not isolated, check ancestors
    if (inheritable && !propValueAvailable)
    {
      // For inheritable aliases a value on any ancestor is enough to continue.
      propValueAvailable = pubContent.AncestorPropValueAvailable(propertyAlias);
    }

    //return an empty string if there is no property value available
    if (!propValueAvailable) return string.Empty;

    var propertyValue = string.Empty;
    var injectableContents = pubContent.SafeBlocklistValue(propertyAlias).AsEnumerable();

    //If the property value is inheritable, get the ancestor's property value instead
    if (inheritable)
    {
      // For inheritable aliases the blocks come from the ancestor lookup, not from this page's own
      // property.
      injectableContents = pubContent.AncestorSafeBlocklistValue(propertyAlias);
    }

    //Loop the contents to find the one with the matching location
    foreach (var injectableContent in injectableContents)
    {
      //Get the published content type for the item
      var pub = injectableContent.Content;

      //Go through the elements for this item, match te location we want, and then get the value
      if (pub.SafeValue("location", string.Empty) != location) continue;

      //Skip this if visitor agreement is required and they have not provided consent
      if (pub.IsTrue("requiresVisitorAgreement") && !HasCookieConsent(context)) continue;

      //Skip this if the environment doesn't match
      if (pub.SafeValue("environment", string.Empty) != "All" &&
         (!env.IsProduction() || pub.SafeValue("environment", string.Empty) != "Production") &&
         (!env.IsEnvironment("QA") || pub.SafeValue("environment", string.Empty) != "QA") &&
         (!env.IsStaging() || pub.SafeValue("environment", string.Empty) != "Staging") &&
         (!env.IsDevelopment() || pub.SafeValue("environment", string.Empty) != "Development")) continue;

      //Add the property value if we find a match
      propertyValue += pub.SafeValue("code", string.Empty);
    }

    // Code from every matching block is concatenated in list order; returns empty when none match.
    return propertyValue;
  }
}

//Site Map XML
public static partial class PageHelpers
{
  /// <summary>
  /// Moves an old sitemap date into the last freshnessDays days so pages keep appearing recently
  /// changed; dates already recent enough are returned unchanged.
  /// </summary>
  public static DateTime GetFreshDateTime(this DateTime dateTime, int freshnessDays = 0)
  {
    //Return the existing DateTime by default, or if the value is less than 1
    if (freshnessDays <= 0) return dateTime;

    //Get the lowest acceptable date
    var updatedDate = DateTime.Now.AddDays(-1 * freshnessDays);

    //Exit early if this date is not too old
    if (dateTime >= updatedDate) return dateTime;

    //Create a consistent date seed based on the original date. We can confirm pages don't get SO fresh that google gets suspicious, nut updating them randomly each week.
    var rand = new Random((dateTime.Year * 365) + (dateTime.Month * 30) + (dateTime.Day));
    // Offset is 0 to freshnessDays - 1, so the result is never later than yesterday relative to
    // now.
    var randDays = rand.Next(0, freshnessDays);

    //The earliest date that it could be, with a random day added on
    var freshestDate = DateTime.Now.AddDays(-1 * freshnessDays).AddDays(randDays);
    // Adds the original seconds and wraps at 86400 so the time stays within one day.
    var freshTimeSeconds = (rand.Next(0, 86400) + dateTime.Second) % 86400;

    return new DateTime(DateOnly.FromDateTime(freshestDate), TimeOnly.FromTimeSpan(TimeSpan.FromSeconds(freshTimeSeconds)));
  }

  /// <summary>
  /// Appends a url entry for each child with a template and search indexing allowed, in sort order,
  /// then recurses into its children.
  /// </summary>
  public static async ValueTask IterateChildNodesForXmlSiteMapAsync(this IPublishedContent startNode, StringBuilder htmlContent, GlobalStateService globalStateService, int freshnessDays = 0)
  {
    //We're going to iterate over all of the child nodes to the starting point
    //Get child items
    foreach (var item in startNode.Children().Where(d => !string.IsNullOrEmpty(d.GetTemplateAlias()) && d.IsTrue("allowSearchIndexing")).OrderBy(m => m.SortOrder))
    {
      // The :s format has no zone, so "+00:00" is appended as a fixed offset.
      htmlContent.Append($"<url>\r\n    <loc>{item.GetAbsoluteUrl(globalStateService)}</loc>\r\n    <lastmod>{item.UpdateDate.GetFreshDateTime(freshnessDays):s}+00:00</lastmod>\r\n</url>");

      // Recursion stops below level 100, bounding the depth.
      if (item.Level <= 100 && item.Children().Any())
      {
        await item.IterateChildNodesForXmlSiteMapAsync(htmlContent, globalStateService, freshnessDays);
      }
    }
  }
}
