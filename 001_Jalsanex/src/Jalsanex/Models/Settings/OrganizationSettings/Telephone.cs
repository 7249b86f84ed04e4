/*
 * Reads one telephone entry from a block: a title, the number and whether it is marked as primary,
 * each through SafeValue with an empty or false fallback. The source block is kept alongside the
 * values.
 */
using Jalsanex.Helpers;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex.Models.Settings.OrganizationSettings;

public sealed class Telephone : EntityBase
{
    public BlockListItem TelephoneBlock { get; }
    public string Title { get; }
    public string TelephoneNumber { get; }
    public bool PrimaryTelephoneNumber { get; }
    
    public Telephone(BlockListItem telephoneBlock)
    {
        TelephoneBlock = telephoneBlock;
        Title = TelephoneBlock.Content.SafeValue("title", "");
        PrimaryTelephoneNumber = TelephoneBlock.Content.SafeValue("primaryTelephoneNumber", false);
        TelephoneNumber = TelephoneBlock.Content.SafeValue("telephoneNumber", "");
    }
}
