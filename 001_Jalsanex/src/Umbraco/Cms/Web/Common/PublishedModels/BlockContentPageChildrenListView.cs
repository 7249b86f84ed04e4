namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using System;
	using System.CodeDom.Compiler;
	using System.Linq.Expressions;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Diagnostics.CodeAnalysis;
	using Umbraco.Cms.Core;
	using Umbraco.Cms.Core.Models;
	using Umbraco.Cms.Core.Models.Blocks;
	using Umbraco.Cms.Core.Models.PublishedContent;
	using Umbraco.Cms.Core.PublishedCache;
	using Umbraco.Cms.Infrastructure.ModelsBuilder;
	using Umbraco.Cms.Web.Common;
	using Umbraco.Extensions;
	
	/// <summary>
	/// BlockContentPageChildrenListView
	/// </summary>
	[PublishedModel("blockContentPageChildrenListView")]
	public partial class BlockContentPageChildrenListView : PublishedContentModel, IPageAdvancedSettings, IPageMetadata, IPageProperties, IPageSocialSharing
	{
		// helpers
		#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const string ModelTypeAlias = "blockContentPageChildrenListView";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
		#pragma warning restore 0109

		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public BlockContentPageChildrenListView(IPublishedContent content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			_publishedValueFallback = publishedValueFallback;
		}

		/// <summary>
		/// Static getter for model type
		/// </summary>
		[return: MaybeNull]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static new IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);

		[return: MaybeNull]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static new IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<BlockContentPageChildrenListView, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType<BlockContentPageChildrenListView, TValue>(GetModelContentType(contentTypeCache), selector);

		///<summary>
		/// Content Blocks
		///</summary>
		[return: MaybeNull]
		[ImplementPropertyType("contentBlocks")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual Umbraco.Cms.Core.Models.Blocks.BlockListModel ContentBlocks => this.Value<Umbraco.Cms.Core.Models.Blocks.BlockListModel>(_publishedValueFallback, "contentBlocks");

		///<summary>
		/// Page Template
		///</summary>
		[return: MaybeNull]
		[ImplementPropertyType("pageTemplate")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent PageTemplate => this.Value<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent>(_publishedValueFallback, "pageTemplate");

		/// <summary>
		/// Allow Browser Cache: Uncheck to turn off the browser cache for this page.
		/// (like form pages)
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("allowBrowserCache")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual bool AllowBrowserCache => PageAdvancedSettings.GetAllowBrowserCache(this, _publishedValueFallback);

		/// <summary>
		/// Inherited Injected Code: Code From Parent Pages
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("inheritedInjectedCode")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual global::Umbraco.Cms.Core.Models.Blocks.BlockListModel InheritedInjectedCode => PageAdvancedSettings.GetInheritedInjectedCode(this, _publishedValueFallback);

		///<summary>
		/// Isolated Injected Code: Code from this page only
		///</summary>
		[return: MaybeNull]
		[ImplementPropertyType("isolatedInjectedCode")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual global::Umbraco.Cms.Core.Models.Blocks.BlockListModel IsolatedInjectedCode => PageAdvancedSettings.GetIsolatedInjectedCode(this, _publishedValueFallback);

		/// <summary>
		/// Marketing And Analytics Help
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("marketingAndAnalyticsHelp")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string MarketingAndAnalyticsHelp => PageAdvancedSettings.GetMarketingAndAnalyticsHelp(this, _publishedValueFallback);

		/// <summary>
		/// Marketing And Analytics Help
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("marketingAndAnalyticsHelp2")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string MarketingAndAnalyticsHelp2 => PageAdvancedSettings.GetMarketingAndAnalyticsHelp2(this, _publishedValueFallback);

		/// <summary>
		/// Page ID
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("pageID")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string PageID => PageAdvancedSettings.GetPageID(this, _publishedValueFallback);

		/// <summary>
		/// Umbraco External Id: Internal Redirect
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("umbracoInternalRedirectId")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent UmbracoInternalRedirectId => PageAdvancedSettings.GetUmbracoInternalRedirectId(this, _publishedValueFallback);

		/// <summary>
		/// Umbraco External URL: Redirect
		///
		/// This URL will replace this page's URL.
		/// Any child pages of this page will be swapped to the new path.
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("umbracoRedirect")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent UmbracoRedirect => PageAdvancedSettings.GetUmbracoRedirect(this, _publishedValueFallback);

		/// <summary>
		/// Umbraco External URL: Alias
		///
		/// Use this to define an alias to this page if wanted.
		/// This does NOT replace this page's ID.
		///
		/// This allows the page to be alias.com/my-page-that-already-exists
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("umbracoUrlAlias")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string UmbracoUrlAlias => PageAdvancedSettings.GetUmbracoUrlAlias(this, _publishedValueFallback);

		/// <summary>
		/// Umbraco External URL: Override
		///
		/// This URL will replace the URL Umbraco automatically builds for the 'pretty URL path".
		/// Any child pages of this page will be swapped to the new path.
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("umbracoUrlName")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string UmbracoUrlName => PageAdvancedSettings.GetUmbracoUrlName(this, _publishedValueFallback);

		/// <summary>
		/// Meta Description
		///
		/// Warning: The meta description and page title might not be what you enter here.
		/// Search Engines can display a different value depending on the context in which it is displayed.
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("metaDescription")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string MetaDescription => PageMetadata.GetMetaDescription(this, _publishedValueFallback);

		/// <summary>
		/// Meta Keyworks (comma-delimited)
		///
		/// No longer used by popular search engines.
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("metaKeywords")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual IEnumerable<string> MetaKeywords => PageMetadata.GetMetaKeywords(this, _publishedValueFallback);

		/// <summary>
		/// Meta Title
		///
		/// Warning: The meta description and page title might not be what you enter here.
		/// Search Engines can display a different value depending on the context in which it is displayed.
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("metaTitle")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string MetaTitle => PageMetadata.GetMetaTitle(this, _publishedValueFallback);

		/// <summary>
		/// Web Metadata Help
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("webMetadataHelp")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string WebMetadataHelp => PageMetadata.GetWebMetadataHelp(this, _publishedValueFallback);

		/// <summary>
		/// Excerpt
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("listExcerpt")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string ListExcerpt => PageProperties.GetListExcerpt(this, _publishedValueFallback);

		/// <summary>
		/// Listing Image
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("listImage")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual Umbraco.Cms.Core.Models.MediaWithCrops ListImage => PageProperties.GetListImage(this, _publishedValueFallback);

		/// <summary>
		/// Listings Help
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("listingsHelp")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string ListingsHelp => PageProperties.GetListingsHelp(this, _publishedValueFallback);

		/// <summary>
		/// List Title
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("listTitle")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string ListTitle => PageProperties.GetListTitle(this, _publishedValueFallback);

		/// <summary>
		/// Menu Name: The text used to represent a page in
		/// navigation and site maps.
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("menuName")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string MenuName => PageProperties.GetMenuName(this, _publishedValueFallback);

		/// <summary>
		/// Page Properties Help
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("pagePropertiesHelp")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string PagePropertiesHelp => PageProperties.GetPagePropertiesHelp(this, _publishedValueFallback);

		/// <summary>
		/// Path List
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("pathList")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string PathList => PageProperties.GetPathList(this, _publishedValueFallback);

		/// <summary>
		/// Publish Date: Edit to this page will be published on this date.
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("publishDate")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual global::System.DateTime PublishDate => PageProperties.GetPublishDate(this, _publishedValueFallback);

		/// <summary>
		/// Show In Collections
		///
		/// Only used if a Collection Block or Content Block is used.
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("showInCollections")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual bool ShowInCollections => PageProperties.GetShowInCollections(this, _publishedValueFallback);

		/// <summary>
		/// Show In Navigation
		///
		/// Only used if a Collection Block or Content Block is used.
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("showInNavigation")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual bool ShowInNavigation => PageProperties.GetShowInNavigation(this, _publishedValueFallback);

		/// <summary>
		/// Show In Sitemap
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("showInSiteMap")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual bool ShowInSiteMap => PageProperties.GetShowInSiteMap(this, _publishedValueFallback);

		/// <summary>
		/// Sortable Publish Date
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("sortablePublishDate")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual long SortablePublishDate => PageProperties.GetSortablePublishDate(this, _publishedValueFallback);

		/// <summary>
		/// Tags
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("tags")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual IEnumerable<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent> Tags => PageProperties.GetTags(this, _publishedValueFallback);

		/// <summary>
		/// Tags List (comma delimited)
		///
		/// Note: These are not visible on the page, but are still needed to allow pages to be filtered by the tag.
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("tagsList")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string TagsList => PageProperties.GetTagsList(this, _publishedValueFallback);

		/// <summary>
		/// Open Graph: Description
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("ogDescription")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string OgDescription => PageSocialSharing.GetOgDescription(this, _publishedValueFallback);

		/// <summary>
		/// Open Graph: Keywords
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("ogKeywords")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual IEnumerable<string> OgKeywords => PageSocialSharing.GetOgKeywords(this, _publishedValueFallback);

		/// <summary>
		/// Open Graph: Title
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("ogPageTitle")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string OgPageTitle => PageSocialSharing.GetOgPageTitle(this, _publishedValueFallback);

		/// <summary>
		/// Open Graph: Page Type
		///
		/// https://ogp.me/#types
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("ogPageType")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string OgPageType => PageSocialSharing.GetOgPageType(this, _publishedValueFallback);

		/// <summary>
		/// Open Graph: Share Image
		///
		/// This image is used when sharing this page on social networks
		/// or communication services like Slack.
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("ogShareImage")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual Umbraco.Cms.Core.Models.MediaWithCrops OgShareImage => PageSocialSharing.GetOgShareImage(this, _publishedValueFallback);

		/// <summary>
		/// Social Sharing Help
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("socialSharingHelp")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string SocialSharingHelp => PageSocialSharing.GetSocialSharingHelp(this, _publishedValueFallback);
	}
}
