/*
 * Builds a tree of categories from published content, where a group node becomes a CategoryGroup
 * and each of its children becomes either a nested group or a leaf Category.
 */
using System;
using System.Collections.Generic;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex.Models.Settings;

public sealed class CategoryGroup : CategoryBase
{
    public List<CategoryBase> CategoryItems { get; } = new List<CategoryBase>();
    
    public CategoryGroup(IPublishedContent group)
    {
        // A null group yields an empty Name and slug and no children, because the null checks here
        // and below fall back to empty values.
        Name = group?.Name ?? string.Empty;
        Slug = Name.MakeSlug();
        SetSelector();

        IEnumerable<IPublishedContent> groupChildren = group?.Children() ?? [];
        
        foreach(IPublishedContent child in groupChildren)
        {
            // The alias check ignores case, and any child that is not a category group, whatever
            // its type, becomes a Category.
            if (child.ContentType.Alias.Equals(Identifiers.CategoryGroup.Alias, StringComparison.OrdinalIgnoreCase))
            {
                // Recursing through the constructor builds nested groups to any depth, following
                // the content tree.
                CategoryItems.Add(new CategoryGroup(child));
            }
            else
            {
                CategoryItems.Add(new Category(child));
            }
        }
    }
}
