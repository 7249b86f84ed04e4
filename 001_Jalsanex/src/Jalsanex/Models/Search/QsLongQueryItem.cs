/*
 * Query item that matches a long field for equality, or for inequality when Negate is set.
 */
namespace Jalsanex.Models.Search;

public class QsLongQueryItem : QsQueryItemBase
{
    public long Value { get; set; }
}
