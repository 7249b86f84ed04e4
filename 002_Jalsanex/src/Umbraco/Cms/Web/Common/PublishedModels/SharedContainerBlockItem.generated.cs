using System;
using System.Linq.Expressions;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;
using Umbraco.Cms.Infrastructure.ModelsBuilder;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.PublishedCache;

namespace Umbraco.Cms.Web.Common.PublishedModels
{
	/// <summary>Shared Container Block Item</summary>
	[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
	[PublishedModel("sharedContainerBlockItem")]
	public partial class SharedContainerBlockItem : PublishedContentModel
	{
		// helpers
#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		public new const string ModelTypeAlias = "sharedContainerBlockItem";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
#pragma warning restore 0109


		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		public SharedContainerBlockItem(IPublishedContent content, IPublishedValueFallback publishedValueFallback)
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
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedSnapshotAccessor publishedSnapshotAccessor, Expression<Func<SharedContainerBlockItem, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(publishedSnapshotAccessor), selector);

		/// <summary>Content Blocks</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("contentBlocks")]
		[return: MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.Blocks.BlockListModel ContentBlocks => global::Umbraco.Extensions.PublishedContentExtensions.Value<global::Umbraco.Cms.Core.Models.Blocks.BlockListModel>(this, _publishedValueFallback, "contentBlocks");

		/// <summary>Shared Container Block Item Help</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("sharedContainerBlockItemHelp")]
		[return: MaybeNull]
		public virtual object SharedContainerBlockItemHelp => global::Umbraco.Extensions.PublishedContentExtensions.Value(this, _publishedValueFallback, "sharedContainerBlockItemHelp");
	}
}
