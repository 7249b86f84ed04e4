/*
 * Holds the settings for one content search: which index and category to query, optional ancestor,
 * parent and content-type constraints in single and list form, and an optional sort.
 */
using System.Collections.Generic;
using Jalsanex.Services;

namespace Jalsanex.Models.Search;

public sealed class SearchOptions
{
	public GlobalStateService GlobalStateService { get; set; } = null!;
	public string IndexName { get; set; } = "ExternalIndex";
	public string Category { get; set; } = "content";
	public int AncestorId { get; set; } = -1;
	public int ParentId { get; set; } = -1;
	public string ContentTypeAlias { get; set; } = string.Empty;
	public List<string> ContentTypeAliases { get; set; } = new List<string>();
	public List<int> ParentIds { get; set; } = new List<int>();
	public List<int> AncestorIds { get; set; } = new List<int>();
	/// <summary>
	/// Left null unless a sort has been chosen.
	/// </summary>
	public OrderBy? OrderBy { get; set; }
}
