/*
 * Wraps the "deviceLayoutOptions" element type in a typed model with layout values for one device.
 * It exposes four decimal settings (top, bottom and left-right margins, and an elastic width), a
 * device size string and a help string. The getters all call Value with the fallback kept by the
 * constructor and re-read on every access. The static helpers resolve this element type, and a
 * selected property type, from a content type cache and may return null.
 */
namespace Umbraco.Cms.Web.Common.PublishedModels
{
    /// <summary>Device Layout Options</summary>
    [global::Umbraco.Cms.Core.Models.PublishedContent.PublishedModelAttribute("deviceLayoutOptions")]
    public class DeviceLayoutOptions : global::Umbraco.Cms.Core.Models.PublishedContent.PublishedElementModel
    {
        #pragma warning disable 0109 // new is redundant
        /// <summary>
        /// The lookups find the element type by this alias alone, so it must match the back office
        /// alias exactly.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        public new const string ModelTypeAlias = "deviceLayoutOptions";
        /// <summary>
        /// Element types are looked up under the Content item kind as well.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        public new const global::Umbraco.Cms.Core.Models.PublishedContent.PublishedItemType ModelItemType = global::Umbraco.Cms.Core.Models.PublishedContent.PublishedItemType.Content;
        #pragma warning restore 0109

        /// <summary>
        /// Shared by every getter below and assigned only in the constructor.
        /// </summary>
        private global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedValueFallback _publishedValueFallback;

        /// <summary>
        /// Returns the content type for this alias and item kind, or null if the cache has none.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [return: global::System.Diagnostics.CodeAnalysis.MaybeNull]
        public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContentType GetModelContentType(global::Umbraco.Cms.Core.PublishedCache.IPublishedContentTypeCache contentTypeCache)
            => global::Umbraco.Cms.Infrastructure.ModelsBuilder.PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);

        /// <summary>
        /// Resolves the content type first, then finds the property named by the selector, for
        /// example x =&gt; x.TopMargin.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [return: global::System.Diagnostics.CodeAnalysis.MaybeNull]
        public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedPropertyType GetModelPropertyType<TValue>(global::Umbraco.Cms.Core.PublishedCache.IPublishedContentTypeCache contentTypeCache, global::System.Linq.Expressions.Expression<global::System.Func<DeviceLayoutOptions, TValue>> selector)
            => global::Umbraco.Cms.Infrastructure.ModelsBuilder.PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
    
        /// <summary>
        /// The element is kept by the base model, which answers each Value call by property alias.
        /// </summary>
        public DeviceLayoutOptions(global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedElement content, global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedValueFallback publishedValueFallback)
            : base(content, publishedValueFallback)
        {
            _publishedValueFallback = publishedValueFallback;
        }

        /// <summary>
        /// Returns a non-nullable decimal, so an empty field cannot come back as null. Unless the
        /// fallback supplies a value, an unset bottom margin reads as the default, 0.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("bottomMargin")]
        public virtual decimal BottomMargin => this.Value<decimal>(_publishedValueFallback, "bottomMargin");

        ///<summary>
        /// Help text for Device Layout Options field
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("deviceLayoutOptionsHelp")]
        public virtual string? DeviceLayoutOptionsHelp => this.Value<string?>(_publishedValueFallback, "deviceLayoutOptionsHelp");

        /// <summary>
        /// Unlike the numeric settings, this is a nullable string, so an unset device size stays
        /// null and callers must handle that.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("deviceSize")]
        public virtual string? DeviceSize => this.Value<string?>(_publishedValueFallback, "deviceSize");

        /// <summary>
        /// Also a non-nullable decimal, so an unset width reads as 0 rather than null, unless the
        /// fallback provides a value.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("elasticWidth")]
        public virtual decimal ElasticWidth => this.Value<decimal>(_publishedValueFallback, "elasticWidth");

        /// <summary>
        /// Covers both the left and right margins; this getter does not split the value per side.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("leftRightMargins")]
        public virtual decimal LeftRightMargins => this.Value<decimal>(_publishedValueFallback, "leftRightMargins");

        /// <summary>
        /// Calls Value on every access with the same alias and fallback, so reading TopMargin twice
        /// looks it up twice.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("topMargin")]
        public virtual decimal TopMargin => this.Value<decimal>(_publishedValueFallback, "topMargin");
    }
}
