/*
 * Describes one sort key for a quick search and turns it into an Examine SortableField by mapping
 * its own sort-type enum onto Examine's SortType.
 */
using Examine.Search;
using Umbraco.Cms.Core;

namespace Jalsanex.Models.Search;

public sealed class QsOrderBy
{
    public enum OrderSortType
    {
        String = 0,
        Integer = 1,
        Long = 2,
        Float = 3,
        Double = 4,
    }

    public OrderSortType SortType { get; set; }
    /// <summary>
    /// In QuickSearch, Ascending sorts ascending and any other value sorts descending.
    /// </summary>
    public Direction Direction { get; set; }
    public string FieldName { get; set; } = string.Empty;
    
    /// <summary>
    /// Builds a new SortableField on every read. For example, Long maps to SortType.Long, while
    /// String and any value not listed fall through to string sorting.
    /// </summary>
    public SortableField SortableField
    {
        get {
            string   fieldName = FieldName;
            SortType sortType;
            switch (SortType)
            {
                case OrderSortType.Integer:
                    sortType = Examine.Search.SortType.Int;
                    break;
                case OrderSortType.Long:
                    sortType = Examine.Search.SortType.Long;
                    break;
                case OrderSortType.Float:
                    sortType = Examine.Search.SortType.Float;
                    break;
                case OrderSortType.Double:
                    sortType = Examine.Search.SortType.Double;
                    break;
                default:
                    sortType = Examine.Search.SortType.String;
                    break;
            }

            return new SortableField(fieldName, sortType);
        }
    }
}
