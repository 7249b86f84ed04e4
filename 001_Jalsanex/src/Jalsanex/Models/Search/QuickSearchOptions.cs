/*
 * Holds the settings that QuickSearch reads: the Umbraco service, the index and content-type
 * fields, the paging values, and the lists of query items and sort keys.
 */
using Jalsanex.Models.Settings;
using Jalsanex.Services;
using Umbraco.Cms.Core;

namespace Jalsanex.Models.Search;

public sealed class QuickSearchOptions
{
    public WebAppService? WebAppSettings { get; set; }
    public string   IndexName             { get; set; } = Constants.UmbracoIndexes.ExternalIndexName;
    public string   Category              { get; set; } = "content";
    public string   ContentTypeAlias      { get; set; } = string.Empty;
    public IEnumerable<string> ContentTypeAliases { get; set; } = Array.Empty<string>();

    public int Skip { get; set; } = 0;
    /// <summary>
    /// Passed to QueryOptions as paging, so the defaults return the first 50 hits.
    /// </summary>
    public int Take { get; set; } = 50;
    
    /// <summary>
    /// Both lists can only be read, not replaced, so callers fill them by adding items.
    /// </summary>
    public List<QsQueryItemBase>   Querying { get; } = [];
    public List<QsOrderBy>  Ordering { get; } = [];
}
