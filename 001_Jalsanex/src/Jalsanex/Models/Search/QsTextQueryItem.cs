/*
 * Text query item whose Value hides the base Value. QuickSearch reads this derived property.
 */
namespace Jalsanex.Models.Search;

public class QsTextQueryItem : QsQueryItemBase
{
    public new string Value { get; set; } = string.Empty;
}
