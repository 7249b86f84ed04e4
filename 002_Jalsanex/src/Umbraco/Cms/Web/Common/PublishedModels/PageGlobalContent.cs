using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Infrastructure.ModelsBuilder;
using Umbraco.Extensions;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Umbraco.Cms.Core.PublishedCache;
using System.Linq.Expressions;

namespace Umbraco.Cms.Web.Common.PublishedModels
{
	/// <summary>pageGlobalContent</summary>
	[PublishedModel("pageGlobalContent")]
	public class PageGlobalContent : PublishedElementModel
	{
		// helpers
#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		public new const string ModelTypeAlias = "pageGlobalContent";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[return: MaybeNull]
		public new static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<PageGlobalContent, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType<PageGlobalContent, TValue>(GetModelContentType(contentTypeCache), selector);
#pragma warning restore 0109

		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		public PageGlobalContent(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			_publishedValueFallback = publishedValueFallback;
		}

		/// <summary>Global Footer Blocks</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("globalFooterBlocks")]
		public virtual bool GlobalFooterBlocks => this.Value<bool>(_publishedValueFallback, "globalFooterBlocks");

		/// <summary>Global Header Blocks</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("globalHeaderBlocks")]
		public virtual bool GlobalHeaderBlocks => this.Value<bool>(_publishedValueFallback, "globalHeaderBlocks");
	}
}
