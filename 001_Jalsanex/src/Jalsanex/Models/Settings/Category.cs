/*
 * Turns a category node into a name, segment list and slug, then derives a selector that always
 * starts with a letter.
 */
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Umbraco.Cms.Core.Models.PublishedContent;

namespace Jalsanex.Models.Settings;

public sealed class Category : CategoryBase
{
    public List<string> Segments { get; }

    public Category(IPublishedContent? category)
    {
        Name = category?.Name ?? string.Empty;
        Segments = category.SafeValue<string[]?>("segments", null)?.ToList() ?? new();
        Slug = Name.MakeSlug();

        SetSelector();
    }
}

public class CategoryBase
{
    protected void SetSelector()
    {
        // An empty slug or one not starting with a letter gets an x prefix, so "3d-print" becomes
        // "x3d-print".
        Selector = ((Slug.Length > 0 && char.IsLetter(Slug[0])) ? Slug : "x" + Slug);
    }

    public string Name { get; set; } = string.Empty;
    public string Slug { get; set; } = string.Empty;
    public string Selector { get; set; } = string.Empty;
}
