/*
 * Extension methods on IPublishedContent that read Umbraco property values and fall back to a
 * caller-supplied default instead of failing. The methods read boolean flags, test whether a value
 * is present, fetch typed values, and build media URLs with optional width and quality query
 * parameters. Most typed readers funnel into the private SafeValueBase, which guards null input,
 * catches any exception from conversion and coalesces a null result to the default. The Ancestor
 * variants pass an ancestor fallback so a value set on a parent node is inherited. The class keeps
 * no state.
 */
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Extensions;

namespace Jalsanex.Helpers;

public static class PublishedContentHelpers
{
    /// <summary>
    /// Always builds a "document" Udi from the node's Key, whatever kind of content is passed; null
    /// content yields null.
    /// </summary>
    public static Umbraco.Cms.Core.Udi GetUdi(this IPublishedContent pubContent)
    {
        if (pubContent is not null)
        {
            return Udi.Create("document", pubContent.Key);
        }

        return null;
    }
    
    /// <summary>
    /// Returns defaultValue when content is null, the alias is empty, the property is absent or
    /// holds no value; only a present value is converted to bool. Example: a node without the
    /// alias, called with the defaults, returns false.
    /// </summary>
    public static bool IsTrue(this IPublishedContent pubContent, string propertyAlias, bool defaultValue = false)
    {
        if (pubContent is null || string.IsNullOrEmpty(propertyAlias))
        {
            return defaultValue;
        }

        // Check if the property exists first
        bool propertyExists = pubContent.HasProperty(propertyAlias);
        if (!propertyExists)
        {
            return defaultValue;
        }

        // Check if property has a value
        bool hasValue = pubContent.HasValue(propertyAlias);
        if (!hasValue)
        {
            return defaultValue;
        }

        return pubContent.Value<bool>(propertyAlias);
    }
    
    /// <summary>
    /// Mirror of IsTrue with the stored value negated and a default of true. Example: stored true
    /// gives false, while an absent or empty property gives true.
    /// </summary>
    public static bool IsFalse(this IPublishedContent pubContent, string propertyAlias, bool defaultValue = true)
    {
        if (pubContent is null || string.IsNullOrEmpty(propertyAlias))
        {
            return defaultValue;
        }

        // Check if the property exists first
        bool propertyExists = pubContent.HasProperty(propertyAlias);
        if (!propertyExists)
        {
            return defaultValue;
        }

        // Check if property has a value
        bool hasValue = pubContent.HasValue(propertyAlias);
        if (!hasValue)
        {
            return defaultValue;
        }

        return !pubContent.Value<bool>(propertyAlias);
    }
    
    /// <summary>
    /// Looks only at this node, with no fallback; both the property and a value must exist to
    /// return true.
    /// </summary>
    public static bool PropValueAvailable(this IPublishedContent pubContent, string propertyAlias)
    {
        if (pubContent is null || string.IsNullOrEmpty(propertyAlias))
        {
            return false;
        }

        // Check if the property exists first
        bool propertyExists = pubContent.HasProperty(propertyAlias);
        if (propertyExists)
        {
            // Check if property has a value
            bool hasValue = pubContent.HasValue(propertyAlias);
            if (hasValue)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses HasValue with an ancestor fallback and skips the HasProperty check, so a node lacking
    /// the property can still report true when an ancestor holds a value.
    /// </summary>
    public static bool AncestorPropValueAvailable(this IPublishedContent pubContent, string propertyAlias)
    {
        if (pubContent is null || string.IsNullOrEmpty(propertyAlias))
        {
            return false;
        }

        // Check if the property exists first
        bool propertyExists = pubContent.HasValue(propertyAlias, fallback: Fallback.ToAncestors);
        if (propertyExists)
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Shared core for the typed readers: defaultValue goes to Umbraco's Value call so the chosen
    /// fallback can return it. Callers that omit fallback pass default(Fallback).
    /// </summary>
    private static T? SafeValueBase<T>(this IPublishedContent pubContent, string propertyAlias, T? defaultValue = default, Fallback fallback = default)
    {
        if (pubContent is null || string.IsNullOrEmpty(propertyAlias))
        {
            return defaultValue;
        }

        T? result;
        try
        {
            result = pubContent.Value<T>(propertyAlias, fallback: fallback, defaultValue: defaultValue);
            // Covers a null result from Value so the caller receives its own default rather than
            // null.
            result ??= defaultValue;
        }
        catch
        {
            // If conversion fails, return the default value
            result = defaultValue;
        }

        return result;
    }

    /// <summary>
    /// A non-null node without the property short-circuits to defaultValue without calling Value; a
    /// null node passes through to SafeValueBase, which also returns defaultValue.
    /// </summary>
    public static T? SafeValue<T>(this IPublishedContent pubContent, string propertyAlias, T? defaultValue = default)
        => pubContent is not null && !pubContent.HasProperty(propertyAlias)
            ? defaultValue
            : SafeValueBase<T?>(pubContent, propertyAlias, defaultValue, Fallback.ToDefaultValue);

    /// <summary>
    /// String overload whose default is the empty string; the trailing coalesce substitutes
    /// defaultValue for a null result.
    /// </summary>
    public static string SafeValue(this IPublishedContent pubContent, string propertyAlias, string defaultValue = "")
        => SafeValue<string>(pubContent, propertyAlias, defaultValue) ?? defaultValue;
    
    /// <summary>
    /// Every path yields a collection, never null: an absent property, a failed read and a null
    /// result all become an empty sequence.
    /// </summary>
    public static IEnumerable<BlockListItem> SafeBlocklistValue(this IPublishedContent pubContent, string propertyAlias) =>
        pubContent is not null && !pubContent.HasProperty(propertyAlias)
            ? []
            : SafeValueBase<IEnumerable<BlockListItem>?>(pubContent, propertyAlias, [], Fallback.ToDefaultValue) ?? [];
    
    /// <summary>
    /// Returns null when the property is absent or the value cannot be read as MediaWithCrops.
    /// </summary>
    public static MediaWithCrops? SafeMediaWithCropsValue(this IPublishedContent pubContent, string propertyAlias) =>
        pubContent is not null && !pubContent.HasProperty(propertyAlias)
            ? null
            : SafeValueBase<MediaWithCrops>(pubContent, propertyAlias, null, Fallback.ToDefaultValue) ?? null;

    public static IEnumerable<MediaWithCrops> SafeMultipleMediaWithCropsValue(this IPublishedContent pubContent, string propertyAlias) =>
        pubContent is not null && !pubContent.HasProperty(propertyAlias)
            ? []
            : SafeValueBase<IEnumerable<MediaWithCrops>>(pubContent, propertyAlias, [], Fallback.ToDefaultValue) ?? [];

    public static IPublishedContent? SafePickerValue(this IPublishedContent pubContent, string propertyAlias) =>
        pubContent is not null && !pubContent.HasProperty(propertyAlias)
            ? null
            : SafeValueBase<IPublishedContent>(pubContent, propertyAlias, null, Fallback.ToDefaultValue) ?? null;

    /// <summary>
    /// Unlike the sibling readers, this one tests null content and an empty alias itself before
    /// calling HasProperty.
    /// </summary>
    public static IEnumerable<IPublishedContent> SafeMultiplePickerValue(this IPublishedContent pubContent, string propertyAlias)
    {
        return pubContent is null || string.IsNullOrEmpty(propertyAlias) || !pubContent.HasProperty(propertyAlias)
            ? []
            : SafeValueBase<IEnumerable<IPublishedContent>>(pubContent, propertyAlias, Array.Empty<IPublishedContent>(), Fallback.ToDefaultValue) ?? Array.Empty<IPublishedContent>();
    }

    /// <summary>
    /// Accepts either a media picker value (MediaWithCrops) or an image cropper value
    /// (ImageCropperValue), reading without a fallback, then appends resize parameters. Example:
    /// src "/media/a.jpg", width 800, quality 70 gives "/media/a.jpg?width=800&amp;quality=70".
    /// </summary>
    public static string SafeMediaPickerItemUrl(this IPublishedContent pubContent, string propertyAlias, int width = 0, int quality = 0, string defaultValue = "")
    {
        if (pubContent is null || string.IsNullOrEmpty(propertyAlias) || !pubContent.HasProperty(propertyAlias))
        {
            return defaultValue;
        }

        // Check if the property exists first
        bool propertyExists = pubContent.HasProperty(propertyAlias);
        // A property with no value falls through to defaultValue.
        bool hasValue = pubContent.HasValue(propertyAlias);

        if (propertyExists && hasValue)
        {
            string mpUrl = defaultValue;

            // A value of the other type comes back as null here, by conversion or via the caught
            // exception, which leads to the ImageCropperValue attempt.
            MediaWithCrops? mpObj = pubContent.SafeValueBase<MediaWithCrops>(propertyAlias);
            if (mpObj is not null)
            {
                mpUrl = mpObj.LocalCrops.Src;
            }
            else
            {
                ImageCropperValue? mpCObj = pubContent.SafeValueBase<ImageCropperValue>(propertyAlias);
                if (mpCObj is not null)
                {
                    mpUrl = mpCObj.Src;
                }
            }

            if (!string.IsNullOrEmpty(mpUrl))
            {
                // Zero or negative width and quality mean no resizing, so the raw src is returned
                // unchanged.
                if (width <= 0 && quality <= 0)
                {
                    return mpUrl;
                }

                if (width > 0)
                {
                    // The separator depends on whether a '?' already exists. If src already
                    // carries "?x=1", width is joined with '&', and quality always follows with
                    // '&' once width has been added.
                    mpUrl += mpUrl.Contains('?') ? "&" : "?";
                    mpUrl += $"width={width}";
                }

                if (quality > 0)
                {
                    mpUrl += mpUrl.Contains('?') ? "&" : "?";
                    mpUrl += $"quality={quality}";
                }

                return mpUrl;
            }

            return defaultValue;
        }

        return defaultValue;
    }
    
    
    /// <summary>
    /// Looks on the node, then its ancestors, and finally returns defaultValue. There is no
    /// HasProperty guard, so a node without the property still inherits from a parent.
    /// </summary>
    public static T? AncestorSafeValue<T>(this IPublishedContent pubContent, string propertyAlias, T? defaultValue = default)
    {
            return SafeValueBase(pubContent, propertyAlias, defaultValue, Fallback.To(Fallback.Ancestors, Fallback.DefaultValue)) ?? defaultValue;
    }

    public static string AncestorSafeValue(this IPublishedContent pubContent, string propertyAlias, string defaultValue = "")
        => AncestorSafeValue<string>(pubContent, propertyAlias, defaultValue) ?? defaultValue;
    
    /// <summary>
    /// Ancestor-aware block list read that always yields a collection, empty when nothing is found.
    /// </summary>
    public static IEnumerable<BlockListItem> AncestorSafeBlocklistValue(this IPublishedContent pubContent, string propertyAlias) =>
        SafeValueBase<IEnumerable<BlockListItem>?>(pubContent, propertyAlias, [], Fallback.To(Fallback.Ancestors, Fallback.DefaultValue)) ?? [];
    
    /// <summary>
    /// Ancestor-aware media read; null when neither the node nor any ancestor yields a
    /// MediaWithCrops.
    /// </summary>
    public static MediaWithCrops? AncestorSafeMediaWithCropsValue(this IPublishedContent pubContent, string propertyAlias) =>
        SafeValueBase<MediaWithCrops>(pubContent, propertyAlias, null, Fallback.To(Fallback.Ancestors, Fallback.DefaultValue)) ?? null;

    public static IEnumerable<MediaWithCrops> AncestorSafeMultipleMediaWithCropsValue(this IPublishedContent pubContent, string propertyAlias) =>
        SafeValueBase<IEnumerable<MediaWithCrops>>(pubContent, propertyAlias, [], Fallback.To(Fallback.Ancestors, Fallback.DefaultValue)) ?? [];

    public static IPublishedContent? AncestorSafePickerValue(this IPublishedContent pubContent, string propertyAlias) =>
        SafeValueBase<IPublishedContent>(pubContent, propertyAlias, null, Fallback.To(Fallback.Ancestors, Fallback.DefaultValue)) ?? null;

    /// <summary>
    /// Ancestor-aware multi-picker read; an empty sequence replaces null or failed results.
    /// </summary>
    public static IEnumerable<IPublishedContent> AncestorSafeMultiplePickerValue(this IPublishedContent pubContent, string propertyAlias) =>
        SafeValueBase<IEnumerable<IPublishedContent>>(pubContent, propertyAlias, [], Fallback.To(Fallback.Ancestors, Fallback.DefaultValue)) ?? [];
    
    /// <summary>
    /// Same URL building as SafeMediaPickerItemUrl, except presence is tested with an ancestor
    /// fallback so an inherited image is used.
    /// </summary>
    public static string AncestorSafeMediaPickerItemUrl(this IPublishedContent pubContent, string propertyAlias, int width = 0, int quality = 0, string defaultValue = "")
    {
        if (pubContent is null || string.IsNullOrEmpty(propertyAlias))
        {
            return defaultValue;
        }

        // Check if the property exists first
        bool propertyExists = pubContent.HasValue(propertyAlias, fallback: Fallback.ToAncestors);

        if (propertyExists)
        {
            string mpUrl = defaultValue;

            // Both reads pass only Fallback.ToAncestors with a null default, so a miss yields null
            // and moves on to the cropper read or to defaultValue.
            MediaWithCrops? mpObj = SafeValueBase<MediaWithCrops>(pubContent, propertyAlias, null, fallback: Fallback.ToAncestors);
            if (mpObj is not null)
            {
                mpUrl = mpObj.LocalCrops.Src;
            }
            else
            {
                ImageCropperValue? mpCObj = SafeValueBase<ImageCropperValue>(pubContent, propertyAlias, null, fallback: Fallback.ToAncestors);
                if (mpCObj is not null)
                {
                    mpUrl = mpCObj.Src;
                }
            }

            if (!string.IsNullOrEmpty(mpUrl))
            {
                if (width <= 0 && quality <= 0)
                {
                    return mpUrl;
                }

                if (width > 0)
                {
                    mpUrl += mpUrl.Contains('?') ? "&" : "?";
                    mpUrl += $"width={width}";
                }

                if (quality > 0)
                {
                    mpUrl += mpUrl.Contains('?') ? "&" : "?";
                    mpUrl += $"quality={quality}";
                }

                return mpUrl;
            }

            return defaultValue;
        }

        return defaultValue;
    }
}
