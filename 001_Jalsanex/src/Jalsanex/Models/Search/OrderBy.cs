/*
 * Describes one sort instruction for an Examine search: a field name, a direction and a sort type
 * given as a lowercase word, which SortableField turns into Examine's own SortableField.
 */
using Examine.Search;
using Umbraco.Cms.Core;

namespace Jalsanex.Models.Search;

public sealed class OrderBy
{
    public Direction Direction { get; set; }
    public string FieldName { get; set; } = string.Empty;
    public string SortType { get; set; } = "string";
    public SortableField SortableField
    {
        get
        {
            string fieldName = FieldName;
            // Matching is exact and case-sensitive, so "integer", "long", "float" and "double"
            // pick numeric sorting, while anything else, such as "Integer", "int" or an empty
            // string, falls back to String.
            SortType sortType = SortType switch
            {
                "integer" => global::Examine.Search.SortType.Int,
                "long" => global::Examine.Search.SortType.Long,
                "float" => global::Examine.Search.SortType.Float,
                "double" => global::Examine.Search.SortType.Double,
                _ => global::Examine.Search.SortType.String
            };
            return new SortableField(fieldName, sortType);
        }
    }
}
