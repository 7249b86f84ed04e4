namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.CodeDom.Compiler;
	using Umbraco.Cms.Core.Models.PublishedContent;
	using Umbraco.Cms.Infrastructure.ModelsBuilder;
	using Umbraco.Extensions;

	/// <summary>pageSocialSharing</summary>
	[PublishedModel("pageSocialSharing")]
	public class PageSocialSharing : PublishedElementModel, IPageSocialSharing
	{
		// ctor
		public PageSocialSharing(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
		}

		/// <summary>og:description</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetOgDescription(IPageSocialSharing that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "ogDescription");

		/// <summary>og:keywords</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static IEnumerable<string> GetOgKeywords(IPageSocialSharing that, IPublishedValueFallback publishedValueFallback) => that.Value<IEnumerable<string>>(publishedValueFallback, "ogKeywords");

		/// <summary>og:title</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetOgPageTitle(IPageSocialSharing that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "ogPageTitle");

		/// <summary>og:type</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetOgPageType(IPageSocialSharing that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "ogPageType");

		/// <summary>og:image</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static global::Umbraco.Cms.Core.Models.MediaWithCrops GetOgShareImage(IPageSocialSharing that, IPublishedValueFallback publishedValueFallback) => that.Value<global::Umbraco.Cms.Core.Models.MediaWithCrops>(publishedValueFallback, "ogShareImage");

		/// <summary>Social Sharing Help</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static string GetSocialSharingHelp(IPageSocialSharing that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "socialSharingHelp");
	}
}
