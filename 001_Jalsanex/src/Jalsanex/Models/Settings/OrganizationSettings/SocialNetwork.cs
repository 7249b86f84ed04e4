/*
 * Reads one social network entry from a block: the network name, account and site names, and the
 * API key, secret and bearer token, each kept as a plain string. Every value is read through
 * SafeValue with an empty-string fallback, and the source block is kept on the object.
 */
using Jalsanex.Helpers;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex.Models.Settings.OrganizationSettings;

public sealed class SocialNetwork : EntityBase
{
    public BlockListItem SocialNetworkBlock { get; }
    public string SocialNetworkName { get; }
    public string AccountName { get; }
    public string SiteName { get; }
    public string ApiKey { get; }
    public string ApiSecret { get; }
    public string ApiBearerToken { get; }

    public SocialNetwork(BlockListItem socialNetworkBlock)
    {
        SocialNetworkBlock = socialNetworkBlock;
        SocialNetworkName = SocialNetworkBlock.Content.SafeValue("socialNetwork", "");
        AccountName = SocialNetworkBlock.Content.SafeValue("accountName", "");
        SiteName = SocialNetworkBlock.Content.SafeValue("siteName", "");
        ApiKey = SocialNetworkBlock.Content.SafeValue("apiKey", "");
        ApiSecret = SocialNetworkBlock.Content.SafeValue("apiSecret", "");
        ApiBearerToken = SocialNetworkBlock.Content.SafeValue("apiBearerToken", "");
    }
}
