namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.CodeDom.Compiler;
	using Umbraco.Cms.Core.Models.PublishedContent;
	using Umbraco.Cms.Infrastructure.ModelsBuilder;
	using Umbraco.Extensions;

	/// <summary>pageProperties</summary>
	[PublishedModel("pageProperties")]
	public class PageProperties : PublishedElementModel, IPageProperties
	{
		// ctor
		public PageProperties(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
		}

		/// <summary>List Excerpt</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetListExcerpt(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "listExcerpt");

		/// <summary>List Image</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static global::Umbraco.Cms.Core.Models.MediaWithCrops GetListImage(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<global::Umbraco.Cms.Core.Models.MediaWithCrops>(publishedValueFallback, "listImage");

		/// <summary>Listings Help</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetListingsHelp(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "listingsHelp");

		/// <summary>List Title</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetListTitle(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "listTitle");

		/// <summary>Menu Name</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetMenuName(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "menuName");

		/// <summary>Page Properties Help</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetPagePropertiesHelp(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "pagePropertiesHelp");

		/// <summary>Path List</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetPathList(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "pathList");

		/// <summary>Publish Date</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static DateTime GetPublishDate(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<DateTime>(publishedValueFallback, "publishDate");

		/// <summary>Show In Collections</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static bool GetShowInCollections(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<bool>(publishedValueFallback, "showInCollections");

		/// <summary>Show In Navigation</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static bool GetShowInNavigation(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<bool>(publishedValueFallback, "showInNavigation");

		/// <summary>Show In SiteMap</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static bool GetShowInSiteMap(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<bool>(publishedValueFallback, "showInSiteMap");

		/// <summary>Sortable Publish Date</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static long GetSortablePublishDate(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<long>(publishedValueFallback, "sortablePublishDate");

		/// <summary>Tags</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static IEnumerable<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent> GetTags(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<IEnumerable<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent>>(publishedValueFallback, "tags");

		/// <summary>Tags List</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetTagsList(IPageProperties that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "tagsList");
	}
}
