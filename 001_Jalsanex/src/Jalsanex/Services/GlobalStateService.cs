/*
 * Collects Umbraco services, configuration switches and shared helpers into one object, so other
 * code can reach all of them through a single dependency. The constructor stores the injected
 * services and builds the shared tools: a StringBuilder pool, an HttpClient, a URL encoder and
 * compiled CSS regexes. It then reads the Jalsanex configuration keys. The per-environment cache
 * and minify switches are combined once with the hosting environment into EnvironmentUsesCaching
 * and EnvironmentUsesMinification. ReloadUmbracoMemoryCache uses the ReloadingUmbracoMemoryCache
 * flag, so a call made while a reload is running waits for that reload instead of starting
 * another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Text.Unicode;
using System.Threading.Tasks;
using Examine;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.ObjectPool;
using Microsoft.Extensions.Options;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Cache;
using Umbraco.Cms.Core.Configuration.Models;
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

namespace Jalsanex.Services
{
	public sealed class GlobalStateService
	{
		public AppCaches AppCaches { get; }

		public IConfiguration Configuration { get; }

		public IConfigurationEditorJsonSerializer ConfigurationEditorJsonSerializer { get; }

		public IContentService ContentService { get; }

		public IContentTypeBaseServiceProvider ContentTypeBaseServiceProvider { get; }

		public IContentTypeService ContentTypeService { get; }

		public ICoreScopeProvider CoreScopeProvider { get; }

		public IDataTypeService DataTypeService { get; }

		public IDataValueEditorFactory DataValueEditorFactory { get; }

		/// <summary>
		/// Private; in this class only ReloadUmbracoMemoryCache uses it, to refresh the published
		/// snapshot.
		/// </summary>
		private DistributedCache DistributedCache { get; }

		public IDomainService DomainService { get; }

		public IExamineManager ExamineManager { get; }

		public IHttpContextAccessor HttpContextAccessor { get; }

		public IImageUrlGenerator ImageUrlGenerator { get; }

		public IJsonSerializer JsonSerializer { get; }

		public ILanguageService LanguageService { get; }

		public ILogger<GlobalStateService> Logger { get; }

		public MediaFileManager MediaFileManager { get; }

		public IMediaService MediaService { get; }

		public IMediaTypeService MediaTypeService { get; }

		public MediaUrlGeneratorCollection MediaUrlGeneratorCollection { get; }

		public IMemberService MemberService { get; }

		public IOptionsMonitor<GlobalSettings> GlobalSettings { get; }

		public PropertyEditorCollection PropertyEditorCollection { get; }

		/// <summary>
		/// Set from AppCaches.RuntimeCache in the constructor, so both properties refer to the same
		/// cache.
		/// </summary>
		public IAppPolicyCache RuntimeCache { get; }

		public IScopeProvider ScopeProvider { get; }

		public IShortStringHelper ShortStringHelper { get; }

		public ITemplateService TemplateService { get; }

		public IUmbracoContextFactory UmbracoContextFactory { get; }

		public IVariationContextAccessor VariationContextAccessor { get; }

		public IWebHostEnvironment WebHostEnvironment { get; }

		public IServiceProvider ServiceProvider { get; }

		public IPublishedContentQueryAccessor PublishedContentQueryAccessor { get; }

		public IDocumentUrlService DocumentUrlService { get; }

		public HttpClient HttpClient { get; set; }

		public UrlEncoder UrlEncoder { get; set; }

		/// <summary>
		/// Guard shared by ReloadUmbracoMemoryCache: it is true while a reload runs, and later
		/// callers poll it until it clears.
		/// </summary>
		public bool ReloadingUmbracoMemoryCache { get; set; } = false;

		public bool CacheDevelopment { get; set; } = false;

		public bool CacheQa { get; set; } = false;

		public bool CacheStaging { get; set; } = false;

		public bool CacheProduction { get; set; } = false;

		public bool MinifyDevelopment { get; set; } = false;

		public bool MinifyQa { get; set; } = false;

		public bool MinifyStaging { get; set; } = false;

		public bool MinifyProduction { get; set; } = false;

		public bool IsPrivateApplication { get; set; } = false;

		public string SfumatoDarkMode { get; }

		public bool SfumatoUseAutoTheme { get; }

		public string[] FontAwesomeClasses { get; }

		public Dictionary<string, string> StaticFileMappings { get; }

		public string PageNotFoundAlias { get; }

		public string XmlSiteMapAlias { get; }

		/// <summary>
		/// Computed once in the constructor, as is EnvironmentUsesMinification, so setting the
		/// Cache* or Minify* properties afterwards changes neither.
		/// </summary>
		public bool EnvironmentUsesCaching { get; private set; } = false;

		public bool EnvironmentUsesMinification { get; private set; } = false;

		public ObjectPool<StringBuilder> StringBuilderPool { get; set; }

		public int SchemaVersion { get; set; } = -1;

		/// <summary>
		/// Without RegexOptions.Singleline the dot does not cross line breaks, so this matches a
		/// comment only if it contains no line break.
		/// </summary>
		public Regex SelectCssComments { get; } = new Regex(@"\/\*.*?\*\/", RegexOptions.Compiled);

		/// <summary>
		/// Matches a run of CR/LF characters together with the indentation after it, e.g. "\r\n
		/// " as one match.
		/// </summary>
		public Regex SelectCssLineBreaks { get; } = new Regex(@"[\n\r]+\s*", RegexOptions.Compiled);

		/// <summary>
		/// Group 1 holds the text between single quotes, e.g. x in content: 'x';.
		/// </summary>
		public Regex SelectCssContentValueWithApostrophes { get; } = new Regex("content:\\s*'([^']*)';", RegexOptions.Compiled);

		/// <summary>
		/// Needs at least one whitespace after the colon, so content:"x"; is not matched but
		/// content: "x"; is.
		/// </summary>
		public Regex SelectCssContentValueWithSpacePrefix { get; } = new Regex("content:\\s{1,}\"([^\\\"]*)\";", RegexOptions.Compiled);

		public Regex SelectCssEmptyContentValueWithSpacePrefix { get; } = new Regex("content:\\s*\"\";", RegexOptions.Compiled);

		/// <summary>
		/// The lookahead counts the double quotes from the match to the end of the input and
		/// rejects the match when that count is odd, i.e. when the match sits inside a
		/// double-quoted string. For example, in a{content:"x  y"} the spaces inside "x  y" have
		/// one quote after them and are kept. Single quotes are not counted. The following patterns
		/// share this lookahead.
		/// </summary>
		public Regex SelectCssMultipleSpaces { get; } = new Regex("\\s+(?![^\"]*\"(?:(?:[^\"]*\"){2})*[^\"]*$)", RegexOptions.Compiled);

		public Regex SelectCssLastSemicolon { get; } = new Regex(";}(?![^\"]*\"(?:(?:[^\"]*\"){2})*[^\"]*$)", RegexOptions.Compiled);

		public Regex SelectCssSpaceThenClosingBrace { get; } = new Regex("\\s+}(?![^\"]*\"(?:(?:[^\"]*\"){2})*[^\"]*$)", RegexOptions.Compiled);

		public Regex SelectCssClosingBraceThenSpace { get; } = new Regex("}\\s+(?![^\"]*\"(?:(?:[^\"]*\"){2})*[^\"]*$)", RegexOptions.Compiled);

		public Regex SelectCssSpaceThenOpeningBrace { get; } = new Regex("\\s+{(?![^\"]*\"(?:(?:[^\"]*\"){2})*[^\"]*$)", RegexOptions.Compiled);

		public Regex SelectCssOpeningBraceThenSpace { get; } = new Regex("{\\s+(?![^\"]*\"(?:(?:[^\"]*\"){2})*[^\"]*$)", RegexOptions.Compiled);

		public Regex SelectColonThenSpace { get; } = new Regex(":\\s+(?![^\"]*\"(?:(?:[^\"]*\"){2})*[^\"]*$)", RegexOptions.Compiled);

		public Regex SelectSpaceAfterComma { get; } = new Regex(",\\s+(?![^\"]*\"(?:(?:[^\"]*\"){2})*[^\"]*$)", RegexOptions.Compiled);

		/// <summary>
		/// Matches {{...}} holding only letters, digits, -, _, |, parentheses, brackets and
		/// whitespace, e.g. {{year}} or {{icon(fa-home)}}; {{a.b}} does not match because '.' is
		/// not allowed.
		/// </summary>
		public Regex ShortCodeRegex { get; } = new Regex("\\{\\{[a-zA-Z0-9\\-_\\|\\(\\)\\s\\[\\]]{0,}\\}\\}", RegexOptions.Compiled);

		/// <summary>
		/// On read, JSON names match properties regardless of case; on write, null properties are
		/// left out.
		/// </summary>
		public JsonSerializerOptions CaseInsensitiveJsonSerializerOptions { get; } = new JsonSerializerOptions()
		{
			PropertyNameCaseInsensitive = true,
			DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
		};

		public GlobalStateService(IUmbracoContextFactory umbracoContextFactory, IConfigurationEditorJsonSerializer configurationEditorJsonSerializer, IContentService contentService, IContentTypeService contentTypeService, IDataValueEditorFactory dataValueEditorFactory, IDataTypeService dataTypeService, DistributedCache distributedCache, IDomainService domainService, IMediaService mediaService, IMediaTypeService mediaTypeService, ITemplateService templateService, IExamineManager examineManager, IImageUrlGenerator imageUrlGenerator, ILanguageService languageService, AppCaches appCaches, IOptionsMonitor<GlobalSettings> globalSettings, PropertyEditorCollection propertyEditorCollection, IVariationContextAccessor variationContextAccessor, IWebHostEnvironment webHostEnvironment, IHttpContextAccessor httpContextAccessor, MediaFileManager mediaFileManager, IMemberService memberService, IShortStringHelper shortStringHelper, IContentTypeBaseServiceProvider contentTypeBaseServiceProvider, ICoreScopeProvider coreScopeProvider, IScopeProvider scopeProvider, ILogger<GlobalStateService> logger, IConfiguration configuration, MediaUrlGeneratorCollection mediaUrlGeneratorCollection, IJsonSerializer jsonSerializer, IServiceProvider serviceProvider, IPublishedContentQueryAccessor publishedContentQueryAccessor, IDocumentUrlService documentUrlService)
		{
			AppCaches = appCaches;
			Configuration = configuration;
			ConfigurationEditorJsonSerializer = configurationEditorJsonSerializer;
			ContentService = contentService;
			ContentTypeService = contentTypeService;
			ContentTypeBaseServiceProvider = contentTypeBaseServiceProvider;
			CoreScopeProvider = coreScopeProvider;
			DataValueEditorFactory = dataValueEditorFactory;
			DataTypeService = dataTypeService;
			DistributedCache = distributedCache;
			DomainService = domainService;
			ExamineManager = examineManager;
			HttpContextAccessor = httpContextAccessor;
			ImageUrlGenerator = imageUrlGenerator;
			JsonSerializer = jsonSerializer;
			LanguageService = languageService;
			Logger = logger;
			MediaFileManager = mediaFileManager;
			MediaService = mediaService;
			MediaTypeService = mediaTypeService;
			MediaUrlGeneratorCollection = mediaUrlGeneratorCollection;
			MemberService = memberService;
			GlobalSettings = globalSettings;
			PropertyEditorCollection = propertyEditorCollection;
			RuntimeCache = appCaches.RuntimeCache;
			ScopeProvider = scopeProvider;
			ShortStringHelper = shortStringHelper;
			TemplateService = templateService;
			UmbracoContextFactory = umbracoContextFactory;
			VariationContextAccessor = variationContextAccessor;
			WebHostEnvironment = webHostEnvironment;
			ServiceProvider = serviceProvider;
			PublishedContentQueryAccessor = publishedContentQueryAccessor;
			DocumentUrlService = documentUrlService;

			// Callers Get a builder from the pool and should Return it; the default StringBuilder
			// policy clears a returned builder before it is reused.
			StringBuilderPool = new DefaultObjectPoolProvider().CreateStringBuilderPool();
			// One client shared by every user of this service; a request that runs longer than 30
			// seconds is cancelled with a TaskCanceledException.
			HttpClient = new HttpClient
			{
				Timeout = new TimeSpan(0, 0, 0, 30)
			};

			// Only Basic Latin characters may pass through unescaped, so a character such as é is
			// always percent-encoded.
			TextEncoderSettings encodingSettings = new TextEncoderSettings();
			encodingSettings.AllowRange(UnicodeRanges.BasicLatin);
			UrlEncoder = UrlEncoder.Create(encodingSettings);

			// GetValue<bool?> yields null for a missing key, so each switch is false unless
			// configured.
			CacheDevelopment = Configuration.GetValue<bool?>("Jalsanex:Caching:CacheDevelopment") ?? false;
			CacheQa = Configuration.GetValue<bool?>("Jalsanex:Caching:CacheQa") ?? false;
			CacheStaging = Configuration.GetValue<bool?>("Jalsanex:Caching:CacheStaging") ?? false;
			CacheProduction = Configuration.GetValue<bool?>("Jalsanex:Caching:CacheProduction") ?? false;
			MinifyDevelopment = Configuration.GetValue<bool?>("Jalsanex:Minification:MinifyDevelopment") ?? false;
			MinifyQa = Configuration.GetValue<bool?>("Jalsanex:Minification:MinifyQa") ?? false;
			MinifyStaging = Configuration.GetValue<bool?>("Jalsanex:Minification:MinifyStaging") ?? false;
			MinifyProduction = Configuration.GetValue<bool?>("Jalsanex:Minification:MinifyProduction") ?? false;

			// A missing alias becomes an empty string, never null.
			PageNotFoundAlias = Configuration.GetValue<string?>("Jalsanex:DocumentTypes:PageNotFoundAlias") ?? string.Empty;
			XmlSiteMapAlias = Configuration.GetValue<string?>("Jalsanex:DocumentTypes:XmlSiteMapAlias") ?? string.Empty;

			// A missing section yields an empty array rather than null.
			FontAwesomeClasses = Configuration.GetSection("Jalsanex:StaticFiles:FontAwesomeClasses").Get<string[]>() ?? Array.Empty<string>();
			// The mappings are stored as EnsureAppSettings writes them: an array of one-key objects,
			// e.g. [{".map": "application/json"}]. The first entry for an extension wins.
			StaticFileMappings = new Dictionary<string, string>();
			foreach (var mapping in (Configuration.GetSection("Jalsanex:StaticFiles:StaticFileMappings").Get<List<Dictionary<string, string>>>() ?? []).SelectMany(m => m))
			{
				StaticFileMappings.TryAdd(mapping.Key, mapping.Value);
			}
			// Added after the configured entries; TryAdd keeps an existing key, so a configured
			// ".map" type overrides this default.
			StaticFileMappings.TryAdd(".map", "application/json");

			IsPrivateApplication = Configuration.GetValue<bool?>("Jalsanex:Security:IsPrivateApplication") ?? false;

			SfumatoDarkMode = Configuration.GetValue<string?>("Jalsanex:Sfumato:DarkMode") ?? string.Empty;
			SfumatoUseAutoTheme = Configuration.GetValue<bool?>("Jalsanex:Sfumato:UseAutoTheme") ?? false;

			// A switch counts only for the current environment. For example, in the QA environment
			// with MinifyQa true and MinifyProduction false, the result is true. IsEnvironment
			// compares names ignoring case.
			EnvironmentUsesMinification = (WebHostEnvironment.IsDevelopment() && MinifyDevelopment)
				|| (WebHostEnvironment.IsStaging() && MinifyStaging)
				|| (WebHostEnvironment.IsEnvironment("QA") && MinifyQa)
				|| (WebHostEnvironment.IsProduction() && MinifyProduction);

			EnvironmentUsesCaching = (WebHostEnvironment.IsDevelopment() && CacheDevelopment)
				|| (WebHostEnvironment.IsStaging() && CacheStaging)
				|| (WebHostEnvironment.IsEnvironment("QA") && CacheQa)
				|| (WebHostEnvironment.IsProduction() && CacheProduction);
		}

		/// <summary>
		/// The source query calls GetAllAsync(true).Result as soon as this method is called, which
		/// blocks until all domains are loaded. The filter runs lazily during enumeration. The
		/// result is empty when no domain has contentId as its root.
		/// </summary>
		public IEnumerable<string> GetDomains(int contentId)
		{
			return from x in DomainService.GetAllAsync(true).Result
				   select new { x.DomainName, x.RootContentId } into d
				   where d.RootContentId == contentId
				   select d.DomainName;
		}

		/// <summary>
		/// The first caller sets the flag, refreshes every published snapshot through
		/// DistributedCache and clears the flag, with 125 ms pauses before and after the refresh.
		/// Callers arriving while the flag is set only wait for it to clear.
		/// </summary>
		public async Task ReloadUmbracoMemoryCache()
		{
			if (ReloadingUmbracoMemoryCache)
			{
				// Limits the wait to 30 seconds; if the token fires during Task.Delay, the delay
				// throws TaskCanceledException to the caller.
				System.Threading.CancellationTokenSource tokenSource = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30.0));
				while (!tokenSource.IsCancellationRequested && ReloadingUmbracoMemoryCache)
				{
					await Task.Delay(125, tokenSource.Token);
				}
			}
			else
			{
				ReloadingUmbracoMemoryCache = true;
				await Task.Delay(125);
				DistributedCache.RefreshAllPublishedSnapshot();
				await Task.Delay(125);
				ReloadingUmbracoMemoryCache = false;
			}
		}
	}
}
