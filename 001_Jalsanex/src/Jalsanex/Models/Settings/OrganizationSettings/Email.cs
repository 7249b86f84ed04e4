/*
 * Reads one e-mail entry from a block: a title, the address and whether it is marked as primary,
 * each read through SafeValue with an empty or false fallback.
 */
using Jalsanex.Helpers;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex.Models.Settings.OrganizationSettings;

public sealed class Email : EntityBase
{
    public BlockListItem EmailBlock { get; }
    public string Title { get; }
    public string EmailAddress { get; }
    public bool PrimaryEmailAddress { get; }
    
    public Email(BlockListItem emailBlock)
    {
        EmailBlock = emailBlock;
        Title = EmailBlock.Content.SafeValue("title", "");
        PrimaryEmailAddress = EmailBlock.Content.SafeValue("primaryEmailAddress", false);
        EmailAddress = EmailBlock.Content.SafeValue("emailAddress", "");
    }
}
