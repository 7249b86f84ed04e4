/*
 * Wraps published "companyInformation" content in a typed model whose getters each read one
 * property by its alias. Logo and icon fields are converted to MediaWithCrops, and help fields to
 * strings. The constructor passes the content to the base model and keeps the value fallback, and
 * every getter passes that fallback to Value so missing values are resolved the same way
 * throughout. Two static helpers work through a content type cache: one resolves the matching
 * content type, and the other uses a property selector to resolve one of its property types.
 * Either may return null.
 */
namespace Umbraco.Cms.Web.Common.PublishedModels
{
    /// <summary>Company Information</summary>
    [global::Umbraco.Cms.Core.Models.PublishedContent.PublishedModelAttribute("companyInformation")]
    public class CompanyInformation : global::Umbraco.Cms.Core.Models.PublishedContent.PublishedContentModel
    {
        #pragma warning disable 0109 // new is redundant
        /// <summary>
        /// Must match the content type alias exactly, because both static helpers find the type by
        /// this string.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        public new const string ModelTypeAlias = "companyInformation";
        /// <summary>
        /// Pairs with the alias so the lookup only considers content types, not media or member
        /// types.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        public new const global::Umbraco.Cms.Core.Models.PublishedContent.PublishedItemType ModelItemType = global::Umbraco.Cms.Core.Models.PublishedContent.PublishedItemType.Content;
        #pragma warning restore 0109

        /// <summary>
        /// Assigned only in the constructor and shared by every getter below, each of which hands
        /// it to Value on every access.
        /// </summary>
        private global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedValueFallback _publishedValueFallback;

        /// <summary>
        /// Delegates to PublishedModelUtility with this class's item type and alias; the result can
        /// be null when the cache has no matching type.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [return: global::System.Diagnostics.CodeAnalysis.MaybeNull]
        public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContentType GetModelContentType(global::Umbraco.Cms.Core.PublishedCache.IPublishedContentTypeCache contentTypeCache)
            => global::Umbraco.Cms.Infrastructure.ModelsBuilder.PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);

        /// <summary>
        /// Resolves the content type first, then maps the member picked by the selector, for
        /// example x =&gt; x.CompanyLogo, to its property type. A null content type is passed on to
        /// that second call unchanged.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [return: global::System.Diagnostics.CodeAnalysis.MaybeNull]
        public static global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedPropertyType GetModelPropertyType<TValue>(global::Umbraco.Cms.Core.PublishedCache.IPublishedContentTypeCache contentTypeCache, global::System.Linq.Expressions.Expression<global::System.Func<CompanyInformation, TValue>> selector)
            => global::Umbraco.Cms.Infrastructure.ModelsBuilder.PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);
    
        /// <summary>
        /// The content should be an item of this content type, since each getter asks the base
        /// model for properties by this type's aliases.
        /// </summary>
        public CompanyInformation(global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent content, global::Umbraco.Cms.Core.Models.PublishedContent.IPublishedValueFallback publishedValueFallback)
            : base(content, publishedValueFallback)
        {
            _publishedValueFallback = publishedValueFallback;
        }

        ///<summary>
        /// Apple Touch Icon
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("appleTouchIcon")]
        public virtual global::Umbraco.Cms.Core.Models.MediaWithCrops? AppleTouchIcon => this.Value<global::Umbraco.Cms.Core.Models.MediaWithCrops?>(_publishedValueFallback, "appleTouchIcon");

        ///<summary>
        /// Help/warning for Brand colors
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("companyBrandingHelp")]
        public virtual string? CompanyBrandingHelp => this.Value<string?>(_publishedValueFallback, "companyBrandingHelp");

        /// <summary>
        /// Reads "companyLogo" as MediaWithCrops. The nullable return type lets an unpicked logo
        /// come back as null, so callers should check before using it.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("companyLogo")]
        public virtual global::Umbraco.Cms.Core.Models.MediaWithCrops? CompanyLogo => this.Value<global::Umbraco.Cms.Core.Models.MediaWithCrops?>(_publishedValueFallback, "companyLogo");

        /// <summary>
        /// Uses the same conversion as CompanyLogo but a separate "companyLogoTall" alias, so the
        /// two logos are stored and picked independently.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("companyLogoTall")]
        public virtual global::Umbraco.Cms.Core.Models.MediaWithCrops? CompanyLogoTall => this.Value<global::Umbraco.Cms.Core.Models.MediaWithCrops?>(_publishedValueFallback, "companyLogoTall");

        ///<summary>
        /// Help/warning for Favicon and Apple Touch Icon settings
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("faviconHelp")]
        public virtual string? FaviconHelp => this.Value<string?>(_publishedValueFallback, "faviconHelp");

        /// <summary>
        /// Value looks up the property by the alias string in this getter, not the one in the
        /// attribute, so both must be renamed together.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Umbraco.ModelsBuilder.Embedded", "13.0.3+a0f3c15")]
        [global::Umbraco.Cms.Infrastructure.ModelsBuilder.ImplementPropertyTypeAttribute("websiteAvatarPng")]
        public virtual global::Umbraco.Cms.Core.Models.MediaWithCrops? WebsiteAvatarPng => this.Value<global::Umbraco.Cms.Core.Models.MediaWithCrops?>(_publishedValueFallback, "websiteAvatarPng");
    }
}
