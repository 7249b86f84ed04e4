/*
 * Wraps a published media item as a typed image model holding dimensions, byte size, extension,
 * file type and crop data, with a parallel set of dark-mode values. The static helpers look up
 * this model's media type in a content-type cache using the item-kind and alias constants.
 * GetModelPropertyType resolves one property's type from a selector expression, starting from that
 * lookup. Each property getter passes the stored fallback service to Value on every access. The
 * decimal, int and long properties are non-nullable, so unlike the string and cropper properties
 * they carry no MaybeNull mark and cannot report a missing value as null.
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
	/// <summary>Image</summary>
	[PublishedModel("Image")]
	public partial class Image : PublishedContentModel
	{
		// helpers
#pragma warning disable 0109 // new is redundant
		public new const string ModelTypeAlias = "Image";
		/// <summary>
		/// The lookup key is Media with the alias "Image", capital I, matching the PublishedModel
		/// attribute above. With Content instead, the cache would search document types and could
		/// miss this type.
		/// </summary>
		public new const PublishedItemType ModelItemType = PublishedItemType.Media;
		/// <summary>
		/// The result may be null when no media type with this alias is cached. The new keyword
		/// hides the base member, which is why warning 0109 is turned off around these helpers.
		/// </summary>
		[return: MaybeNull]
		public new static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);
		/// <summary>
		/// For x =&gt; x.UmbracoWidth, the "Image" media type is resolved first, and then the type
		/// of the property implemented by UmbracoWidth is found on it. The selector is an
		/// expression tree, so it is inspected and never run against an instance.
		/// </summary>
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<Image, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
#pragma warning restore 0109

		/// <summary>
		/// Kept from the constructor for the property getters, each of which hands it to Value
		/// together with its alias.
		/// </summary>
		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		public Image(IPublishedContent content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			// Set after the base constructor has run, and before any getter can read it, because
			// the object is not yet returned to callers.
			_publishedValueFallback = publishedValueFallback;
		}

		// properties

		///<summary>
		/// Aspect Ratio
		///</summary>
		[ImplementPropertyType("aspectRatio")]
		public virtual decimal AspectRatio => this.Value<decimal>(_publishedValueFallback, "aspectRatio");

		///<summary>
		/// Aspect Ratio
		///</summary>
		[ImplementPropertyType("darkModeAspectRatio")]
		public virtual decimal DarkModeAspectRatio => this.Value<decimal>(_publishedValueFallback, "darkModeAspectRatio");

		///<summary>
		/// Height
		///</summary>
		[ImplementPropertyType("darkModeHeight")]
		public virtual int DarkModeHeight => this.Value<int>(_publishedValueFallback, "darkModeHeight");

		///<summary>
		/// Image
		///</summary>
		[ImplementPropertyType("darkModeImage")]
		[MaybeNull]
		public virtual global::Umbraco.Cms.Core.PropertyEditors.ValueConverters.ImageCropperValue DarkModeImage => this.Value<global::Umbraco.Cms.Core.PropertyEditors.ValueConverters.ImageCropperValue>(_publishedValueFallback, "darkModeImage");

		///<summary>
		/// Size
		///</summary>
		[ImplementPropertyType("darkModeSize")]
		public virtual long DarkModeSize => this.Value<long>(_publishedValueFallback, "darkModeSize");

		///<summary>
		/// The file type of the image (e.g. image/png)
		///</summary>
		[ImplementPropertyType("darkModeType")]
		[MaybeNull]
		public virtual string DarkModeType => this.Value<string>(_publishedValueFallback, "darkModeType");

		///<summary>
		/// Width
		///</summary>
		[ImplementPropertyType("darkModeWidth")]
		public virtual int DarkModeWidth => this.Value<int>(_publishedValueFallback, "darkModeWidth");

		///<summary>
		/// Description
		///</summary>
		[ImplementPropertyType("description")]
		[MaybeNull]
		public virtual string Description => this.Value<string>(_publishedValueFallback, "description");

		///<summary>
		/// Size
		///</summary>
		[ImplementPropertyType("umbracoBytes")]
		public virtual long UmbracoBytes => this.Value<long>(_publishedValueFallback, "umbracoBytes");

		///<summary>
		/// File Extension
		///</summary>
		[ImplementPropertyType("umbracoExtension")]
		[MaybeNull]
		public virtual string UmbracoExtension => this.Value<string>(_publishedValueFallback, "umbracoExtension");

		///<summary>
		/// Upload image
		///</summary>
		[ImplementPropertyType("umbracoFile")]
		[MaybeNull]
		public virtual global::Umbraco.Cms.Core.PropertyEditors.ValueConverters.ImageCropperValue UmbracoFile => this.Value<global::Umbraco.Cms.Core.PropertyEditors.ValueConverters.ImageCropperValue>(_publishedValueFallback, "umbracoFile");

		///<summary>
		/// Height
		///</summary>
		[ImplementPropertyType("umbracoHeight")]
		public virtual int UmbracoHeight => this.Value<int>(_publishedValueFallback, "umbracoHeight");

		///<summary>
		/// Width
		///</summary>
		[ImplementPropertyType("umbracoWidth")]
		public virtual int UmbracoWidth => this.Value<int>(_publishedValueFallback, "umbracoWidth");
	}
}
