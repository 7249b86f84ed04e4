/*
 * Pairs one Examine hit with the published content loaded for its Id. Either property can be null.
 */
using Examine;
using Jalsanex.Models.Settings;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PublishedCache;

namespace Jalsanex.Models.Search;

public sealed class QuickSearchResult
{
    public QuickSearchResult()
    {
        
    }

    public IPublishedContent? PubContent { get; set; }
    public ISearchResult?      Result { get; set; }
}
