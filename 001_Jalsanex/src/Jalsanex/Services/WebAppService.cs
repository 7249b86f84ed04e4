/*
 * Finds the Umbraco home node, the settings node beneath it and the forms, menus, organization,
 * shared blocks and short code nodes beneath that, and reads cache and minification switches for
 * the current hosting environment. The many service properties are thin pass-throughs to
 * GlobalStateService. Menus, short codes and the organization are built lazily: each property
 * getter calls its Load method until that method sets a loaded flag, and the built data is then
 * returned from the backing field.
 */
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Examine;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.ObjectPool;
using Jalsanex.Helpers;
using Jalsanex.Models;
using Jalsanex.Models.Settings;
using Jalsanex.Models.Settings.OrganizationSettings;
using Umbraco.Cms.Core.Cache;
using Umbraco.Cms.Core.IO;
using Umbraco.Cms.Core.Media;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Scoping;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Infrastructure.Scoping;
using Umbraco.Extensions;
using IScopeProvider = Umbraco.Cms.Infrastructure.Scoping.IScopeProvider;

namespace Jalsanex.Services;

/// <summary>
/// Encapsulates web application services and values that are applicable for both Umbraco Dependency Injection and class constructor injection
/// </summary>
public sealed class WebAppService : EntityBase
{
    /// <summary>
    /// These instances are the ones the Menus and ShortCodes properties return, and the Load
    /// methods clear and refill them in place.
    /// </summary>
    private readonly List<Menu> _menus = [];
    private readonly Dictionary<string, string> _shortCodes = [];
    /// <summary>
    /// Assigned only by LoadOrganization, and only when an organization node was found.
    /// </summary>
    private Organization _organization;
    public GlobalStateService GlobalStateService { get; set; }

    public WebAppService(GlobalStateService globalStateService)
    {
        GlobalStateService = globalStateService;

        // Load Content
        HomeNode = UmbracoContext.GetHomeNode(globalStateService);

        // Without a home node every other node stays null, both cache durations stay 0 and both
        // environment flags stay false.
        if (HomeNode is null)
        {
            return;
        }

        // Only the first direct child whose document type alias matches, compared
        // case-insensitively, becomes the settings node.
        SettingsNode = HomeNode.Children()!.FirstOrDefault(c => c.ContentType.Alias.InvariantEquals("jalsanexSettings"));

        if (SettingsNode is null)
        {
            return;
        }

        // Each child is tested against five aliases in turn; if two children share an alias the
        // later one overwrites the earlier, and children with other aliases are ignored.
        foreach (IPublishedContent child in SettingsNode.Children()!)
        {
            if (child.ContentType.Alias.InvariantEquals("jalsanexForms"))
            {
                FormsNode = child;
                continue;
            }

            if (child.ContentType.Alias.InvariantEquals("jalsanexMenus"))
            {
                MenusNode = child;
                continue;
            }

            if (child.ContentType.Alias.InvariantEquals("jalsanexOrganization"))
            {
                OrganizationNode = child;
                continue;
            }

            if (child.ContentType.Alias.InvariantEquals("jalsanexSharedBlocks"))
            {
                SharedBlocksNode = child;
                continue;
            }

            if (child.ContentType.Alias.InvariantEquals("jalsanexShortCodes"))
            {
                ShortCodesNode = child;
            }
        }

        // 0 is passed to SafeValue as the fallback for each cache duration.
        PlatformCacheSeconds = SettingsNode!.SafeValue<int>("platformCacheSeconds", 0);
        ContentCacheSeconds = SettingsNode!.SafeValue<int>("contentCacheSeconds", 0);
        // Because && binds tighter than ||, each environment is paired only with its own flag: in
        // Production with MinifyProduction true the result is true whatever MinifyDevelopment
        // holds, and an environment outside these four always yields false.
        EnvironmentUsesMinification = WebHostEnvironment.IsDevelopment() && globalStateService.MinifyDevelopment || WebHostEnvironment.IsStaging() && globalStateService.MinifyStaging || WebHostEnvironment.IsEnvironment("QA") && globalStateService.MinifyQa || WebHostEnvironment.IsProduction() && globalStateService.MinifyProduction;
        EnvironmentUsesCaching = WebHostEnvironment.IsDevelopment() && globalStateService.CacheDevelopment || WebHostEnvironment.IsStaging() && globalStateService.CacheStaging || WebHostEnvironment.IsEnvironment("QA") && globalStateService.CacheQa || WebHostEnvironment.IsProduction() && globalStateService.CacheProduction;
    }

    /// <summary>
    /// Each read goes through EnsureUmbracoContext on the factory instead of keeping a context from
    /// the constructor.
    /// </summary>
    public IUmbracoContext UmbracoContext => GlobalStateService.UmbracoContextFactory.EnsureUmbracoContext().UmbracoContext;
    /// <summary>
    /// These properties read GlobalStateService on every access, so assigning a new one through its
    /// public setter changes what they return, while the nodes, durations and flags found in the
    /// constructor are not recomputed.
    /// </summary>
    public AppCaches AppCaches => GlobalStateService.AppCaches;
    public IConfiguration Configuration => GlobalStateService.Configuration;

    public IContentService ContentService => GlobalStateService.ContentService;
    public IContentTypeBaseServiceProvider ContentTypeBaseServiceProvider => GlobalStateService.ContentTypeBaseServiceProvider;
    public ICoreScopeProvider CoreScopeProvider => GlobalStateService.CoreScopeProvider;
    public IDomainService DomainService => GlobalStateService.DomainService;

    public IExamineManager ExamineManager => GlobalStateService.ExamineManager;

    public IHttpContextAccessor HttpContextAccessor => GlobalStateService.HttpContextAccessor;

    public IImageUrlGenerator ImageUrlGenerator => GlobalStateService.ImageUrlGenerator;

    public IJsonSerializer JsonSerializer => GlobalStateService.JsonSerializer;

    public ILanguageService LocalizationService => GlobalStateService.LanguageService;

    public Microsoft.Extensions.Logging.ILogger<GlobalStateService> Logger => GlobalStateService.Logger;

    public MediaFileManager MediaFileManager => GlobalStateService.MediaFileManager;

    public IMediaService MediaService => GlobalStateService.MediaService;
    public MediaUrlGeneratorCollection MediaUrlGeneratorCollection => GlobalStateService.MediaUrlGeneratorCollection;
    public IMemberService MemberService => GlobalStateService.MemberService;

    public IAppPolicyCache RuntimeCache => GlobalStateService.RuntimeCache;

    public IScopeProvider ScopeProvider => GlobalStateService.ScopeProvider;

    public IShortStringHelper ShortStringHelper => GlobalStateService.ShortStringHelper;

    public IVariationContextAccessor VariationContextAccessor => GlobalStateService.VariationContextAccessor;

    public IWebHostEnvironment WebHostEnvironment => GlobalStateService.WebHostEnvironment;

    public UrlEncoder UrlEncoder => GlobalStateService.UrlEncoder;

    public ObjectPool<StringBuilder> StringBuilderPool => GlobalStateService.StringBuilderPool;

    public Regex ShortCodeRegex => GlobalStateService.ShortCodeRegex;

    public JsonSerializerOptions CaseInsensitiveJsonSerializerOptions => GlobalStateService.CaseInsensitiveJsonSerializerOptions;

    public string SfumatoDarkMode => GlobalStateService.SfumatoDarkMode;

    public bool SfumatoUseAutoTheme => GlobalStateService.SfumatoUseAutoTheme;

    public IPublishedContent? FormsNode { get; private set; }

    public IPublishedContent? HomeNode { get; private set; }

    public IPublishedContent? MenusNode { get; private set; }

    public IPublishedContent? OrganizationNode { get; private set; }

    public IPublishedContent? SettingsNode { get; private set; }

    public IPublishedContent? SharedBlocksNode { get; private set; }

    public IPublishedContent? ShortCodesNode { get; private set; }

    public int PlatformCacheSeconds { get; private set; }

    public int ContentCacheSeconds { get; private set; }

    public bool EnvironmentUsesCaching { get; private set; }

    public bool EnvironmentUsesMinification { get; private set; }

    /// <summary>
    /// These flags are public: setting one back to false makes the next read of its property clear
    /// and rebuild that data.
    /// </summary>
    public bool ShortCodesLoaded { get; set; }
    public bool MenusLoaded { get; set; }
    public bool OrganizationLoaded { get; set; }

    public List<Menu> Menus
    {
        get
        {
            // When MenusNode is null LoadMenus returns without setting MenusLoaded, so every read
            // retries and returns the empty list.
            if (!MenusLoaded)
            {
                LoadMenus();
            }

            return _menus;
        }
    }

    public Dictionary<string, string> ShortCodes
    {
        get
        {
            if (!ShortCodesLoaded)
            {
                LoadShortCodes();
            }

            return _shortCodes;
        }
    }

    public Organization Organization
    {
        get
        {
            // With no organization node LoadOrganization builds nothing and OrganizationLoaded
            // stays false, so each read tries again.
            if (!OrganizationLoaded)
            {
                LoadOrganization();
            }

            return _organization;
        }
    }


    /// <summary>
    /// Fills the short code map from the children of the short codes node, keyed by each child's
    /// name.
    /// </summary>
    public void LoadShortCodes()
    {
        if (ShortCodesNode is null)
        {
            return;
        }

        // The null check comes before the loaded check, so a missing node never marks short codes
        // as loaded.
        if (ShortCodesLoaded)
        {
            return;
        }

        // Clearing first lets a rebuild after the flag is reset start from an empty map instead of
        // keeping stale entries.
        _shortCodes.Clear();
        foreach (IPublishedContent content in ShortCodesNode.Children()!)
        {
            // TryAdd keeps the first child for a duplicate name and silently skips later ones;
            // string.Empty is passed as the fallback when a child has no value.
            _shortCodes.TryAdd(content.Name, content.SafeValue("value", string.Empty));
        }

        ShortCodesLoaded = true;
    }

    public void LoadMenus()
    {
        if (MenusNode is null)
        {
            return;
        }

        if (MenusLoaded)
        {
            return;
        }

        // Clearing first keeps a rebuild after MenusLoaded is reset from appending a second copy
        // of every menu.
        _menus.Clear();
        foreach (IPublishedContent content in MenusNode.Children()!)
        {
            // One Menu is built per child of the menus node, in the order the children are
            // returned.
            _menus.Add(new Menu(content));
        }

        MenusLoaded = true;
    }

    /// <summary>
    /// Same guard order as the other Load methods: a missing node returns before the loaded flag is
    /// consulted or set.
    /// </summary>
    public void LoadOrganization()
    {
        if (OrganizationNode is null)
        {
            return;
        }

        if (OrganizationLoaded)
        {
            return;
        }

        // The organization receives the Umbraco context and the global state service so that it
        // can reach the shared services and nodes while it is built.
        _organization = new Organization(OrganizationNode, UmbracoContext, GlobalStateService);
        OrganizationLoaded = true;
    }
}
