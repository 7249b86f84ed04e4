namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using System;
	using System.Linq.Expressions;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.CodeDom.Compiler;
	using Umbraco.Cms.Core.PublishedCache;
	using Umbraco.Cms.Core.Models.PublishedContent;
	using Umbraco.Cms.Core.Strings;
	using Umbraco.Cms.Infrastructure.ModelsBuilder;
	using Umbraco.Extensions;

	/// <summary>pageCollectionGridBlock</summary>
	[PublishedModel("pageCollectionGridBlock")]
	public class PageCollectionGridBlock : PublishedElementModel
	{
		// helpers
		#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const string ModelTypeAlias = "pageCollectionGridBlock";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public new static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<PageCollectionGridBlock, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
		#pragma warning restore 0109

		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		public PageCollectionGridBlock(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			_publishedValueFallback = publishedValueFallback;
		}

		// properties

		/// <summary>Excerpt</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("excerpt")]
		[return: MaybeNull]
		public virtual global::Umbraco.Cms.Core.Strings.IHtmlEncodedString Excerpt => this.Value<global::Umbraco.Cms.Core.Strings.IHtmlEncodedString>(_publishedValueFallback, "excerpt");

		/// <summary>Heading</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("heading")]
		[return: MaybeNull]
		public virtual string Heading => this.Value<string>(_publishedValueFallback, "heading");

		/// <summary>Tags</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("tags")]
		[return: MaybeNull]
		public virtual global::System.Collections.Generic.IEnumerable<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent> Tags => this.Value<global::System.Collections.Generic.IEnumerable<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent>>(_publishedValueFallback, "tags");
	}
}
