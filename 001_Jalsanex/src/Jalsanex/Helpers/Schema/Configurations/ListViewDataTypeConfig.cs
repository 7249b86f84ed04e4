/*
 * Holds list view data type settings: page size, the properties shown as columns, sort field and
 * direction, layouts, icon, tab name and bulk action permissions. The file also defines the layout
 * and property shapes these settings use. Only the page size (50) and the layout Selected flag
 * have defaults here. The arrays, the strings and the permissions object start as null, and the
 * flags start as false.
 */
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Configurations;

public sealed class ListViewDataTypeConfig : DataTypeConfigBase
{
    public int PageSize { get; set; } = 50;
    public ListViewProperty[] IncludeProperties { get; set; }
    public bool ShowContentFirst { get; set; }
    public string OrderDirection { get; set; }
    public string OrderBy { get; set; }
    public bool UseInfiniteEditor { get; set; }
    public string Icon { get; set; }
    public ListViewLayout[] Layouts { get; set; }
    public string TabName { get; set; }
    public ListViewDefaults.BulkActionPermissions BulkActionPermissions { get; set; }
}

public class ListViewLayout
{
    public string Name { get; set; }
    public string Path { get; set; }
    public string CollectionView { get; set; }
    public string Icon { get; set; }
    /// <summary>
    /// Each layout is selected unless it is switched off.
    /// </summary>
    public bool Selected { get; set; } = true;
}

public class ListViewProperty
{
    public string Alias { get; set; }
    public string Header { get; set; }
    public string NameTemplate { get; set; }
    public bool IsSystem { get; set; }
}

public static class ListViewDefaults
{
    /// <summary>
    /// A new list view allows every bulk action, as the back office does.
    /// </summary>
    public sealed class BulkActionPermissions
    {
        public bool AllowBulkPublish { get; set; } = true;
        public bool AllowBulkUnpublish { get; set; } = true;
        public bool AllowBulkCopy { get; set; } = true;
        public bool AllowBulkMove { get; set; } = true;
        public bool AllowBulkDelete { get; set; } = true;
    }
}
