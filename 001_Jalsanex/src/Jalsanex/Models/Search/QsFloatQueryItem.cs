/*
 * Query item that matches a float field for equality, or for inequality when Negate is set.
 */
namespace Jalsanex.Models.Search;

public class QsFloatQueryItem : QsQueryItemBase
{
    public float Value { get; set; }
}
