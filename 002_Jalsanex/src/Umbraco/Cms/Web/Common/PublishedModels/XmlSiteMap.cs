using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PublishedCache;
using Umbraco.Cms.Infrastructure.ModelsBuilder;

namespace Umbraco.Cms.Web.Common.PublishedModels
{
    [PublishedModel("xmlSiteMap")]
    public class XmlSiteMap : PublishedContentModel
    {
        [GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
        public const string ModelTypeAlias = "xmlSiteMap";

        [GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
        public const PublishedItemType ModelItemType = PublishedItemType.Content;

        private IPublishedValueFallback _publishedValueFallback;

        [GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
        [return: MaybeNull]
        public static IPublishedContentType GetModelContentType(IPublishedContentTypeCache contentTypeCache)
            => PublishedModelUtility.GetModelContentType(contentTypeCache, ModelItemType, ModelTypeAlias);

        [GeneratedCode("Umbraco.ModelsBuilder.Embedded", "9.3.1+3a269ed3293c8e22bd9a546f424402c0a491964f")]
        [return: MaybeNull]
        public static IPublishedPropertyType GetModelPropertyType<TValue>(IPublishedContentTypeCache contentTypeCache, Expression<Func<XmlSiteMap, TValue>> selector)
            => PublishedModelUtility.GetModelPropertyType(GetModelContentType(contentTypeCache), selector);

        public XmlSiteMap(IPublishedContent content, IPublishedValueFallback publishedValueFallback)
            : base(content, publishedValueFallback)
        {
            _publishedValueFallback = publishedValueFallback;
        }
    }
}
