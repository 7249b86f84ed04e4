using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Infrastructure.ModelsBuilder;
using Umbraco.Extensions;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Umbraco.Cms.Core.Strings;
using Umbraco.Cms.Core.PublishedCache;
using System.Linq.Expressions;

namespace Umbraco.Cms.Web.Common.PublishedModels
{
	/// <summary>pageCollectionHeaderBlock</summary>
	[PublishedModel("pageCollectionHeaderBlock")]
	public class PageCollectionHeaderBlock : PublishedElementModel
	{
		// helpers
#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		public new const string ModelTypeAlias = "pageCollectionHeaderBlock";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[return: MaybeNull]
		public new static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<PageCollectionHeaderBlock, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType<PageCollectionHeaderBlock, TValue>(GetModelContentType(contentTypeCache), selector);
#pragma warning restore 0109

		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		public PageCollectionHeaderBlock(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			_publishedValueFallback = publishedValueFallback;
		}

		/// <summary>Excerpt</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("excerpt")]
		[return: MaybeNull]
		public virtual IHtmlEncodedString Excerpt => this.Value<IHtmlEncodedString>(_publishedValueFallback, "excerpt");

		/// <summary>Heading</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("heading")]
		[return: MaybeNull]
		public virtual string Heading => this.Value<string>(_publishedValueFallback, "heading");

		/// <summary>Tag Color Set</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("tagColorSet")]
		[return: MaybeNull]
		public virtual IPublishedContent TagColorSet => this.Value<IPublishedContent>(_publishedValueFallback, "tagColorSet");

		/// <summary>Tag Hover Color Set</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("tagHoverColorSet")]
		[return: MaybeNull]
		public virtual IPublishedContent TagHoverColorSet => this.Value<IPublishedContent>(_publishedValueFallback, "tagHoverColorSet");

		/// <summary>Tags</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("tags")]
		[return: MaybeNull]
		public virtual System.Collections.Generic.IEnumerable<IPublishedContent> Tags => this.Value<System.Collections.Generic.IEnumerable<IPublishedContent>>(_publishedValueFallback, "tags");

		/// <summary>Tag Selected Color Set</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("tagSelectedColorSet")]
		[return: MaybeNull]
		public virtual IPublishedContent TagSelectedColorSet => this.Value<IPublishedContent>(_publishedValueFallback, "tagSelectedColorSet");
	}
}
