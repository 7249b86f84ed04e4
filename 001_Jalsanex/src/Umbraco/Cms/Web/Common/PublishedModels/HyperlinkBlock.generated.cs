/*
 * Wraps a published block element as a typed model whose properties each read one stored value by
 * its alias. The static helpers look up this model's content type in a content-type cache using
 * the item-kind and alias constants. GetModelPropertyType builds on that lookup to find a single
 * property's type from a selector expression. The constructor keeps the value-fallback service so
 * every property getter can pass it into each read. The model keeps no copies of values: each
 * property access calls Value again.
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
	/// <summary>Hyperlink Block</summary>
	[PublishedModel("hyperlinkBlock")]
	public partial class HyperlinkBlock : PublishedElementModel
	{
		// helpers
#pragma warning disable 0109 // new is redundant
		public new const string ModelTypeAlias = "hyperlinkBlock";
		/// <summary>
		/// The lookup key is Content together with the "hyperlinkBlock" alias; with Media instead,
		/// the cache would search media types for this alias.
		/// </summary>
		public new const PublishedItemType ModelItemType = PublishedItemType.Content;
		[return: MaybeNull]
		public new static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
			=> PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);
		/// <summary>
		/// Resolves the content type first and passes it on with the selector. For x =&gt; x.Text,
		/// the Text property is looked up on the "hyperlinkBlock" type. If the cache lookup returns
		/// null, that null reaches the utility unchanged.
		/// </summary>
		[return: MaybeNull]
		public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<HyperlinkBlock, TValue>> selector)
			=> PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
#pragma warning restore 0109

		/// <summary>
		/// Assigned once in the constructor and passed by every property getter below into its
		/// Value call.
		/// </summary>
		private IPublishedValueFallback _publishedValueFallback;

		// ctor
		public HyperlinkBlock(IPublishedElement content, IPublishedValueFallback publishedValueFallback)
			: base(content, publishedValueFallback)
		{
			// The getters depend on this field, so it must be set before any property of the model
			// is read.
			_publishedValueFallback = publishedValueFallback;
		}

		// properties

		///<summary>
		/// Click Script
		///</summary>
		[ImplementPropertyType("clickScript")]
		[MaybeNull]
		public virtual string ClickScript => this.Value<string>(_publishedValueFallback, "clickScript");

		///<summary>
		/// Color
		///</summary>
		[ImplementPropertyType("color")]
		[MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent Color => this.Value<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent>(_publishedValueFallback, "color");

		///<summary>
		/// End Markup
		///</summary>
		[ImplementPropertyType("endMarkup")]
		[MaybeNull]
		public virtual string EndMarkup => this.Value<string>(_publishedValueFallback, "endMarkup");

		///<summary>
		/// Link
		///</summary>
		[ImplementPropertyType("link")]
		[MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.Link Link => this.Value<global::Umbraco.Cms.Core.Models.Link>(_publishedValueFallback, "link");

		///<summary>
		/// Text
		///</summary>
		[ImplementPropertyType("text")]
		[MaybeNull]
		public virtual string Text => this.Value<string>(_publishedValueFallback, "text");

		///<summary>
		/// Caption
		///</summary>
		[ImplementPropertyType("youTubeVideoCaption")]
		[MaybeNull]
		public virtual string YouTubeVideoCaption => this.Value<string>(_publishedValueFallback, "youTubeVideoCaption");

		///<summary>
		/// Overlay Colors
		///</summary>
		[ImplementPropertyType("youTubeVideoOverlayColorSet")]
		[MaybeNull]
		public virtual global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent YouTubeVideoOverlayColorSet => this.Value<global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent>(_publishedValueFallback, "youTubeVideoOverlayColorSet");

		///<summary>
		/// YouTube Video (URL)
		///</summary>
		[ImplementPropertyType("youTubeVideoUrl")]
		[MaybeNull]
		public virtual string YouTubeVideoUrl => this.Value<string>(_publishedValueFallback, "youTubeVideoUrl");
	}
}
