namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using System;
	using System.CodeDom.Compiler;
	using System.Linq.Expressions;
	using System.Runtime.CompilerServices;
	using System.Diagnostics.CodeAnalysis;
	using Umbraco.Cms.Core;
	using Umbraco.Cms.Core.Models;
	using Umbraco.Cms.Core.Models.Blocks;
	using Umbraco.Cms.Core.Models.PublishedContent;
	using Umbraco.Cms.Core.PublishedCache;
	using Umbraco.Cms.Infrastructure.ModelsBuilder;
	using Umbraco.Cms.Web.Common;
	using Umbraco.Extensions;
	
	/// <summary>
	/// BlockLayoutSet.
	/// </summary>
	[PublishedModel("blockLayoutSet")]
	public partial class BlockLayoutSet : PublishedContentModel
	{
		// helpers
		#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const string ModelTypeAlias = "blockLayoutSet";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
		#pragma warning restore 0109

		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public BlockLayoutSet(IPublishedContent content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			_publishedValueFallback = publishedValueFallback;
		}

		/// <summary>
		/// Static getter for model type
		/// </summary>
		[return: MaybeNull]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static new IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);

		[return: MaybeNull]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static new IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<BlockLayoutSet, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType<BlockLayoutSet, TValue>(GetModelContentType(contentTypeCache), selector);

		///<summary>
		/// Block Layout: To add a new block, here, first add a block type on the data types section, then return for the rest configuration to finalize.
		///</summary>
		[return: MaybeNull]
		[ImplementPropertyType("blockLayouts")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual Umbraco.Cms.Core.Models.Blocks.BlockListModel BlockLayouts => this.Value<Umbraco.Cms.Core.Models.Blocks.BlockListModel>(_publishedValueFallback, "blockLayouts");
	}
}
