/*
 * Query item that matches an int field for equality, or for inequality when Negate is set.
 */
namespace Jalsanex.Models.Search;

public class QsIntQueryItem : QsQueryItemBase
{
    public int Value { get; set; }
}
