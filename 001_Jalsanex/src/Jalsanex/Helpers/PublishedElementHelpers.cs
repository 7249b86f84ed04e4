using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Extensions;

namespace Jalsanex.Helpers;

/// <summary>
/// Extension helpers that read CMS element properties without throwing on a null element, empty
/// alias or missing property, and return a caller-supplied default in those cases.
/// </summary>
public static class PublishedElementHelpers
{
    /// <summary>
    /// Checks if a property exists on the element and whether it has a value that is set to 'true'
    /// </summary>
    /// <param name="pubElement">The element</param>
    public static bool IsTrue(this IPublishedElement? pubElement, string propertyAlias, bool defaultValue = false)
    {
        if (pubElement == null || string.IsNullOrEmpty(propertyAlias))
        {
            return defaultValue;
        }

        // Both checks are needed: a property can exist on the element type yet hold no value, and
        // then the default is returned rather than false.
        if (pubElement.HasProperty(propertyAlias) && pubElement.HasValue(propertyAlias))
        {
            return pubElement.Value<bool>(propertyAlias);
        }

        return defaultValue;
    }
    
    /// <summary>
    /// Checks if a property exists on the element and whether it has a value that is set to 'false'
    /// </summary>
    /// <param name="pubElement">The element</param>
    public static bool IsFalse(this IPublishedElement? pubElement, string propertyAlias, bool defaultValue = true)
    {
        if (pubElement == null || string.IsNullOrEmpty(propertyAlias))
        {
            return defaultValue;
        }

        if (pubElement.HasProperty(propertyAlias) && pubElement.HasValue(propertyAlias))
        {
            // Inverts the stored value only when one is set; an unset property returns
            // defaultValue, which is true unless given, so IsFalse is not simply !IsTrue.
            return !pubElement.Value<bool>(propertyAlias);
        }

        return defaultValue;
    }

    /// <summary>
    /// Checks whether the element has a property by the given alias and that it is not empty
    /// </summary>
    public static bool PropValueAvailable(this IPublishedElement? pubElement, string propertyAlias)
    {
        if (pubElement == null || string.IsNullOrEmpty(propertyAlias))
        {
            return false;
        }

        if (pubElement.HasProperty(propertyAlias) && pubElement.HasValue(propertyAlias))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Attempts to return the property value as <typeparamref name="T"/> and returns a default value if the
    /// element or property is null.
    /// </summary>
    /// <typeparam name="T">
    /// Will attempt to convert the property value to this type
    /// </typeparam>
    public static T? SafeValue<T>(this IPublishedElement? pubElement, string propertyAlias, T? defaultValue = default)
    {
        // Only a missing property short-circuits here; a present but empty property still goes
        // through Value with the ToDefaultValue fallback.
        if (pubElement == null || string.IsNullOrEmpty(propertyAlias) || !pubElement.HasProperty(propertyAlias))
        {
            return defaultValue;
        }

        // currently 'value()' doesn't return default value on NULL, so this returns that defaultValue
        var val = pubElement.Value(propertyAlias, null, null, Fallback.ToDefaultValue, defaultValue);
        return val;
    }

    /// <summary>
    /// The trailing ?? covers a null result from the generic overload, so a null stored value still
    /// yields defaultValue.
    /// </summary>
    public static string? SafeValue(this IPublishedElement? pubElement, string propertyAlias,
        string? defaultValue = "") => SafeValue<string>(pubElement, propertyAlias, defaultValue) ?? defaultValue;

    public static IEnumerable<BlockListItem> SafeBlocklistValue(this IPublishedElement? pubElement,
        string propertyAlias)
    {
        if (pubElement == null || string.IsNullOrEmpty(propertyAlias) || !pubElement.HasProperty(propertyAlias))
        {
            return [];
        }

        // fallback doesn't work on NULL, if this is the case it will return `Array.Empty` so doing additional null check here to
        // cover that
        return pubElement.Value<IEnumerable<BlockListItem>>(propertyAlias, null, null,  Fallback.ToDefaultValue, []) ?? [];
    }

    public static MediaWithCrops? SafeMediaWithCropsValue(this IPublishedElement? pubElement, string propertyAlias)
    {
        if (pubElement == null || string.IsNullOrEmpty(propertyAlias) || !pubElement.HasProperty(propertyAlias))
        {
            return null;
        }

        // Conversion failures are swallowed and reported as null, so a caller cannot tell a bad
        // value from a missing one.
        try
        {
            return pubElement.Value<MediaWithCrops?>(propertyAlias, null, null, Fallback.ToDefaultValue, null);
        }
        catch
        {
            return null;
        }
    }
    
    public static IEnumerable<MediaWithCrops> SafeMultipleMediaWithCropsValue(this IPublishedElement? pubElement, string propertyAlias)
    {
        if (pubElement == null || string.IsNullOrEmpty(propertyAlias) || !pubElement.HasProperty(propertyAlias))
        {
            return [];
        }

 
        // Any exception yields an empty sequence, the same result as an unset property.
        try
        {
            return pubElement.Value<IEnumerable<MediaWithCrops>>(propertyAlias, null, null,  Fallback.ToDefaultValue, []) ?? [];
        }
        catch
        {
            return [];
        }
    }

    public static IPublishedContent? SafePickerValue(this IPublishedElement? pubElement, string propertyAlias)
    {
        if (pubElement == null || string.IsNullOrEmpty(propertyAlias) || !pubElement.HasProperty(propertyAlias))
        {
            return null;
        }

        try
        {
            // Returns null both for an unset picker and for a conversion error.
            return pubElement.Value<IPublishedContent?>(propertyAlias, null, null,  Fallback.ToDefaultValue, null);
        }
        catch
        {
            return null;
        }
    }
    
    public static IEnumerable<IPublishedContent> SafeMultiplePickerValue(this IPublishedElement? pubElement, string propertyAlias)
    {
        if (pubElement == null || string.IsNullOrEmpty(propertyAlias) || !pubElement.HasProperty(propertyAlias))
        {
            return [];
        }

        try
        {
            return pubElement.Value<IEnumerable<IPublishedContent>>(propertyAlias, null, null,  Fallback.ToDefaultValue, []) ?? [];
        }
        catch
        {
            return [];
        }
    }

    public static string? SafeMediaPickerItemUrl(this IPublishedElement? pubElement, string propertyAlias, int width = 0,
        int quality = 0, string? defaultValue = "")
    {
        if (pubElement == null || string.IsNullOrEmpty(propertyAlias) || !pubElement.HasProperty(propertyAlias))
        {
            return defaultValue;
        }

        // These repeat the earlier HasProperty check; only HasValue adds a new condition,
        // rejecting properties that exist but are empty.
        var hasProp = pubElement.HasProperty(propertyAlias);
        var hasValue = pubElement.HasValue(propertyAlias);
        if (!hasProp || !hasValue)
        {
            return defaultValue;
        }

        var url = defaultValue;
        // try and get it first from media with crops (this works for images uploaded to the media section)
        var mediaPickerValue = pubElement.Value<MediaWithCrops?>(propertyAlias, null, null, Fallback.ToDefaultValue, null);
        if (mediaPickerValue != null)
        {
            // this will return the relative image from the media section
            url = mediaPickerValue.LocalCrops.Src;
        }
        else
        {
            // if that doesn't work try for the image cropper value (this works for images uploaded to content sections)
            var imageCropperValue = pubElement.Value<ImageCropperValue?>(propertyAlias, null, null, Fallback.ToDefaultValue, null);
            if (imageCropperValue != null)
            {
                // this will return the relative image from the content section
                url = imageCropperValue.Src;
            }
        }

        if (string.IsNullOrEmpty(url))
        {
            return defaultValue;
        }

        // With neither size nor quality set, the URL is returned unchanged. For example, width 800
        // and quality 70 on "/m/a.jpg" give "/m/a.jpg?width=800&quality=70".
        if (width <= 0 && quality <= 0)
        {
            return url;
        }

        if (width > 0)
        {
            // Uses & when the source already carries a query string, so existing parameters are
            // kept.
            url += url.Contains('?') ? '&' : '?';
            url += "width=" + width;
        }

        if (quality <= 0)
        {
            return url;
        }

        url += url.Contains('?') ? '&' : '?';
        url += "quality=" + quality;
        return url;
    }
    
    /// <summary>
    /// Out values start at the defaults and stay there if the property is missing, unset or fails
    /// to convert.
    /// </summary>
    public static void GetLinkProps(this IPublishedElement? pubElement, string propertyAlias, out string? url, out string? target, out string? title,
        string? defaultUrl = "#", string? defaultTarget = "_self", string? defaultTitle = "")
    {
        url = defaultUrl;
        target = defaultTarget;
        title = defaultTitle;
        
        if (pubElement == null || string.IsNullOrEmpty(propertyAlias) || !pubElement.HasProperty(propertyAlias))
        {
            return;
        }
        
        try
        {
            var value = pubElement.Value<Umbraco.Cms.Core.Models.Link?>(propertyAlias, null, null, Fallback.ToDefaultValue, null);
            var link = value;
            
            if (link == null) return;
            
            // Once a link is found, null parts become empty strings, not the defaults, so an unset
            // target yields "" rather than "_self".
            url =  link.Url ?? string.Empty;
            target = link.Target ?? string.Empty;
            title = link.Name ?? string.Empty;
        }
        catch
        {
            // ignored
        }
    }
}
