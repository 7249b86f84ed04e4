/*
 * Resolves per-request site state for an Umbraco site and bundles the CMS services the rest of the
 * code uses. The current home node is found by matching the request host against domain bindings,
 * or, failing that, by walking up the request path to the nearest published node. The settings
 * properties then look up child nodes of that home node's Settings node. Caching flags and block
 * doc type lists are read from configuration once, in the constructor. ShouldCacheContent combines
 * those flags with preview mode and the hosting environment.
 */
using Examine;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Text;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Helpers;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Cache;
using Umbraco.Cms.Core.IO;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.PublishedCache;
using Umbraco.Cms.Core.Scoping;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;

namespace Jalsanex.Core.Services
{
	public class StateService : IStateService
	{
		public IUmbracoContextFactory UmbracoContextFactory { get; }
		public IContentService ContentService { get; }
		public IDomainService DomainService { get; }
		public IMediaService MediaService { get; }
		public IFileService FileService { get; }
		public IExamineManager ExamineManager { get; }
		public ILocalizationService LocalizationService { get; }
		public IAppPolicyCache RuntimeCache { get; }
		public IHttpContextAccessor HttpContextAccessor { get; }
		public IVariationContextAccessor VariationContextAccessor { get; }
		public IWebHostEnvironment WebHostEnvironment { get; }
		public MediaFileManager MediaFileManager { get; }
		public IShortStringHelper ShortStringHelper { get; }
		public IContentTypeBaseServiceProvider ContentTypeBaseServiceProvider { get; }
		public IJsonSerializer JsonSerializer { get; }
		public HttpClient HttpClient { get; }
		public ICoreScopeProvider ScopeProvider { get; }
		public ILogger<StateService> Logger { get; }
		public IConfiguration Configuration { get; }
		public MediaUrlGeneratorCollection MediaUrlGeneratorCollection { get; }

		public bool CacheDevelopment { get; }
		public bool CacheStaging { get; }
		public bool CacheProduction { get; }

		public string[] NeverCacheDocTypes { get; }
		public string[] PageTemplateBlockDocTypes { get; }
		public ITemplate BlockContentPageTemplate { get; }

		/// <summary>
		/// Nothing is stored, so each read runs GetCurrentHomeNode again, and every settings
		/// property below goes through Home via Settings and repeats the domain lookup.
		/// </summary>
		public HomePage Home => GetCurrentHomeNode();
		/// <summary>
		/// Takes the first child whose alias matches case-insensitively, then casts it with as, so
		/// a missing home, a missing child or a child of another model type all give null.
		/// </summary>
		public Settings Settings => Home?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("Settings", StringComparison.InvariantCultureIgnoreCase)) as Settings;
		public BlockLayoutSets BlockLayoutSets => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("BlockLayoutSets", StringComparison.InvariantCultureIgnoreCase)) as BlockLayoutSets;
		public Colors Colors => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("Colors", StringComparison.InvariantCultureIgnoreCase)) as Colors;
		public ColorSets ColorSets => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("ColorSets", StringComparison.InvariantCultureIgnoreCase)) as ColorSets;
		public CompanyInformation CompanyBranding => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("CompanyInformation", StringComparison.InvariantCultureIgnoreCase)) as CompanyInformation;
		public Fonts Fonts => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("Fonts", StringComparison.InvariantCultureIgnoreCase)) as Fonts;
		public Forms Forms => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("Forms", StringComparison.InvariantCultureIgnoreCase)) as Forms;
		public GridLayoutSets GridLayoutSets => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("GridLayoutSets", StringComparison.InvariantCultureIgnoreCase)) as GridLayoutSets;
		public PageTemplates PageTemplates => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("PageTemplates", StringComparison.InvariantCultureIgnoreCase)) as PageTemplates;
		public SharedContainerBlocks SharedContainerBlocks => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("SharedContainerBlocks", StringComparison.InvariantCultureIgnoreCase)) as SharedContainerBlocks;
		public ShortCodes ShortCodes => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("ShortCodes", StringComparison.InvariantCultureIgnoreCase)) as ShortCodes;
		public SocialNetworks SocialNetworks => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("SocialNetworks", StringComparison.InvariantCultureIgnoreCase)) as SocialNetworks;
		public StyleSets StyleSets => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("StyleSets", StringComparison.InvariantCultureIgnoreCase)) as StyleSets;
		public Tags Tags => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("Tags", StringComparison.InvariantCultureIgnoreCase)) as Tags;
		public Theme Theme => Settings?.Children?.FirstOrDefault(c => c.ContentType.Alias.Equals("Theme", StringComparison.InvariantCultureIgnoreCase)) as Theme;
		/// <summary>
		/// Unlike the other settings nodes, this one is looked up among the root nodes rather than
		/// under the current home node.
		/// </summary>
		public PlatformSettings PlatformSettings => this.UmbracoContext?.Content?.GetAtRoot()?.FirstOrDefault(c => c.ContentType.Alias.Equals("PlatformSettings", StringComparison.InvariantCultureIgnoreCase)) as PlatformSettings;
		public bool DetectDarkMode => Theme?.DetectDarkMode ?? false;
		/// <summary>
		/// Reads the "theme" cookie as an integer and returns 0 when there is no HTTP context. With
		/// no cookie and DetectDarkMode false the result is 1; with cookie "2" it is 2; with cookie
		/// "0" and dark-mode detection on it stays 0.
		/// </summary>
		public int ThemeMode
		{
			get
			{
				int result = 0;

				if (this.HttpContextAccessor.HttpContext == null) { return result; }

				if (this.HttpContextAccessor.HttpContext.Request.Cookies.ContainsKey("theme"))
				{
					result = int.Parse(this.HttpContextAccessor.HttpContext.Request.Cookies["theme"] ?? "0");
				}

				if (this.DetectDarkMode == false && result == 0)
				{
					result = 1;
				}

				return result;
			}
		}
		/// <summary>
		/// Calls EnsureUmbracoContext on every access, so it also works outside the normal request
		/// pipeline.
		/// </summary>
		public IUmbracoContext UmbracoContext => this.UmbracoContextFactory.EnsureUmbracoContext().UmbracoContext;

		public StateService(
			IUmbracoContextFactory umbracoContextFactory,
			IContentService contentService,
			IDomainService domainService,
			IMediaService mediaService,
			IFileService fileService,
			IExamineManager examineManager,
			ILocalizationService localizationService,
			AppCaches appCaches,
			IHttpContextAccessor httpContextAccessor,
			IVariationContextAccessor variationContextAccessor,
			IWebHostEnvironment webHostEnvironment,
			MediaFileManager mediaFileManager,
			IShortStringHelper shortStringHelper,
			IContentTypeBaseServiceProvider contentTypeBaseServiceProvider,
			ICoreScopeProvider scopeProvider,
			ILogger<StateService> logger,
			IConfiguration configuration,
			MediaUrlGeneratorCollection mediaUrlGeneratorCollection,
			IJsonSerializer jsonSerializer)
		{
			this.UmbracoContextFactory = umbracoContextFactory;
			this.ContentService = contentService;
			this.DomainService = domainService;
			this.MediaService = mediaService;
			this.FileService = fileService;
			this.ExamineManager = examineManager;
			this.LocalizationService = localizationService;
			// Only the runtime cache is kept from AppCaches.
			this.RuntimeCache = appCaches.RuntimeCache;
			this.HttpContextAccessor = httpContextAccessor;
			this.VariationContextAccessor = variationContextAccessor;
			this.WebHostEnvironment = webHostEnvironment;
			this.MediaFileManager = mediaFileManager;
			this.ShortStringHelper = shortStringHelper;
			this.ContentTypeBaseServiceProvider = contentTypeBaseServiceProvider;
			this.JsonSerializer = jsonSerializer;
			this.ScopeProvider = scopeProvider;
			this.Logger = logger;
			this.Configuration = configuration;
			this.MediaUrlGeneratorCollection = mediaUrlGeneratorCollection;
			// StringBuilderPool is declared further down with a public setter, but it is first set
			// here.
			this.StringBuilderPool = new Microsoft.Extensions.ObjectPool.DefaultObjectPoolProvider().CreateStringBuilderPool();

			// Outgoing calls through this shared client give up after 15 seconds.
			this.HttpClient = new HttpClient()
			{
				Timeout = new TimeSpan(0, 0, 0, 15)
			};

			// When unset, caching is off in Development and on in Staging and Production.
			this.CacheDevelopment = this.Configuration.GetValue<bool?>("Jalsanex:CacheDevelopment") ?? false;
			this.CacheStaging = this.Configuration.GetValue<bool?>("Jalsanex:CacheStaging") ?? true;
			this.CacheProduction = this.Configuration.GetValue<bool?>("Jalsanex:CacheProduction") ?? true;
			// RemoveEmptyEntries makes an empty or unset value produce a zero-length array, which
			// triggers the built-in list just below.
			this.NeverCacheDocTypes = (this.Configuration.GetValue<string?>("Jalsanex:Blocks:NeverCacheDocTypes") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
			// This split keeps empty entries, so an unset value gives a single empty-string entry,
			// which matches no non-empty alias.
			this.PageTemplateBlockDocTypes = (this.Configuration.GetValue<string?>("Jalsanex:Blocks:PageTemplateBlockDocTypes") ?? string.Empty).Split(',');
			if (this.NeverCacheDocTypes.Length == 0)
			{
				this.NeverCacheDocTypes = "formBlock,featurePanelBlock,multiColumnBlock,pageContentPlaceholderBlock,roundedPanelBlock,sharedContainerBlock,stackBlock".Split(',');
			}

			// The template is looked up by alias once, at construction, so later template changes
			// are not seen by this instance.
			this.BlockContentPageTemplate = this.FileService.GetTemplate("BlockContentPage")!;
		}

		/// <summary>
		/// Case-insensitive check of the block's content type alias against the configured
		/// page-template block doc types.
		/// </summary>
		public bool IsPageTemplateBlock(IPublishedElement block)
		{
			if (this.PageTemplateBlockDocTypes.Contains(block.ContentType.Alias, StringComparer.InvariantCultureIgnoreCase) == true)
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// Case-insensitive check against NeverCacheDocTypes, either as configured or as the
		/// built-in fallback list.
		/// </summary>
		public bool ShouldNeverCache(IPublishedElement block)
		{
			if (this.NeverCacheDocTypes.Contains(block.ContentType.Alias, StringComparer.InvariantCultureIgnoreCase) == true)
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// Preview always disables caching. Otherwise the environment is tested as Development,
		/// then Staging, and any other environment name falls through to CacheProduction.
		/// </summary>
		public bool ShouldCacheContent()
		{
			if (this.UmbracoContext.InPreviewMode == true) { return false; }

			if (this.WebHostEnvironment.IsDevelopment() == true)
			{
				return this.CacheDevelopment;
			}
			else if (this.WebHostEnvironment.IsStaging() == true)
			{
				return this.CacheStaging;
			}
			else
			{
				return this.CacheProduction;
			}
		}


		public Microsoft.Extensions.ObjectPool.ObjectPool<StringBuilder> StringBuilderPool { get; set; }


		/// <summary>
		/// Ignores domains and returns the first root node with the HomePage alias, or null.
		/// </summary>
		public HomePage? GetOnlyHomeNode()
		{
			return this.UmbracoContext.Content?.GetAtRoot()?.FirstOrDefault(n => n.ContentType.Alias.Equals("HomePage", StringComparison.InvariantCultureIgnoreCase)) as HomePage;
		}
		/// <summary>
		/// Works on IContent from ContentService rather than the published cache, filtering root
		/// items by the HomePage alias; it returns an empty list when there are no root items.
		/// </summary>
		public IEnumerable<IContent> GetAllHomeContentNodes()
		{
			var nodes = this.ContentService.GetRootContent();
			if (nodes.Any() == true)
			{
				var contentNodes = nodes.ToList();
				if (contentNodes.Any() == true)
				{
					return contentNodes.Where(n => n.ContentType.Alias.Equals("HomePage", StringComparison.InvariantCultureIgnoreCase));
				}
			}

			return new List<IContent>();
		}
		/// <summary>
		/// Passing true to GetAll includes wildcard domains; the result is the names of every
		/// domain whose root content id equals contentId.
		/// </summary>
		public IEnumerable<string> GetDomains(int contentId)
		{
			return this.DomainService.GetAll(true).Select(x => new { DomainName = x.DomainName, RootContentId = x.RootContentId }).Where(d => d.RootContentId == contentId).Select(d => d.DomainName);
		}
		/// <summary>
		/// Resolution order is the host's domain binding first, then the nearest route match up the
		/// request path. It returns null when there is no HTTP context or neither step finds a
		/// HomePage.
		/// </summary>
		public HomePage? GetCurrentHomeNode()
		{
			HomePage? result = null;
			if (this.HttpContextAccessor.HttpContext == null) { return result; }

			var shortDomainList = this.DomainService.GetAll(true).Select(x => new { DomainName = x.DomainName, RootContentId = x.RootContentId });
			// Both the request host and each domain name pass through the same Left(":") call
			// before they are compared.
			var currentDomain = UrlHelpers.GetDomain(this.HttpContextAccessor).Left(":");

			// Domains without a RootContentId are skipped, and the first one that has an id ends
			// the search.
			foreach (var domain in shortDomainList.Where(d => d.DomainName.Left(":") == currentDomain))
			{
				// Get the RootContentId of the current domain
				if (domain.RootContentId.HasValue == true)
				{
					// If the bound root node is not a HomePage the cast gives null, and the path
					// fallback below runs.
					result = this.UmbracoContext.Content?.GetById(domain.RootContentId.Value) as HomePage;
					break;
				}
			}

			if (result == null)
			{
				// We are probably trying to access a page from a domain that is not directly related to a HomePage record (such as a third-party preview link).
				// In this case, we'll just get the closest HomePage relative to the current page

				IPublishedContent? node = null;
				if (this.HttpContextAccessor.HttpContext != null)
				{
					var path = this.HttpContextAccessor.HttpContext.Request.Path.ToString().RemoveQueryString();
					// Any '.' in the path drops the last segment. For example,
					// "/about/team/photo.jpg" becomes "/about/team" before the route lookup.
					if (path.Contains('.') == true)
					{
						path = path[..path.LastIndexOf('/')];
					}

					// Iterate through the path until we find a node, or there is nothing left in the path
					while (node == null && path.HasValue())
					{
						node = this.UmbracoContext.Content?.GetByRoute(path);
						if (node == null)
						{
							// No match found, work up the path
							if (path.Length > 1 && path.Contains('/'))
							{
								// Continuing the example, a failed lookup trims "/about/team" to
								// "/about", then to an empty string, which is replaced by "/".
								path = path[..path.LastIndexOf('/')];
								if (path.IsEmpty())
								{
									path = "/";
								}
							}
							else
							{
								// Reached when the path is "/" or has no slash and still matched
								// nothing; the empty path ends the loop.
								path = string.Empty;
							}
						}
					}
				}

				if (node != null)
				{
					// Find the HomePage page for the found node, and stop here
					result = node.AncestorOrSelf(1) as HomePage;
				}
				else
				{
					// node is null here, so this always sets result to null.
					result = node as HomePage;
				}
			}

			return result;
		}
		/// <summary>
		/// Builds scheme plus host from the current request, choosing https when the request is
		/// secure. Outside a request it returns an empty string.
		/// </summary>
		public string CurrentApiPrefix()
		{
			if (this.HttpContextAccessor.HttpContext != null)
			{
				var prefix = "http://";
				if (this.HttpContextAccessor.HttpContext.Request.IsHttps == true)
				{
					prefix = "https://";
				}

				return $"{prefix}{UrlHelpers.GetDomain(this.HttpContextAccessor)}";
			}

			return string.Empty;
		}
		/// <summary>
		/// Returns the language flagged as default, or else an en-US Language object built here;
		/// this method does not save that object.
		/// </summary>
		public ILanguage GetDefaultLanguage()
		{
			var result = this.LocalizationService.GetAllLanguages().FirstOrDefault(l => l.IsDefault);
			if (result == null)
			{
				// Having at least a default language is a must! Even if an error message must be created to warn the user about this requirement.
				result = new Language("en-US", "English (United States)");
			}

			return result;
		}
		/// <summary>
		/// Falls back in order to the given language's culture name, then the default language's,
		/// then "en-US".
		/// </summary>
		public string GetCultureString(ILanguage? language = null)
		{
			return language?.CultureInfo?.Name ?? this.GetDefaultLanguage().CultureInfo?.Name ?? "en-US";
		}
		public string GetCultureSuffixForExamine(ILanguage? language = null)
		{
			// Uses the same fallback chain, lower-cased and prefixed with an underscore, so
			// culture "en-US" gives "_en-us".
			return $"_{language?.CultureInfo?.Name ?? this.GetDefaultLanguage().CultureInfo?.Name ?? "en-US"}".ToLower();
		}

	}
}
