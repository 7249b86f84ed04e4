namespace Umbraco.Cms.Web.Common.PublishedModels
{
	using System;
	using System.CodeDom.Compiler;
	using System.Linq.Expressions;
	using System.Runtime.CompilerServices;
	using System.Diagnostics.CodeAnalysis;
	using Umbraco.Cms.Core;
	using Umbraco.Cms.Core.Models;
	using Umbraco.Cms.Core.Models.PublishedContent;
	using Umbraco.Cms.Core.PublishedCache;
	using Umbraco.Cms.Infrastructure.ModelsBuilder;
	using Umbraco.Cms.Web.Common;
	using Umbraco.Extensions;
	
	/// <summary>
	/// BlockGridSettings.
	/// </summary>
	[PublishedModel("blockGridSettings")]
	public partial class BlockGridSettings : PublishedElementModel, IBlockGridSettings
	{
		// helpers
		#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const string ModelTypeAlias = "blockGridSettings";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
		#pragma warning restore 0109

		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public BlockGridSettings(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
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
		public static new IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<BlockGridSettings, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType<BlockGridSettings, TValue>(GetModelContentType(contentTypeCache), selector);

		///<summary>
		/// Cell style: Style CSS for cell, wrapping row and block itself. Should NOT specify grid placement for the given cell, or anything that manipulates the row span or column span of the block.
		///</summary>
		[return: MaybeNull]
		[ImplementPropertyType("gridCellStyle")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string GridCellStyle => GetGridCellStyle(this, _publishedValueFallback);

		///<summary>
		/// Cell style: Style CSS for cell, wrapping row and block itself. Should NOT specify grid placement for the given cell, or anything that manipulates the row span or column span of the block.
		///</summary>
		[return: MaybeNull]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static string GetGridCellStyle(IBlockGridSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "gridCellStyle");

		///<summary>
		/// Grid Layout (required): Select a grid layout structure for this Block Grid editor
		///</summary>
		[return: MaybeNull]
		[ImplementPropertyType("gridLayout")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent GridLayout => GetGridLayout(this, _publishedValueFallback);

		///<summary>
		/// Grid Layout (required): Select a grid layout structure for this Block Grid editor
		///</summary>
		[return: MaybeNull]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent GetGridLayout(IBlockGridSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent>(publishedValueFallback, "gridLayout");

		/// <summary>
		/// Grid Layout Help
		/// </summary>
		[return: MaybeNull]
		[ImplementPropertyType("gridLayoutHelp")]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public virtual string GridLayoutHelp => GetGridLayoutHelp(this, _publishedValueFallback);

		/// <summary>
		/// Grid Layout Help
		/// </summary>
		[return: MaybeNull]
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
		public static string GetGridLayoutHelp(IBlockGridSettings that, IPublishedValueFallback publishedValueFallback) => that.Value<string>(publishedValueFallback, "gridLayoutHelp");
	}
}
