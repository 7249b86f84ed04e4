/*
 * Holds the inputs for one search: query items, index and content type filters, ordering, paging
 * and a web app service, with defaults set in the initializers.
 */
using System;
using System.Collections.Generic;
using Jalsanex.Models.Settings;
using Jalsanex.Services;
using Umbraco.Extensions;

namespace Jalsanex.Models.Search
{
    public sealed class QuickSearchRequest
    {
        public List<QsQueryItemBase> Querying { get; } = [];
        public string IndexName { get; set; } = "ExternalIndex";
        public string ContentTypeAlias { get; set; } = string.Empty;
        public IEnumerable<string> ContentTypeAliases { get; set; } = Array.Empty<string>();
        /// <summary>
        /// Page size defaults to 50, and Skip defaults to 0.
        /// </summary>
        public int Take { get; set; } = 50;
        public List<QsOrderBy> Ordering { get; } = [];
        /// <summary>
        /// Starts as null through the null-forgiving operator and stays null until assigned.
        /// </summary>
        public WebAppService WebAppSettings { get; set; } = null!;
        public int Skip { get; set; }
    }
}
