/*
 * Sets a content validator on the Lucene index named "ExternalIndex" and leaves every other named
 * index unchanged.
 */
using System;
using Examine;
using Examine.Lucene;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Infrastructure.Examine;
using Umbraco.Cms.Core.Scoping;
using Microsoft.Extensions.Options;

namespace Jalsanex.Core.Helpers
{
    [Obsolete("Obsolete")]
    public class ConfigureExternalIndexOptions : IConfigureNamedOptions<LuceneDirectoryIndexOptions>
    {
        private readonly IPublicAccessService _publicAccessService;
        private readonly IScopeProvider _scopeProvider;

        /// <summary>
        /// Both services are kept only to pass into the validator built in Configure.
        /// </summary>
        public ConfigureExternalIndexOptions(
            IPublicAccessService publicAccessService, IScopeProvider scopeProvider)
        {
            _publicAccessService = publicAccessService;
            _scopeProvider = scopeProvider;
        }
        public void Configure(string? name, LuceneDirectoryIndexOptions options)
        {
            if (name?.Equals("ExternalIndex") == true)
            {
                // The arguments true and false restrict the index to published, unprotected items; the
                // public access service and scope provider are needed to check protection.
                options.Validator = new ContentValueSetValidator(true, false, _publicAccessService, _scopeProvider);
            }
        }
        /// <summary>
        /// The unnamed overload forwards the default options name, which does not match
        /// "ExternalIndex", so this path leaves the options unchanged.
        /// </summary>
        public void Configure(LuceneDirectoryIndexOptions options) => Configure(Options.DefaultName, options);
    }
}
