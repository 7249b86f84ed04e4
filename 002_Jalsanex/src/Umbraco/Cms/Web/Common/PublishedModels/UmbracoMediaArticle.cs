using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PublishedCache;
using Umbraco.Cms.Infrastructure.ModelsBuilder;
using Umbraco.Extensions;

namespace Umbraco.Cms.Web.Common.PublishedModels
{
    [PublishedModel("umbracoMediaArticle")]
    public class UmbracoMediaArticle : PublishedContentModel
    {
        [GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
        public const string ModelTypeAlias = "umbracoMediaArticle";

        [GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
        public const PublishedItemType ModelItemType = PublishedItemType.Media;

        private IPublishedValueFallback _publishedValueFallback;

        [GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
        [return: MaybeNull]
        public static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
            => PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);

        [GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
        [return: MaybeNull]
        public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<UmbracoMediaArticle, TValue>> selector)
            => PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);

        public UmbracoMediaArticle(IPublishedContent content, IPublishedValueFallback publishedValueFallback)
            : base(content, publishedValueFallback)
        {
            _publishedValueFallback = publishedValueFallback;
        }

        [GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
        [ImplementPropertyType("umbracoBytes")]
        public virtual long UmbracoBytes => ((IPublishedContent)this).Value<long>(_publishedValueFallback, "umbracoBytes");

        [GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
        [MaybeNull]
        [ImplementPropertyType("umbracoExtension")]
        public virtual string UmbracoExtension => ((IPublishedContent)this).Value<string>(_publishedValueFallback, "umbracoExtension");

        [GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
        [MaybeNull]
        [ImplementPropertyType("umbracoFile")]
        public virtual string UmbracoFile => ((IPublishedContent)this).Value<string>(_publishedValueFallback, "umbracoFile");
    }
}
