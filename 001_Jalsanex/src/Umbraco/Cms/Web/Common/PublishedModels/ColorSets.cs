/*
 * Maps published content whose type alias is "colorSets" to a typed class. It supplies the alias
 * and item kind used to find that content type, plus static helpers that look the type and its
 * properties up in a content type cache. The class declares no typed property getters, so any
 * values it stores can only be read through the general members it inherits from the base content
 * model.
 */
namespace Umbraco.Cms.Web.Common.PublishedModels
{
    /// <summary>Color Sets</summary>
    [global::Umbraco.Cms.Core.Models.PublishedContent.PublishedModelAttribute("colorSets")]
    public class ColorSets : global::Umbraco.Cms.Core.Models.PublishedContent.PublishedContentModel
    {
        #pragma warning disable 0109 // new is redundant
        /// <summary>
        /// Must match the content type alias exactly, because the static lookups and the model
        /// attribute above the class both rely on this string.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        public new const string ModelTypeAlias = "colorSets";
        /// <summary>
        /// The static lookups pair this Content kind with the alias, so a media or member type that
        /// shares the alias is not matched.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        public new const global::Umbraco.Cms.Core.Models.PublishedContent.PublishedItemType ModelItemType = global::Umbraco.Cms.Core.Models.PublishedContent.PublishedItemType.Content;
        #pragma warning restore 0109

        private global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedValueFallback _publishedValueFallback;

        /// <summary>
        /// Returns whatever the cache holds for this alias and item type, which may be null if no
        /// such content type exists.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [return: global::System.Diagnostics.CodeAnalysis.MaybeNull]
        public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContentType GetModelContentType(global::Umbraco.Cms.Core.PublishedCache.IPublishedContentTypeCache contentTypeCache)
            => global::Umbraco.Cms.Infrastructure.ModelsBuilder.PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);

        /// <summary>
        /// Calls GetModelContentType first and passes its result, null included, straight on with
        /// the selector.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [return: global::System.Diagnostics.CodeAnalysis.MaybeNull]
        public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedPropertyType GetModelPropertyType<TValue>(global::Umbraco.Cms.Core.PublishedCache.IPublishedContentTypeCache contentTypeCache, global::System.Linq.Expressions.Expression<global::System.Func<ColorSets, TValue>> selector)
            => global::Umbraco.Cms.Infrastructure.ModelsBuilder.PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
    
        /// <summary>
        /// The base model keeps the content item and handles all reads from it.
        /// </summary>
        public ColorSets(global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent content, global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedValueFallback publishedValueFallback)
            : base(content, publishedValueFallback)
        {
            _publishedValueFallback = publishedValueFallback;
        }
    }
}
