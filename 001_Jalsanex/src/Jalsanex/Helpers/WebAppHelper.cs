using Jalsanex.Services;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Web;
using Umbraco.Extensions;

namespace Jalsanex.Helpers;

/// <summary>
/// Locates site sections by document type alias beneath the home node and reads values from them;
/// each lookup returns null when a step in the chain is missing.
/// </summary>
public static class WebAppHelper
{
    /// <summary>
    /// Gets the home node (root "/").
    /// </summary>
    public static IPublishedContent? GetHomeNode(
        this IUmbracoContext context,
        GlobalStateService globalStateService)
    {
        // The home node is whichever document resolves the root route "/"; when none does, every
        // node lookup below yields null.
        Guid? key = globalStateService.DocumentUrlService.GetDocumentKeyByRoute("/", null, null, false);
        return key.HasValue ? context.Content.GetById(key.Value) : null;
    }

    /// <summary>
    /// Gets the settings node.
    /// </summary>
    public static IPublishedContent? GetSettingsNode(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        var global = context.GetHomeNode(globalStateService);
        // Only the first direct child with this alias is used, so duplicate settings nodes beyond
        // the first are ignored.
        return global?.Children().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals("jalsanexSettings"));
    }

    /// <summary>
    /// Gets the forms node.
    /// </summary>
    public static IPublishedContent? GetFormsNode(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        var global = context.GetSettingsNode(globalStateService);
        return global?.Children().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals("jalsanexForms"));
    }

    /// <summary>
    /// Gets the menus node.
    /// </summary>
    public static IPublishedContent? GetMenusNode(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        var global = context.GetSettingsNode(globalStateService);
        return global?.Children().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals("jalsanexMenus"));
    }

    /// <summary>
    /// Gets the organization node.
    /// </summary>
    public static IPublishedContent? GetOrganizationNode(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        var global = context.GetSettingsNode(globalStateService);
        return global?.Children().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals("jalsanexOrganization"));
    }

    /// <summary>
    /// Gets the categories node.
    /// </summary>
    public static IPublishedContent? GetCategoriesNode(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        var global = context.GetSettingsNode(globalStateService);
        return global?.Children().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals("jalsanexCategories"));
    }

    public static IPublishedContent? GetSharedBlocksNode(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        var global = context.GetSettingsNode(globalStateService);
        // Shared blocks sit under the settings node like the other sections, so they depend on the
        // settings node being present.
        return global?.Children().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals("jalsanexSharedBlocks"));
    }

    /// <summary>
    /// Gets the shortcodes node.
    /// </summary>
    public static IPublishedContent? GetShortCodesNode(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        var global = context.GetSettingsNode(globalStateService);
        return global?.Children().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals("jalsanexShortCodes"));
    }

    /// <summary>
    /// Gets the platform cache seconds from settings.
    /// </summary>
    public static int GetPlatformCacheSeconds(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        var global = context.GetSettingsNode(globalStateService);
        // Zero is returned both when the setting is missing and when the settings node cannot be
        // found.
        return global?.SafeValue<int>("platformCacheSeconds", 0) ?? 0;
    }

    /// <summary>
    /// Gets the content cache seconds from settings.
    /// </summary>
    public static int GetContentCacheSeconds(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        var global = context.GetSettingsNode(globalStateService);
        return global?.SafeValue<int>("contentCacheSeconds", 0) ?? 0;
    }

    /// <summary>
    /// Gets the platform settings node.
    /// </summary>
    public static IPublishedContent? GetPlatformSettingsNode(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        // Unlike the other lookups, this searches the root nodes, where the install creates the
        // platform settings, rather than the children of the settings node.
        if (globalStateService.PublishedContentQueryAccessor.TryGetValue(out var publishedContentQuery))
        {
            return publishedContentQuery
                .ContentAtRoot()
                .FirstOrDefault(x => x.IsDocumentType("jalsanexPlatformSettings"));
        }

        return null;
    }


    /// <summary>
    /// Gets the shortcode name/value pairs.
    /// </summary>
    public static Dictionary<string, string> GetShortCodes(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        Dictionary<string, string> shortCodes = new Dictionary<string, string>();
        foreach (var shortcode in context.GetShortCodesNode(globalStateService)?.Children() ?? [])
        {
            // Shortcodes are keyed by node name; TryAdd keeps the first of any duplicate names and
            // silently skips the rest.
            shortCodes.TryAdd(shortcode.Name, shortcode.SafeValue<string>("value", ""));
        }

        return shortCodes;
    }

    /// <summary>
    /// Gets a list of jalsanex menus.
    /// </summary>
    public static List<Models.Settings.Menu> GetMenus(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        List<Models.Settings.Menu> menus = new List<Models.Settings.Menu>();
        // A missing menus node yields an empty list rather than null.
        foreach (var menu in context.GetMenusNode(globalStateService)?.Children() ?? [])
        {
            menus.Add(new (menu));
        }

        return menus;
    }

    /// <summary>
    /// Gets the organization.
    /// </summary>
    public static Models.Settings.OrganizationSettings.Organization GetOrganization(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        // The organization node may be null here; the Organization constructor receives it as is.
        Models.Settings.OrganizationSettings.Organization organization = new (
            context.GetOrganizationNode(globalStateService),
            context,
            globalStateService);
        return organization;
    }

    /// <summary>
    /// Gets the categories.
    /// </summary>
    public static Models.Settings.Categories GetCategories(this IUmbracoContext context, GlobalStateService globalStateService)
    {
        Models.Settings.Categories categories = new (
            context.GetCategoriesNode(globalStateService));
        return categories;
    }

}
