/*
 * Builds a custom Umbraco Examine index. It forwards its dependencies to UmbracoExamineIndex and
 * keeps the context factory. It then reads the LuceneDirectoryIndexOptions registered under its
 * own name and copies the validator's published-only setting onto the index. Construction fails
 * outright if no options are found for that name.
 */
using Examine;
using Examine.Lucene;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using Jalsanex.Core.Models;
using Umbraco.Cms.Core.Hosting;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Infrastructure.Examine;

namespace Jalsanex.Core.Composers
{
	public class PageIndex : UmbracoExamineIndex
	{
		private readonly IUmbracoContextFactory _umbracoContextFactory;

		public PageIndex(
			ILoggerFactory loggerFactory,
			string name,
			IOptionsMonitor<LuceneDirectoryIndexOptions> indexOptions,
			IHostingEnvironment hostingEnvironment,
			IRuntimeState runtimeState,
			IUmbracoContextFactory umbracoContextFactory)
			: base(
				  loggerFactory,
				  name,
				  indexOptions,
				  hostingEnvironment,
				  runtimeState
				)
		{
			var logger = loggerFactory.CreateLogger<PageIndex>();
			_umbracoContextFactory = umbracoContextFactory;

			var options = indexOptions.Get(name);
			// Fails at construction rather than running an index whose options could not be
			// resolved.
			if (options == null)
			{
				throw new InvalidOperationException($"No named {typeof(LuceneDirectoryIndexOptions)} options with name {name}");
			}

			// This can be used to supply a custom validator per index.
			if (options.Validator is IContentValueSetValidator contentValueSetValidator)
			{
				// Mirrors the content validator's setting. If the validator is missing or of
				// another type, PublishedValuesOnly keeps the base class default.
				PublishedValuesOnly = contentValueSetValidator.PublishedValuesOnly;
			}
		}
	}
}
