/*
 * Turns a published menu node into a named list of MenuItem objects, one per block in its
 * "menuItems" block list, kept in the editor's order.
 */
using System.Collections.Generic;
using Jalsanex.Helpers;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex.Models.Settings;

public sealed class Menu : EntityBase
{
    public string Name { get; }
    public List<MenuItem> MenuItems { get; } = new List<MenuItem>();
    
    public Menu(IPublishedContent content)
    {
        Name = content?.Name ??  string.Empty;

        foreach(BlockListItem item in content.SafeBlocklistValue("menuItems"))
        {
            // Each MenuItem reads its own content and builds any submenu beneath it.
            MenuItems.Add(new MenuItem(item.Content));
        }
    }
}
