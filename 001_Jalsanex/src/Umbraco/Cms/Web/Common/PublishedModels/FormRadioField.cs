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
	
	/// <summary>formRadioField</summary>
	[PublishedModel("formRadioField")]
	public class FormRadioField : PublishedElementModel
	{
		// helpers
		#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public const string ModelTypeAlias = "formRadioField";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public const PublishedItemType ModelItemType = PublishedItemType.Content;
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public new static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<FormRadioField, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
		#pragma warning restore 0109
	
		private IPublishedValueFallback _publishedValueFallback;
	
		#region Constructor
	
		public FormRadioField(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			_publishedValueFallback = publishedValueFallback;
		}
		#endregion
	
		#region Properties
	
		///<summary>
		/// Choices
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("choices")]
		[return: MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.Blocks.BlockListModel Choices => this.Value<global::Umbraco.Cms.Core.Models.Blocks.BlockListModel>(_publishedValueFallback, "choices");
	
		///<summary>
		/// Description
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("description")]
		[return: MaybeNull]
		public virtual string Description => this.Value<string>(_publishedValueFallback, "description");
	
		///<summary>
		/// Exclude from Email
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("excludeFromEmail")]
		public virtual bool ExcludeFromEmail => this.Value<bool>(_publishedValueFallback, "excludeFromEmail");
	
		///<summary>
		/// Field Name
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("fieldName")]
		[return: MaybeNull]
		public virtual string FieldName => this.Value<string>(_publishedValueFallback, "fieldName");
	
		///<summary>
		/// Label
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("label")]
		[return: MaybeNull]
		public virtual string Label => this.Value<string>(_publishedValueFallback, "label");
	
		///<summary>
		/// Required
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("required")]
		public virtual bool Required => this.Value<bool>(_publishedValueFallback, "required");
	
		///<summary>
		/// Required Message
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("requiredMessage")]
		[return: MaybeNull]
		public virtual string RequiredMessage => this.Value<string>(_publishedValueFallback, "requiredMessage");
	
		///<summary>
		/// Use for Submission Name
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("useForSubmissionName")]
		public virtual bool UseForSubmissionName => this.Value<bool>(_publishedValueFallback, "useForSubmissionName");
	
		///<summary>
		/// Use Vertical Direction
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("useVerticalDirection")]
		public virtual bool UseVerticalDirection => this.Value<bool>(_publishedValueFallback, "useVerticalDirection");
	
		///<summary>
		/// Width
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("width")]
		[return: MaybeNull]
		public virtual string Width => this.Value<string>(_publishedValueFallback, "width");
		#endregion
	}
}
