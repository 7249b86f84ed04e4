/*
 * Gathers the Umbraco services, the Examine manager and the cache and data stores that other code
 * needs, injected once through the constructor and exposed as read-only properties. It also works
 * out per-request site state: the home node for the current host or URL, the settings nodes
 * beneath it, and a theme mode read from a cookie. None of these lookups are stored. Every read
 * walks the content tree again, and each settings getter goes through Home, which calls
 * GetCurrentHomeNode. The constructor also creates the HttpClient with its long timeout and the
 * pool that hands out StringBuilder instances.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.ObjectPool;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Umbraco.Cms.Core.IO;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Scoping;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;

namespace Jalsanex.Core.Services
{
    /// <summary>
    /// The content-deleting handler reaches the Examine manager through this object.
    /// </summary>
    public class StateService : IStateService
    {        

        /// <summary>
        /// Gets a value indicating whether in cache development mode.
        /// </summary>
        public bool CacheDevelopment => false;

        /// <summary>
        /// Gets the UmbracoContextFactory.
        /// </summary>
        public IUmbracoContextFactory UmbracoContextFactory { get; }

        #region Public Properties

        /// <summary>
        /// Gets the ContentService.
        /// </summary>
        public IContentService ContentService { get; }

        /// <summary>
        /// Gets the DomainService.
        /// </summary>
        public IDomainService DomainService { get; }

        public IMediaService MediaService { get; }

        /// <summary>
        /// Gets the ExamineManager.
        /// </summary>
        public Examine.IExamineManager ExamineManager { get; }

        /// <summary>
        /// Gets the CacheService.
        /// </summary>
        public Core.Halide.ICacheService CacheService { get; }

        /// <summary>
        /// Gets the DataStore.
        /// </summary>
        public Core.Halide.DataStore DataStore { get; }

        /// <summary>
        /// Gets the HttpContextAccessor.
        /// </summary>
        public IHttpContextAccessor HttpContextAccessor { get; }

        public MediaFileManager MediaFileManager { get; }
        
        /// <summary>
        /// Gets the ShortStringHelper.
        /// </summary>
        public IShortStringHelper ShortStringHelper { get; }

        /// <summary>
        /// Gets the ContentTypeBaseServices.
        /// </summary>
        public IContentTypeBaseServiceProvider ContentTypeBaseServiceProvider { get; }

        /// <summary>
        /// Gets the JsonSerializer.
        /// </summary>
        public IJsonSerializer JsonSerializer { get; }

        /// <summary>
        /// Gets the HttpClient.
        /// </summary>
        public HttpClient HttpClient { get; }

        public IScopeProvider ScopeProvider { get; }
        public Microsoft.Extensions.Logging.ILogger<StateService> Logger { get; }
        public Umbraco.Cms.Core.PropertyEditors.MediaUrlGeneratorCollection MediaUrlGeneratorCollection { get; }

        /// <summary>
        /// Gets the Home.
        /// </summary>
        public HomePage Home
        {
            get
            {
                // Nothing is stored, so each read repeats the domain and route lookups in
                // GetCurrentHomeNode.
                return GetCurrentHomeNode();
            }
        }

        /// <summary>
        /// Gets the Settings.
        /// </summary>
        public Settings Settings
        {
            get
            {
                // Null when Home is null. Otherwise First throws InvalidOperationException if the
                // home node has no child with alias settings, and the as cast yields null if that
                // child is not a Settings model.
                return Home?.Children.First(c => c.ContentType.Alias == "settings") as Settings;
            }
        }

        /// <summary>
        /// Gets the BlockLayoutSets.
        /// </summary>
        public BlockLayoutSets BlockLayoutSets
        {
            get
            {
                // Like the getters below, this reads Settings, which reads Home, so one access
                // resolves the home node again before its children are searched.
                return Settings?.Children.First(c => c.ContentType.Alias == "blockLayoutSets") as BlockLayoutSets;
            }
        }

        /// <summary>
        /// Gets the Colors.
        /// </summary>
        public Colors Colors
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "colors") as Colors;
            }
        }

        /// <summary>
        /// Gets the ColorSets.
        /// </summary>
        public ColorSets ColorSets
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "colorSets") as ColorSets;
            }
        }

        /// <summary>
        /// Gets the CompanyInformation.
        /// </summary>
        public CompanyInformation CompanyBranding
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "companyInformation") as CompanyInformation;
            }
        }

        /// <summary>
        /// Gets the Fonts.
        /// </summary>
        public Fonts Fonts
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "fonts") as Fonts;
            }
        }

        /// <summary>
        /// Gets the GridLayoutSets.
        /// </summary>
        public GridLayoutSets GridLayoutSets
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "gridLayoutSets") as GridLayoutSets;
            }
        }

        /// <summary>
        /// Gets the PageTemplates.
        /// </summary>
        public PageTemplates PageTemplates
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "pageTemplates") as PageTemplates;
            }
        }

        /// <summary>
        /// Gets the SharedContainerBlocks.
        /// </summary>
        public SharedContainerBlocks SharedContainerBlocks
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "sharedContainerBlocks") as SharedContainerBlocks;
            }
        }

        /// <summary>
        /// Gets the ShortCodes.
        /// </summary>
        public ShortCodes ShortCodes
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "shortCodes") as ShortCodes;
            }
        }

        /// <summary>
        /// Gets the SocialNetworks.
        /// </summary>
        public SocialNetworks SocialNetworks
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "socialNetworks") as SocialNetworks;
            }
        }

        /// <summary>
        /// Gets the StyleSets.
        /// </summary>
        public StyleSets StyleSets
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "styleSets") as StyleSets;
            }
        }

        /// <summary>
        /// Gets the Tags.
        /// </summary>
        public Tags Tags
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "tags") as Tags;
            }
        }

        /// <summary>
        /// Gets the Theme.
        /// </summary>
        public Theme Theme
        {
            get
            {
                return Settings?.Children.First(c => c.ContentType.Alias == "theme") as Theme;
            }
        }

        /// <summary>
        /// Gets the PlatformSettings.
        /// </summary>
        public PlatformSettings PlatformSettings
        {
            get
            {
                // This searches the roots of the published content, not the current home node, and
                // has no null guard: if no root has alias platformSettings, First throws.
                return UmbracoContext.Content.GetAtRoot().First(c => c.ContentType.Alias == "platformSettings") as PlatformSettings;
            }
        }

        /// <summary>
        /// Gets a value indicating if the current Theme would like to detect user set dark mode.
        /// </summary>
        public bool DetectDarkMode
        {
            get
            {
                // Falls back to false when the home node, its settings node or the theme node
                // resolves to null.
                return this.Theme?.DetectDarkMode ?? false;
            }
        }

        /// <summary>
        /// Gets the current theme mode that is saved in a cookie.
        /// </summary>
        /// <returns>An integer.</returns>
        public int ThemeMode
        {
            get
            {
                // 0 stays the result when there is no theme cookie or its value does not parse as
                // an integer.
                int retVal = 0;

                // Without a request this returns 0 at once, so the theme rule below is never
                // applied.
                if (this.HttpContextAccessor.HttpContext == null)
                    return retVal;

                // A cookie value that is not an integer leaves the mode at 0.
                if (this.HttpContextAccessor.HttpContext.Request.Cookies.ContainsKey("theme"))
                    int.TryParse(this.HttpContextAccessor.HttpContext.Request.Cookies["theme"] ?? "0", out retVal);

                // A mode of 0 survives only when the theme asks to detect dark mode. Examples: no
                // cookie and DetectDarkMode false gives 1; no cookie and DetectDarkMode true gives
                // 0; cookie "2" gives 2 in both cases.
                if (!(this.Theme?.DetectDarkMode ?? false) && retVal == 0)
                    retVal = 1;

                return retVal;
            }
        }

        /// <summary>
        /// Gets the current UmbracoContext.
        /// </summary>
        public IUmbracoContext UmbracoContext
        {
            get
            {
                // EnsureUmbracoContext creates a context when none exists, so the content cache
                // can also be reached outside a normal front-end request.
                return this.UmbracoContextFactory.EnsureUmbracoContext().UmbracoContext;
            }
        }

        /// <summary>
        /// Each injected service is stored as it is; only the string-builder pool and the HTTP
        /// client are created here.
        /// </summary>
        public StateService(
            IUmbracoContextFactory umbracoContextFactory,
            IContentService contentService,
            IDomainService domainService,
            IMediaService mediaService,
            Examine.IExamineManager examineManager,
            Core.Halide.ICacheService cacheService,
            Core.Halide.DataStore dataStore,
            IHttpContextAccessor httpContextAccessor,
            MediaFileManager mediaFileManager,
            IShortStringHelper shortStringHelper,
            IContentTypeBaseServiceProvider contentTypeBaseServiceProvider,
            IScopeProvider scopeProvider,
            Microsoft.Extensions.Logging.ILogger<StateService> logger,
            Umbraco.Cms.Core.PropertyEditors.MediaUrlGeneratorCollection mediaUrlGeneratorCollection,
            Umbraco.Cms.Core.Serialization.IJsonSerializer jsonSerializer
            )
        {
            UmbracoContextFactory = umbracoContextFactory;
            ContentService = contentService;
            DomainService = domainService;
            MediaService = mediaService;
            ExamineManager = examineManager;
            CacheService = cacheService;
            DataStore = dataStore;
            HttpContextAccessor = httpContextAccessor;
            MediaFileManager = mediaFileManager;
            ShortStringHelper = shortStringHelper;
            ContentTypeBaseServiceProvider = contentTypeBaseServiceProvider;
            JsonSerializer = jsonSerializer;
            ScopeProvider = scopeProvider;
            Logger = logger;
            MediaUrlGeneratorCollection = mediaUrlGeneratorCollection;

            // Callers borrow builders with Get and hand them back with Return, so builders are
            // reused rather than allocated for each use.
            StringBuilderPool = new DefaultObjectPoolProvider().CreateStringBuilderPool();
            // One client is created per StateService instance and shared by every caller that
            // reads the HttpClient property.
            HttpClient = new HttpClient
            {
                Timeout = new TimeSpan(4, 0, 0) // 4 hours
            };
        }

        /// <summary>
        /// The setter is public, so the pool created in the constructor can be replaced after
        /// construction.
        /// </summary>
        public ObjectPool<StringBuilder> StringBuilderPool { get; set; }

        #endregion

        public HomePage GetOnlyHomeNode()
        {
            // Takes the first root node with alias homePage, whatever the request or domain.
            // Returns null if there is none or it is not a HomePage model, unlike
            // GetCurrentHomeNode, which resolves by host and path.
            return UmbracoContext.Content.GetAtRoot().FirstOrDefault(n => n.ContentType.Alias == "homePage") as HomePage;
        }

        public IEnumerable<Umbraco.Cms.Core.Models.IContent> GetAllHomeContentNodes()
        {
            // The content service returns stored content, so unpublished root nodes are included,
            // unlike the published-cache lookups elsewhere in this class.
            var contents = ContentService.GetRootContent();

            if (contents != null)
            {
                var rootContents = contents.ToList();
                if (rootContents.Any())
                {
                    // The filter runs lazily over the copied list, when the caller enumerates it.
                    return rootContents.Where(n => n.ContentType.Alias == "homePage");
                }
            }

            // An empty list, never null, when there are no root nodes at all.
            return new List<Umbraco.Cms.Core.Models.IContent>();
        }

        public IEnumerable<string> GetDomains(int contentId)
        {
            // Domains without a root id never match, because a null int? is never equal to
            // contentId.
            var domains = DomainService.GetAll(true).Select(x => new { x.DomainName, x.RootContentId });

            return domains.Where(d => d.RootContentId == contentId).Select(d => d.DomainName);
        }

        public HomePage GetCurrentHomeNode()
        {
            HomePage retVal = null;

            // With no HTTP context there is neither a host nor a path to resolve, so null is
            // returned.
            if (HttpContextAccessor.HttpContext != null)
            {
                var domains = DomainService.GetAll(true).Select(x => new { x.DomainName, x.RootContentId });

                // The request host and each stored domain name both go through Halide.Strings.Left
                // with ":", so they are compared in the same form.
                string currentDomain = Halide.Strings.Left(Core.Helpers.UrlHelpers.GetDomain(HttpContextAccessor), ":");
                foreach (var domain in domains.Where(d => Halide.Strings.Left(d.DomainName, ":") == currentDomain))
                {
                    if (domain.RootContentId.HasValue)
                    {
                        // If the matched root is not a HomePage, the cast yields null and the loop
                        // still stops, so the path-based fallback below gets a try.
                        retVal = UmbracoContext.Content.GetById(domain.RootContentId.Value) as HomePage;
                        break;
                    }
                }

                // Reached when no domain matched the host or the matched root was not a HomePage.
                if (retVal == null)
                {
                    Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent item = null;

                    if (HttpContextAccessor.HttpContext != null)
                    {
                        var requestUrl = Halide.Strings.RemoveQueryString(HttpContextAccessor.HttpContext.Request.Path.ToString());
                        // Any dot in the path is taken to mean a file request, so the last segment
                        // is dropped: "/news/2020/photo.jpg" becomes "/news/2020".
                        if (requestUrl.Contains('.'))
                            requestUrl = requestUrl.Substring(0, requestUrl.LastIndexOf('/'));

                        // Walks up the path one segment at a time until a published node is found
                        // by route or the path runs out.
                        while (item == null && Halide.Strings.HasValue(requestUrl))
                        {
                            item = UmbracoContext.Content.GetByRoute(requestUrl);

                            if (item == null)
                            {
                                if (requestUrl.Length > 1 && requestUrl.Contains('/'))
                                {
                                    // Trace for "/news/2020" with no match: it becomes "/news",
                                    // and then the empty text before index 0 is replaced by "/".
                                    // When "/" also fails, its length of 1 sends it to the else
                                    // branch, which empties the path and ends the loop.
                                    requestUrl = requestUrl.Substring(0, requestUrl.LastIndexOf('/'));
                                    if (Halide.Strings.IsEmpty(requestUrl))
                                        requestUrl = "/";
                                }
                                else
                                    requestUrl = string.Empty;
                            }
                        }
                    }

                    // Level 1 is the root of the found node's branch, and it counts as the home
                    // node only if it is a HomePage model.
                    if (item != null)
                        retVal = item.AncestorOrSelf(1) as HomePage;
                }
            }

            // Null when there is no HTTP context, or when neither the domain nor the route lookup
            // finds a HomePage.
            return retVal;
        }

        public string CurrentApiPrefix()
        {
            // Outside an HTTP request this returns an empty string.
            if (HttpContextAccessor.HttpContext != null)
            {
                string prefix = "http://";
                if (HttpContextAccessor.HttpContext.Request.IsHttps)
                    prefix = "https://";

                return prefix + Core.Helpers.UrlHelpers.GetDomain(HttpContextAccessor);
            }
            else
                return string.Empty;
        }
    }
}
