/*
 * Exposes the "cookieConsentBlock" element type as a typed model. It is built from an
 * IPublishedElement rather than a full content item, so it carries property values but no place in
 * the content tree. Its getters read the two button captions as strings and the banner message as
 * an IHtmlEncodedString, which marks the markup as already encoded so a view can write it out
 * without escaping it again. Every getter calls Value with the fallback kept by the constructor.
 * The static helpers resolve the matching type and its property types through a content type
 * cache.
 */
namespace Umbraco.Cms.Web.Common.PublishedModels
{
    /// <summary>Cookie Consent Block</summary>
    [global::Umbraco.Cms.Core.Models.PublishedContent.PublishedModelAttribute("cookieConsentBlock")]
    public class CookieConsentBlock : global::Umbraco.Cms.Core.Models.PublishedContent.PublishedElementModel
    {
        #pragma warning disable 0109 // new is redundant
        /// <summary>
        /// The static helpers find this element type only by this exact string.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        public new const string ModelTypeAlias = "cookieConsentBlock";
        /// <summary>
        /// Element types are also looked up under the Content item kind, so only the alias
        /// distinguishes this type from the other content types.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        public new const global::Umbraco.Cms.Core.Models.PublishedContent.PublishedItemType ModelItemType = global::Umbraco.Cms.Core.Models.PublishedContent.PublishedItemType.Content;
        #pragma warning restore 0109

        /// <summary>
        /// Set once in the constructor and passed by each getter to Value, so all three properties
        /// follow the same fallback rules.
        /// </summary>
        private global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedValueFallback _publishedValueFallback;

        /// <summary>
        /// Returns the cached type for this alias, or possibly null if none is registered.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [return: global::System.Diagnostics.CodeAnalysis.MaybeNull]
        public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContentType GetModelContentType(global::Umbraco.Cms.Core.PublishedCache.IPublishedContentTypeCache contentTypeCache)
            => global::Umbraco.Cms.Infrastructure.ModelsBuilder.PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);

        /// <summary>
        /// Goes through GetModelContentType and then resolves the member the selector names, for
        /// example x =&gt; x.BannerMessage, on that type.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [return: global::System.Diagnostics.CodeAnalysis.MaybeNull]
        public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedPropertyType GetModelPropertyType<TValue>(global::Umbraco.Cms.Core.PublishedCache.IPublishedContentTypeCache contentTypeCache, global::System.Linq.Expressions.Expression<global::System.Func<CookieConsentBlock, TValue>> selector)
            => global::Umbraco.Cms.Infrastructure.ModelsBuilder.PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
    
        /// <summary>
        /// Takes an element, not a content item, which matches the element base model that this
        /// class extends.
        /// </summary>
        public CookieConsentBlock(global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedElement content, global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedValueFallback publishedValueFallback)
            : base(content, publishedValueFallback)
        {
            // Each getter re-reads its property through Value on every access; nothing is cached
            // in this class.
            _publishedValueFallback = publishedValueFallback;
        }

        ///<summary>
        /// Text on Accept All button
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("acceptAllText")]
        public virtual string? AcceptAllText => this.Value<string?>(_publishedValueFallback, "acceptAllText");

        ///<summary>
        /// Message describing why you use cookies
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("bannerMessage")]
        public virtual global::Umbraco.Cms.Core.Strings.IHtmlEncodedString? BannerMessage => this.Value<global::Umbraco.Cms.Core.Strings.IHtmlEncodedString?>(_publishedValueFallback, "bannerMessage");

        ///<summary>
        /// Text on required button
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("requiredButtonText")]
        public virtual string? RequiredButtonText => this.Value<string?>(_publishedValueFallback, "requiredButtonText");
    }
}
