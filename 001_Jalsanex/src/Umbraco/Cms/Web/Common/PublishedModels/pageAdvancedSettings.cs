namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using System;
	using System.Linq.Expressions;
	using System.Diagnostics.CodeAnalysis;
	using System.CodeDom.Compiler;
	using Umbraco.Cms.Core.PublishedCache;
	using Umbraco.Cms.Core.Models.PublishedContent;
	using Umbraco.Cms.Core.Models.Blocks;
	using Umbraco.Cms.Core.Strings;
	using Umbraco.Cms.Infrastructure.ModelsBuilder;
	using Umbraco.Extensions;

	/// <summary>pageAdvancedSettings</summary>
	[PublishedModel("pageAdvancedSettings")]
	public class PageAdvancedSettings : PublishedElementModel, IPageAdvancedSettings
	{
		// helpers
		#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const string ModelTypeAlias = "pageAdvancedSettings";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public new static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<PageAdvancedSettings, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
		#pragma warning restore 0109

		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		public PageAdvancedSettings(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			_publishedValueFallback = publishedValueFallback;
		}

		// properties

		/// <summary>Page Caching: Indicates whether proxy servers are allowed to cache the resource; or whether the resource should ONLY be cached on the client.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("allowBrowserCache")]
		public virtual bool AllowBrowserCache => GetAllowBrowserCache(this, _publishedValueFallback);

		/// <summary>Page Caching: Indicates whether proxy servers are allowed to cache the resource; or whether the resource should ONLY be cached on the client.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static bool GetAllowBrowserCache(IPageAdvancedSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<bool>(publishedValueFallback, "allowBrowserCache");

		/// <summary>Inherited Injected Code: Code added to the head/bottom of this page. This code will be injected into this page and all child pages unless the page has isolated code enabled in which case parent code will be ignored.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("inheritedInjectedCode")]
		[return: MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.Blocks.BlockListModel InheritedInjectedCode => GetInheritedInjectedCode(this, _publishedValueFallback);

		/// <summary>Inherited Injected Code: Code added to the head/bottom of this page. This code will be injected into this page and all child pages unless the page has isolated code enabled in which case parent code will be ignored.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static global::Umbraco.Cms.Core.Models.Blocks.BlockListModel GetInheritedInjectedCode(IPageAdvancedSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<global::Umbraco.Cms.Core.Models.Blocks.BlockListModel>(publishedValueFallback, "inheritedInjectedCode");

		/// <summary>Isolated Injected Code: Code added to the head/bottom of this page. You can enable the page to have injected code isolated from injected code higher in the tree. Therefore this code will only impact this page & child pages.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("isolatedInjectedCode")]
		[return: MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.Blocks.BlockListModel IsolatedInjectedCode => GetIsolatedInjectedCode(this, _publishedValueFallback);

		/// <summary>Isolated Injected Code: Code added to the head/bottom of this page. You can enable the page to have injected code isolated from injected code higher in the tree. Therefore this code will only impact this page & child pages.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static global::Umbraco.Cms.Core.Models.Blocks.BlockListModel GetIsolatedInjectedCode(IPageAdvancedSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<global::Umbraco.Cms.Core.Models.Blocks.BlockListModel>(publishedValueFallback, "isolatedInjectedCode");

		/// <summary>Marketing and Analytics Helped</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("marketingAndAnalyticsHelp")]
		[return: MaybeNull]
		public virtual string MarketingAndAnalyticsHelp => GetMarketingAndAnalyticsHelp(this, _publishedValueFallback);

		/// <summary>Marketing and Analytics Helped</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetMarketingAndAnalyticsHelp(IPageAdvancedSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "marketingAndAnalyticsHelp");

		/// <summary>Marketing and Analytics Helped 2</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("marketingAndAnalyticsHelp2")]
		[return: MaybeNull]
		public virtual string MarketingAndAnalyticsHelp2 => GetMarketingAndAnalyticsHelp2(this, _publishedValueFallback);

		/// <summary>Marketing and Analytics Helped 2</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetMarketingAndAnalyticsHelp2(IPageAdvancedSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "marketingAndAnalyticsHelp2");

		/// <summary>Page ID: Set a page id to use in the body of page for reference. This is unique and can't be duplicated.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("pageID")]
		[return: MaybeNull]
		public virtual string PageID => GetPageID(this, _publishedValueFallback);

		/// <summary>Page ID: Set a page id to use in the body of page for reference. This is unique and can't be duplicated.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetPageID(IPageAdvancedSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "pageID");

		/// <summary>Custom 404: Select the content used for content not found (404) errors.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("umbracoInternalRedirectId")]
		[return: MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent UmbracoInternalRedirectId => GetUmbracoInternalRedirectId(this, _publishedValueFallback);

		/// <summary>Custom 404: Select the content used for content not found (404) errors.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent GetUmbracoInternalRedirectId(IPageAdvancedSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent>(publishedValueFallback, "umbracoInternalRedirectId");

		/// <summary>External Redirect URL: If set this redirects to total to a location (starting with https://) to a secondary location.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("umbracoRedirect")]
		[return: MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent UmbracoRedirect => GetUmbracoRedirect(this, _publishedValueFallback);

		/// <summary>External Redirect URL: If set this redirects to total to a location (starting with https://) to a secondary location.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent GetUmbracoRedirect(IPageAdvancedSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent>(publishedValueFallback, "umbracoRedirect");

		/// <summary>Page Url Alias</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("umbracoUrlAlias")]
		[return: MaybeNull]
		public virtual string UmbracoUrlAlias => GetUmbracoUrlAlias(this, _publishedValueFallback);

		/// <summary>Page Url Alias</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetUmbracoUrlAlias(IPageAdvancedSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "umbracoUrlAlias");

		/// <summary>Page Url Name</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("umbracoUrlName")]
		[return: MaybeNull]
		public virtual string UmbracoUrlName => GetUmbracoUrlName(this, _publishedValueFallback);

		/// <summary>Page Url Name</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetUmbracoUrlName(IPageAdvancedSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "umbracoUrlName");
	}
}
