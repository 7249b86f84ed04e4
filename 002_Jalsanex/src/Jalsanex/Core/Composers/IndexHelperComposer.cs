/*
 * Registers a Lucene-backed Examine index called "PageIndex", built by PageIndex, with
 * ConfigurationEnabledDirectoryFactory supplying its storage directory. Umbraco finds IComposer
 * types at startup and runs Compose before the index is built. The field definitions set how each
 * stored field is analysed. The three date fields are typed DateTime so they can be range-queried
 * and sorted as dates. Every other field, including __Key and path, is full text and tokenised for
 * searching.
 */
using Examine;
using Microsoft.Extensions.DependencyInjection;
using Jalsanex.Core.Controllers;
using Umbraco.Cms.Core.Composing;
using Umbraco.Cms.Core.DependencyInjection;
using Umbraco.Cms.Infrastructure.Examine;
using Umbraco.Extensions;

namespace Jalsanex.Core.Composers
{
	public class IndexHelperComposer : IComposer
	{
		public void Compose(IUmbracoBuilder builder)
		{
			// The name string is also the key PageIndex passes to indexOptions.Get, so renaming it
			// here without renaming the matching options would make that constructor throw.
			builder.Services.AddExamineLuceneIndex<PageIndex, ConfigurationEnabledDirectoryFactory>("PageIndex",
				new FieldDefinitionCollection(
					new FieldDefinition("__Key", FieldDefinitionTypes.FullText),
					new FieldDefinition("nodeName", FieldDefinitionTypes.FullText),
					new FieldDefinition("createDate", FieldDefinitionTypes.DateTime),
					new FieldDefinition("lastDate", FieldDefinitionTypes.DateTime),
					new FieldDefinition("publishDate", FieldDefinitionTypes.DateTime),
					new FieldDefinition("contentBlocks", FieldDefinitionTypes.FullText),
					new FieldDefinition("showInCollections", FieldDefinitionTypes.FullText),
					new FieldDefinition("listTitle", FieldDefinitionTypes.FullText),
					new FieldDefinition("listExcerpt", FieldDefinitionTypes.FullText),
					new FieldDefinition("metaTitle", FieldDefinitionTypes.FullText),
					new FieldDefinition("metaDescription", FieldDefinitionTypes.FullText),
					new FieldDefinition("metaKeywords", FieldDefinitionTypes.FullText),
					new FieldDefinition("ogPageTitle", FieldDefinitionTypes.FullText),
					new FieldDefinition("ogDescription", FieldDefinitionTypes.FullText),
					new FieldDefinition("ogKeywords", FieldDefinitionTypes.FullText),
					new FieldDefinition("tags", FieldDefinitionTypes.FullText),
					new FieldDefinition("path", FieldDefinitionTypes.FullText)
				)
			);
		}
	}
}
