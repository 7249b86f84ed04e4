/*
 * Represents the "domainRedirect" element type as a typed model with three string properties:
 * source, destination and code. Each getter reads its property by alias through Value with the
 * fallback kept by the constructor. The text comes back as stored, with no parsing or checking.
 * The static helpers look up this element type and its property types in a content type cache, and
 * either may return null.
 */
namespace Umbraco.Cms.Web.Common.PublishedModels
{
    /// <summary>Domain Redirect</summary>
    [global::Umbraco.Cms.Core.Models.PublishedContent.PublishedModelAttribute("domainRedirect")]
    public class DomainRedirect : global::Umbraco.Cms.Core.Models.PublishedContent.PublishedElementModel
    {
        #pragma warning disable 0109 // new is redundant
        /// <summary>
        /// The static helpers find this element type only by this alias, so it must match exactly.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        public new const string ModelTypeAlias = "domainRedirect";
        /// <summary>
        /// Element types are looked up under the Content item kind too.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        public new const global::Umbraco.Cms.Core.Models.PublishedContent.PublishedItemType ModelItemType = global::Umbraco.Cms.Core.Models.PublishedContent.PublishedItemType.Content;
        #pragma warning restore 0109

        /// <summary>
        /// Assigned once in the constructor and passed by all three getters to Value.
        /// </summary>
        private global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedValueFallback _publishedValueFallback;

        /// <summary>
        /// Delegates to PublishedModelUtility with this item kind and alias; the result can be
        /// null.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [return: global::System.Diagnostics.CodeAnalysis.MaybeNull]
        public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContentType GetModelContentType(global::Umbraco.Cms.Core.PublishedCache.IPublishedContentTypeCache contentTypeCache)
            => global::Umbraco.Cms.Infrastructure.ModelsBuilder.PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);

        /// <summary>
        /// Resolves the content type through GetModelContentType, then the property chosen by the
        /// selector, for example x =&gt; x.Source.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [return: global::System.Diagnostics.CodeAnalysis.MaybeNull]
        public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedPropertyType GetModelPropertyType<TValue>(global::Umbraco.Cms.Core.PublishedCache.IPublishedContentTypeCache contentTypeCache, global::System.Linq.Expressions.Expression<global::System.Func<DomainRedirect, TValue>> selector)
            => global::Umbraco.Cms.Infrastructure.ModelsBuilder.PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
    
        /// <summary>
        /// The element is handed to the base model, which serves the property reads made by the
        /// getters.
        /// </summary>
        public DomainRedirect(global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedElement content, global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedValueFallback publishedValueFallback)
            : base(content, publishedValueFallback)
        {
            _publishedValueFallback = publishedValueFallback;
        }

        /// <summary>
        /// Returned as a nullable string; the model does not parse or check its content.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("code")]
        public virtual string? Code => this.Value<string?>(_publishedValueFallback, "code");

        ///<summary>
        /// Redirects to this destination.
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("destination")]
        public virtual string? Destination => this.Value<string?>(_publishedValueFallback, "destination");

        /// <summary>
        /// Returns the stored text as is, like Destination; an unset source comes back as null.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("source")]
        public virtual string? Source => this.Value<string?>(_publishedValueFallback, "source");
    }
}
