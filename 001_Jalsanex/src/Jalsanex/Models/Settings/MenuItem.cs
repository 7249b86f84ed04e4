/*
 * Builds one menu entry from a block element, with its title, link and hide flag, and expands a
 * picked submenu node into child items. It does this by recursing through the private constructor
 * while a shared set of node Ids tracks the submenus on the current path.
 */
using System.Collections.Generic;
using Jalsanex.Helpers;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex.Models.Settings;

public sealed class MenuItem : EntityBase
{
    public string Title { get; }
    public Umbraco.Cms.Core.Models.Link? Link { get; }
    public bool Hide { get; }
    public List<MenuItem> MenuItems { get; } = new List<MenuItem>();
    
    /// <summary>
    /// Each top-level item starts with an empty visited set, so separate menu items never affect
    /// each other.
    /// </summary>
    public MenuItem(IPublishedElement menuItem) : this(menuItem, new HashSet<int>())
    {
    }

    private MenuItem(IPublishedElement menuItem, HashSet<int> visited)
    {
        Title = menuItem.SafeValue("title", "");
        Link = menuItem.SafeValue<Link>("link", null);
        Hide = menuItem.IsTrue("hide");

        IPublishedContent? subchildrenPicker = menuItem.SafePickerValue("submenu");
        // With no submenu picked, the item has no children and the visited set is left untouched.
        if (subchildrenPicker is null) return;
        
        // A submenu that picks back to a node already on the current path is not expanded again.
        if (!visited.Add(subchildrenPicker.Id)) return;
        foreach(BlockListItem item in subchildrenPicker.SafeBlocklistValue("menuItems"))
        {
            MenuItems.Add(new MenuItem(item.Content, visited));
        }
        // Removing the Id once its children are built limits the check to the current path, so two
        // sibling items can both pick the same submenu node and each still gets it expanded.
        visited.Remove(subchildrenPicker.Id);
    }
}
