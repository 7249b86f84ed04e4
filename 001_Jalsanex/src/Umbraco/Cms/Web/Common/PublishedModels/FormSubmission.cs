namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using System;
	using System.Linq.Expressions;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using Umbraco.Cms.Core;
	using Umbraco.Cms.Core.Models;
	using Umbraco.Cms.Core.Models.Blocks;
	using Umbraco.Cms.Core.Models.PublishedContent;
	using Umbraco.Cms.Core.PublishedCache;
	using Umbraco.Cms.Infrastructure.ModelsBuilder;
	using Umbraco.Cms.Core.Strings;
	using Umbraco.Extensions;
	
	/// <summary>Form Submission</summary>
	[PublishedModel("formSubmission")]
	public class FormSubmission : PublishedContentModel
	{
		// helpers
		#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public const string ModelTypeAlias = "formSubmission";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public const PublishedItemType ModelItemType = PublishedItemType.Content;
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public new static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<FormSubmission, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
		#pragma warning restore 0109
	
		private IPublishedValueFallback _publishedValueFallback;
	
		#region Constructor
	
		public FormSubmission(IPublishedContent content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			_publishedValueFallback = publishedValueFallback;
		}
		#endregion
	
		#region Properties
	
		///<summary>
		/// Completed
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("completed")]
		public virtual bool Completed => this.Value<bool>(_publishedValueFallback, "completed");
	
		///<summary>
		/// Form Content
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("formContent")]
		[return: MaybeNull]
		public virtual string FormContent => this.Value<string>(_publishedValueFallback, "formContent");
	
		///<summary>
		/// Notes
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("notes")]
		[return: MaybeNull]
		public virtual string Notes => this.Value<string>(_publishedValueFallback, "notes");
	
		///<summary>
		/// Uploaded Attachments
		///</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		[ImplementPropertyType("uploadedAttachments")]
		[return: MaybeNull]
		public virtual global::System.Collections.Generic.IEnumerable<Umbraco.Cms.Core.Models.MediaWithCrops> UploadedAttachments => this.Value<global::System.Collections.Generic.IEnumerable<Umbraco.Cms.Core.Models.MediaWithCrops>>(_publishedValueFallback, "uploadedAttachments");
		#endregion
	}
}
