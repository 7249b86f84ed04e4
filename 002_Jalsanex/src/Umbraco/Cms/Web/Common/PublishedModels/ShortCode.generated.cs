using System;
using System.Linq.Expressions;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;
using Umbraco.Cms.Infrastructure.ModelsBuilder;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.PublishedCache;

namespace Umbraco.Cms.Web.Common.PublishedModels
{
	/// <summary>Short Code</summary>
	[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
	[PublishedModel("shortCode")]
	public partial class ShortCode : PublishedContentModel
	{
		// helpers
#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		public new const string ModelTypeAlias = "shortCode";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
#pragma warning restore 0109


		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		public ShortCode(IPublishedContent content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			_publishedValueFallback = publishedValueFallback;
		}

		/// <summary>Static getter for model content type.</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[return: MaybeNull]
		public static IPublishedContentType GetModelContentType(IPublishedSnapshotAccessor publishedSnapshotAccessor)
			=> PublishedModelUtility.GetModelContentType(publishedSnapshotAccessor, ModelItemType, ModelTypeAlias);

		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedSnapshotAccessor publishedSnapshotAccessor, Expression<Func<ShortCode, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(publishedSnapshotAccessor), selector);

		/// <summary>Short Code Help</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("shortCodeHelp")]
		[return: MaybeNull]
		public virtual object ShortCodeHelp => global::Umbraco.Extensions.PublishedContentExtensions.Value(this, _publishedValueFallback, "shortCodeHelp");

		/// <summary>Value</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("value")]
		[return: MaybeNull]
		public virtual string Value => global::Umbraco.Extensions.PublishedContentExtensions.Value<string>(this, _publishedValueFallback, "value");
	}
}
