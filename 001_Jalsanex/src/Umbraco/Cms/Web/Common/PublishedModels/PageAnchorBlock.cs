namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using System;
	using System.Linq.Expressions;
	using System.Diagnostics.CodeAnalysis;
	using System.CodeDom.Compiler;
	using Umbraco.Cms.Core.PublishedCache;
	using Umbraco.Cms.Core.Models.PublishedContent;
	using Umbraco.Cms.Core.Strings;
	using Umbraco.Cms.Infrastructure.ModelsBuilder;
	using Umbraco.Extensions;

	/// <summary>pageAnchorBlock</summary>
	[PublishedModel("pageAnchorBlock")]
	public class PageAnchorBlock : PublishedElementModel
	{
		// helpers
		#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const string ModelTypeAlias = "pageAnchorBlock";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public new static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<PageAnchorBlock, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
		#pragma warning restore 0109

		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		public PageAnchorBlock(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			_publishedValueFallback = publishedValueFallback;
		}

		// properties

		/// <summary>Anchor Name: This is an identification value used in url to move the page down. Two Notes 1: page name & anchor name can't have the same name. 2: To space words use “_”. 3: You cannot begin this with a number.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("anchorName")]
		[return: MaybeNull]
		public virtual string AnchorName => this.Value<string>(_publishedValueFallback, "anchorName");

		/// <summary>Block Name</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("blockName")]
		[return: MaybeNull]
		public virtual string BlockName => this.Value<string>(_publishedValueFallback, "blockName");

		/// <summary>(OPTIONAL) The HTML Object ID. An Object ID is a unique identifier for an html element (such as an a tag). If your target has an object ID, you can use this parameter to help direct the browser to the target based on the object ID value.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("offsetObjectID")]
		[return: MaybeNull]
		public virtual string OffsetObjectID => this.Value<string>(_publishedValueFallback, "offsetObjectID");
	}
}
