/*
 * Base query item holding the field name and negate flag. Plain instances add no query clause.
 */
namespace Jalsanex.Models.Search;

public class QsQueryItemBase
{
    public bool Negate { get; set; }
    public string FieldName { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
}
