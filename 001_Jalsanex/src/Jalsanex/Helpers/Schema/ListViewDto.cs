/*
 * Plain mutable shapes describing a list view's settings: ListViewDto holds the tab, paging,
 * ordering and editor flags, and nests one BulkActionPermissionsDto plus lists of
 * IncludePropertyDto columns and LayoutDto entries.
 */
using System.Collections.Generic;
using System.Text.Json;
using Umbraco.Cms.Core;

namespace Jalsanex.Helpers.Schema;

public sealed class BulkActionPermissionsDto
{
    public bool AllowBulkCopy { get; set; }
    public bool AllowBulkDelete { get; set; }
    public bool AllowBulkMove { get; set; }
    public bool AllowBulkPublish { get; set; }
    public bool AllowBulkUnpublish { get; set; }
}

public sealed class IncludePropertyDto
{
    public bool IsSystem { get; set; }
    public string Alias { get; set; } = string.Empty;
    public string Header { get; set; } = string.Empty;
    /// <summary>
    /// NameTemplate has no initializer, so unlike Alias and Header it is null until set.
    /// </summary>
    public string NameTemplate { get; set; }
}

public sealed class ListViewDto
{
    public string TabName { get; set; } = string.Empty;
    public string Icon { get; set; } = string.Empty;
    public BulkActionPermissionsDto BulkActionPermissions { get; set; } = new();
    /// <summary>
    /// PageSize defaults to zero, and no range is enforced here.
    /// </summary>
    public int PageSize { get; set; }
    public string OrderBy { get; set; } = string.Empty;
    /// <summary>
    /// OrderDirection defaults to "desc" while OrderBy starts empty.
    /// </summary>
    public string OrderDirection { get; set; } = "desc";
    public bool ShowContentFirst { get; set; }
    public bool UseInfiniteEditor { get; set; }
    public List<IncludePropertyDto> IncludeProperties { get; set; } = new();
    public List<LayoutDto> Layouts { get; set; } = new();
}

public sealed class LayoutDto
{
    public string Name { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    /// <summary>
    /// CollectionView is the only nullable layout field and starts null.
    /// </summary>
    public string? CollectionView { get; set; }
    public string Icon { get; set; } = string.Empty;
    public bool IsSystem { get; set; }
    public bool Selected { get; set; }
}
