/*
 * Wraps a published block element as a typed heading model with a heading and a sub-heading, each
 * having its own style string and colour, plus an image with crops. The colours are returned as
 * linked published content items, not as plain values. The static helpers look up this model's
 * content type in a cache by the item-kind and alias constants. GetModelPropertyType starts from
 * that lookup to resolve one property's type from a selector. Every getter passes the stored
 * fallback service to Value on each access.
 */
using System;
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Cms.Core.PublishedCache;
using Umbraco.Cms.Infrastructure.ModelsBuilder;
using Umbraco.Extensions;

namespace Umbraco.Cms.Web.Common.PublishedModels
{
	/// <summary>Image Heading Block</summary>
	[PublishedModel("imageHeadingBlock")]
	public partial class ImageHeadingBlock : PublishedElementModel
	{
		// helpers
#pragma warning disable 0109 // new is redundant
		public new const string ModelTypeAlias = "imageHeadingBlock";
		/// <summary>
		/// The lookup key is Content with the "imageHeadingBlock" alias, the same kind used by the
		/// other block element models.
		/// </summary>
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
		/// <summary>
		/// The result may be null when no type with this alias is cached. The new keyword hides the
		/// base class member.
		/// </summary>
		[return: MaybeNull]
		public new static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);
		/// <summary>
		/// For x =&gt; x.HeadingColor, the "imageHeadingBlock" type is resolved first, and then the
		/// type of the property behind HeadingColor is found on it. A null type from the first step
		/// is passed through unchanged.
		/// </summary>
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<ImageHeadingBlock, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
#pragma warning restore 0109

		/// <summary>
		/// Shared by all seven property getters. It is assigned only in the constructor.
		/// </summary>
		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		public ImageHeadingBlock(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			// Set immediately after the base constructor, so it is ready before any property read.
			_publishedValueFallback = publishedValueFallback;
		}

		// properties

		///<summary>
		/// Heading
		///</summary>
		[ImplementPropertyType("heading")]
		[MaybeNull]
		public virtual string Heading => this.Value<string>(_publishedValueFallback, "heading");

		///<summary>
		/// Color
		///</summary>
		[ImplementPropertyType("headingColor")]
		[MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent HeadingColor => this.Value<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent>(_publishedValueFallback, "headingColor");

		///<summary>
		/// Style
		///</summary>
		[ImplementPropertyType("headingStyle")]
		[MaybeNull]
		public virtual string HeadingStyle => this.Value<string>(_publishedValueFallback, "headingStyle");

		///<summary>
		/// Image
		///</summary>
		[ImplementPropertyType("image")]
		[MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.MediaWithCrops Image => this.Value<global::Umbraco.Cms.Core.Models.MediaWithCrops>(_publishedValueFallback, "image");

		///<summary>
		/// Sub-Heading
		///</summary>
		[ImplementPropertyType("subheading")]
		[MaybeNull]
		public virtual string Subheading => this.Value<string>(_publishedValueFallback, "subheading");

		///<summary>
		/// Color
		///</summary>
		[ImplementPropertyType("subheadingColor")]
		[MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent SubheadingColor => this.Value<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent>(_publishedValueFallback, "subheadingColor");

		///<summary>
		/// Style
		///</summary>
		[ImplementPropertyType("subheadingStyle")]
		[MaybeNull]
		public virtual string SubheadingStyle => this.Value<string>(_publishedValueFallback, "subheadingStyle");
	}
}
