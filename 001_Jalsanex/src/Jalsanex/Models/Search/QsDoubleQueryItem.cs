/*
 * Query item that matches a double field for equality, or for inequality when Negate is set.
 */
namespace Jalsanex.Models.Search;

public class QsDoubleQueryItem : QsQueryItemBase
{
    public double Value { get; set; }
}
