/*
 * Builds one CategoryGroup per child of the given content node, leaving Groups empty when the node
 * is null.
 */
using Jalsanex.Extensions;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex.Models.Settings;

public sealed class Categories : EntityBase
{
    public List<CategoryGroup> Groups { get; } = [];

    public Categories(IPublishedContent? content)
    {
        foreach (var group in content?.Children() ?? [])
        {
            Groups.Add(new(group));
        }
    }
}
