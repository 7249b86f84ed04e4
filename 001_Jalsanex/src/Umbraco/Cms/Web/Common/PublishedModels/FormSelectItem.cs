namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using System;
	using System.Linq.Expressions;
	using System.CodeDom.Compiler;
	using System.Diagnostics.CodeAnalysis;
	using Umbraco.Cms.Core;
	using Umbraco.Cms.Core.Models;
	using Umbraco.Cms.Core.Models.Blocks;
	using Umbraco.Cms.Core.Models.PublishedContent;
	using Umbraco.Cms.Core.PublishedCache;
	using Umbraco.Cms.Infrastructure.ModelsBuilder;
	using Umbraco.Cms.Core.Strings;
	using Umbraco.Extensions;
	
	/// <summary>formSelectItem</summary>
	[PublishedModel("formSelectItem")]
	public class FormSelectItem : PublishedElementModel
	{
		// helpers
		#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public const string ModelTypeAlias = "formSelectItem";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public const PublishedItemType ModelItemType = PublishedItemType.Content;
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public new static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<FormSelectItem, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
		#pragma warning restore 0109
	
		private IPublishedValueFallback _publishedValueFallback;
	
		#region Constructor
	
		public FormSelectItem(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			_publishedValueFallback = publishedValueFallback;
		}
		#endregion
	
		#region Properties
	
		///<summary>
		/// Display Text
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("displayText")]
		[return: MaybeNull]
		public virtual string DisplayText => this.Value<string>(_publishedValueFallback, "displayText");
	
		///<summary>
		/// Value
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("value")]
		[return: MaybeNull]
		public virtual string Value => this.Value<string>(_publishedValueFallback, "value");
		#endregion
	}
}
