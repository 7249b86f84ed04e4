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
	/// <summary>Simple Image Block</summary>
	[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
	[PublishedModel("simpleImageBlock")]
	public partial class SimpleImageBlock : PublishedElementModel
	{
		// helpers
#pragma warning disable 0109 // new is redundant
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		public new const string ModelTypeAlias = "simpleImageBlock";
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
#pragma warning restore 0109


		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		public SimpleImageBlock(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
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
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedSnapshotAccessor publishedSnapshotAccessor, Expression<Func<SimpleImageBlock, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(publishedSnapshotAccessor), selector);

		/// <summary>Block Name</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("blockName")]
		[return: MaybeNull]
		public virtual string BlockName => global::Umbraco.Extensions.PublishedElementExtensions.Value<string>(this, _publishedValueFallback, "blockName");

		/// <summary>&lt;p&gt;Caption&lt;/p&gt;</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("caption")]
		[return: MaybeNull]
		public virtual string Caption => global::Umbraco.Extensions.PublishedElementExtensions.Value<string>(this, _publishedValueFallback, "caption");

		/// <summary>Image</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("image")]
		[return: MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.MediaWithCrops Image => global::Umbraco.Extensions.PublishedElementExtensions.Value<global::Umbraco.Cms.Core.Models.MediaWithCrops>(this, _publishedValueFallback, "image");

		/// <summary>Image Alignment</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("imageAlignment")]
		[return: MaybeNull]
		public virtual string ImageAlignment => global::Umbraco.Extensions.PublishedElementExtensions.Value<string>(this, _publishedValueFallback, "imageAlignment");

		/// <summary>Image Block Help</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("imageHeroBlockHelp")]
		[return: MaybeNull]
		public virtual object ImageHeroBlockHelp => global::Umbraco.Extensions.PublishedElementExtensions.Value(this, _publishedValueFallback, "imageHeroBlockHelp");

		/// <summary>Image Width</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("imageWidth")]
		public virtual int ImageWidth => global::Umbraco.Extensions.PublishedElementExtensions.Value<int>(this, _publishedValueFallback, "imageWidth");

		/// <summary>Link</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("link")]
		[return: MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.Link Link => global::Umbraco.Extensions.PublishedElementExtensions.Value<global::Umbraco.Cms.Core.Models.Link>(this, _publishedValueFallback, "link");

		/// <summary>Margin CSS</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("marginCSS")]
		[return: MaybeNull]
		public virtual string MarginCss => global::Umbraco.Extensions.PublishedElementExtensions.Value<string>(this, _publishedValueFallback, "marginCSS");

		/// <summary>Mobile Image</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("mobileImage")]
		[return: MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.MediaWithCrops MobileImage => global::Umbraco.Extensions.PublishedElementExtensions.Value<global::Umbraco.Cms.Core.Models.MediaWithCrops>(this, _publishedValueFallback, "mobileImage");

		/// <summary>Mobile Image Alignment</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("mobileImageAlignment")]
		[return: MaybeNull]
		public virtual string MobileImageAlignment => global::Umbraco.Extensions.PublishedElementExtensions.Value<string>(this, _publishedValueFallback, "mobileImageAlignment");

		/// <summary>Mobile Image Width</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("mobileImageWidth")]
		public virtual int MobileImageWidth => global::Umbraco.Extensions.PublishedElementExtensions.Value<int>(this, _publishedValueFallback, "mobileImageWidth");

		/// <summary>Mobile Render Size</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("mobileRenderSize")]
		public virtual int MobileRenderSize => global::Umbraco.Extensions.PublishedElementExtensions.Value<int>(this, _publishedValueFallback, "mobileRenderSize");

		/// <summary>Mobile Rounded Corners</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("mobileRoundedCorners")]
		public virtual bool MobileRoundedCorners => global::Umbraco.Extensions.PublishedElementExtensions.Value<bool>(this, _publishedValueFallback, "mobileRoundedCorners");

		/// <summary>Render Size</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("renderSize")]
		public virtual int RenderSize => global::Umbraco.Extensions.PublishedElementExtensions.Value<int>(this, _publishedValueFallback, "renderSize");

		/// <summary>Rounded corners</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("roundedCorners")]
		public virtual bool RoundedCorners => global::Umbraco.Extensions.PublishedElementExtensions.Value<bool>(this, _publishedValueFallback, "roundedCorners");

		/// <summary>Margin CSS</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("tabpMarginCSS")]
		[return: MaybeNull]
		public virtual string TabpMarginCss => global::Umbraco.Extensions.PublishedElementExtensions.Value<string>(this, _publishedValueFallback, "tabpMarginCSS");

		/// <summary>YouTube Video Caption</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("youTubeVideoCaption")]
		[return: MaybeNull]
		public virtual string YouTubeVideoCaption => global::Umbraco.Extensions.PublishedElementExtensions.Value<string>(this, _publishedValueFallback, "youTubeVideoCaption");

		/// <summary>YouTube Overlay Colors</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("youTubeVideoOverlayColorSet")]
		[return: MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent YouTubeVideoOverlayColorSet => global::Umbraco.Extensions.PublishedElementExtensions.Value<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent>(this, _publishedValueFallback, "youTubeVideoOverlayColorSet");

		/// <summary>YouTube Video URL</summary>
		[GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
		[ImplementPropertyType("youTubeVideoUrl")]
		[return: MaybeNull]
		public virtual object YouTubeVideoUrl => global::Umbraco.Extensions.PublishedElementExtensions.Value(this, _publishedValueFallback, "youTubeVideoUrl");
	}
}
