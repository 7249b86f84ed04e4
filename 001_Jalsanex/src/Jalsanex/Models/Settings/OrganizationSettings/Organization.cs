using System.Collections.Generic;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Jalsanex.Models.Media;
using Jalsanex.Services;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Web;
using Umbraco.Extensions;

namespace Jalsanex.Models.Settings.OrganizationSettings;

public sealed class Organization : EntityBase
{
    public GlobalStateService GlobalStateService { get; }
    public IUmbracoContext UmbracoContext { get; }
    public IPublishedContent OrganizationNode { get; }
    public string LegalTitle { get; }
    public string MarketingTitle { get; }
    public string Copyright { get; }
    public ThemedImage LogoWide { get; }
    public ThemedImage LogoTall { get; }
    public ThemedImage LogoSquare { get; }
    public ThemedImage WebsiteAvatarPng { get; }
    public ThemedImage AppleTouchIcon { get; }
    public List<Location> Locations { get; } = [];
    public List<SocialNetwork> SocialNetworks { get; } = [];

    public Organization(IPublishedContent organization, IUmbracoContext context, GlobalStateService globalStateService)
    {
        GlobalStateService = globalStateService;
        UmbracoContext = context;
        OrganizationNode = organization;
        // Each text property falls back to an empty string through SafeValue.
        LegalTitle = OrganizationNode.SafeValue("legalTitle", string.Empty);
        MarketingTitle = OrganizationNode.SafeValue("marketingTitle", string.Empty);
        Copyright = OrganizationNode.SafeValue("copyright", string.Empty);
        
        // Every image is a ThemedImage read from the property alias given here; adding another
        // image means adding a property and a matching alias line.
        LogoWide = new ThemedImage(context, globalStateService, OrganizationNode, "logoWide");
        LogoTall = new ThemedImage(context, globalStateService, OrganizationNode, "logoTall");
        LogoSquare = new ThemedImage(context, globalStateService, OrganizationNode, "logoSquare");
        WebsiteAvatarPng = new ThemedImage(context, globalStateService, OrganizationNode, "websiteAvatarPng");
        AppleTouchIcon = new ThemedImage(context, globalStateService, OrganizationNode, "appleTouchIcon");

        foreach(BlockListItem item in OrganizationNode.SafeBlocklistValue("locations"))
        {
            // Locations keep their block order and share this organization's context and service.
            Locations.Add(new Location(item, context, globalStateService));
        }
        
        foreach(BlockListItem item in OrganizationNode.SafeBlocklistValue("socialNetworks"))
        {
            // Social network entries need only their block, because they read plain values and do
            // no shortcode formatting.
            SocialNetworks.Add(new SocialNetwork(item));
        }
    }
}
