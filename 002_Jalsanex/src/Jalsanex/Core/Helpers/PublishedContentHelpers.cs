/*
 * Extension helpers for Umbraco published content and elements: they check whether a property
 * really holds a value, read values with fallbacks instead of exceptions, turn picker properties
 * into URLs, find a media folder by name, and unpack link fields. Each check or getter exists
 * twice, once for IPublishedContent and once for IPublishedElement, with matching logic. The URL
 * helpers are layered: SafeMediaPickerItemUrl calls SafePickerItemUrl, which calls PickerValue.
 * GetLinkProps depends on PropAvailable as its gate. No state is shared; every method works only
 * on its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Web;
using Umbraco.Extensions;

using Jalsanex.Core.Halide;

namespace Jalsanex.Core.Helpers
{
    public static class PublishedContentHelpers
    {

        #region GetUdi:

        /// <summary>
        /// A null content yields a Udi built from the document entity type alone, with no id.
        /// Otherwise the node is loaded again through the content service by its Id, and the Udi
        /// comes from that stored content item.
        /// </summary>
        public static Udi GetUdi(this IPublishedContent content, IContentService contentService) => content != null ? contentService.GetCurrentById(content.Id).GetUdi() : Udi.Create(Constants.UdiEntityType.Document);

        #endregion

        #region Extra Checks:

        /// <summary>
        /// Returns true only when the property exists, Umbraco reports a value for it, and the
        /// converted value is non-empty for its editor type. Any exception raised during conversion
        /// is swallowed and the result is false, so callers can use this as a plain guard.
        /// </summary>
        public static bool PropAvailable(this IPublishedContent contentNode, string propertyAlias)
        {
            // These cheap checks run before any value conversion. A blank alias or a null node
            // short-circuits to false without touching the property.
            if (propertyAlias.HasValue() && contentNode != null && contentNode.HasProperty(propertyAlias) && contentNode.HasValue(propertyAlias))
            {
                try
                {
                    var prop = contentNode.GetProperty(propertyAlias);
                    // The editor alias is compared case-insensitively. Each known picker or block
                    // editor is first read as a collection, and the property counts as available
                    // only if that collection has at least one item.
                    if (prop.PropertyType.EditorAlias.Equals("Umbraco.MultiUrlPicker", StringComparison.OrdinalIgnoreCase))
                    {
                        // A picker may be configured for a single item, so the collection
                        // conversion can return null or throw. In either case control falls
                        // through to the single-item read below.
                        try
                        {
                            if (contentNode.Value<IEnumerable<Link>>(propertyAlias) != null)
                            {
                                return contentNode.Value<IEnumerable<Link>>(propertyAlias).Any();
                            }

                        }
                        catch { /* Do nothing! */ }
                        // This is the single-item fallback: a non-null Link counts as available.
                        return contentNode.Value<Link>(propertyAlias) != null;
                    }
                    else if (prop.PropertyType.EditorAlias.Equals("Umbraco.BlockList", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            if (contentNode.Value<IEnumerable<BlockListItem>>(propertyAlias) != null)
                            {
                                return contentNode.Value<IEnumerable<BlockListItem>>(propertyAlias).Any();
                            }

                        }
                        catch { /* Do nothing! */ }
                        return contentNode.Value<BlockListItem>(propertyAlias) != null;
                    }
                    else if (prop.PropertyType.EditorAlias.Equals("Umbraco.NestedContent", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            if (contentNode.Value<IEnumerable<IPublishedElement>>(propertyAlias) != null)
                            {
                                return contentNode.Value<IEnumerable<IPublishedElement>>(propertyAlias).Any();
                            }

                        }
                        catch { /* Do nothing! */ }
                        return contentNode.Value<IPublishedElement>(propertyAlias) != null;
                    }
                    else if (prop.PropertyType.EditorAlias.Equals("Umbraco.MultiNodeTreePicker", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            if (contentNode.Value<IEnumerable<IPublishedContent>>(propertyAlias) != null)
                            {
                                return contentNode.Value<IEnumerable<IPublishedContent>>(propertyAlias).Any();
                            }

                        }
                        catch { /* Do nothing! */ }
                        return contentNode.Value<IPublishedContent>(propertyAlias) != null;
                    }
                    else
                    {
                        // Every other editor is read as a string and must pass HasValue. For
                        // example, a text property holding "" gives false here.
                        return contentNode.Value<string>(propertyAlias).HasValue();
                    }
                }
                catch { /* Do nothing! */ }
            }
            return false;
        }

        /// <summary>
        /// Mirrors the IPublishedContent overload branch for branch, so a change to one should be
        /// made to both.
        /// </summary>
        public static bool PropAvailable(this IPublishedElement contentNode, string propertyAlias)
        {
            if (propertyAlias.HasValue() && contentNode != null && contentNode.HasProperty(propertyAlias) && contentNode.HasValue(propertyAlias))
            {
                try
                {
                    var prop = contentNode.GetProperty(propertyAlias);
                    if (prop.PropertyType.EditorAlias.Equals("Umbraco.MultiUrlPicker", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            if (contentNode.Value<IEnumerable<Link>>(propertyAlias) != null)
                            {
                                return contentNode.Value<IEnumerable<Link>>(propertyAlias).Any();
                            }

                        }
                        catch { /* Do nothing! */ }
                        return contentNode.Value<Link>(propertyAlias) != null;
                    }
                    else if (prop.PropertyType.EditorAlias.Equals("Umbraco.BlockList", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            if (contentNode.Value<IEnumerable<BlockListItem>>(propertyAlias) != null)
                            {
                                return contentNode.Value<IEnumerable<BlockListItem>>(propertyAlias).Any();
                            }

                        }
                        catch { /* Do nothing! */ }
                        return contentNode.Value<BlockListItem>(propertyAlias) != null;
                    }
                    else if (prop.PropertyType.EditorAlias.Equals("Umbraco.NestedContent", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            if (contentNode.Value<IEnumerable<IPublishedElement>>(propertyAlias) != null)
                            {
                                return contentNode.Value<IEnumerable<IPublishedElement>>(propertyAlias).Any();
                            }

                        }
                        catch { /* Do nothing! */ }
                        return contentNode.Value<IPublishedElement>(propertyAlias) != null;
                    }
                    else if (prop.PropertyType.EditorAlias.Equals("Umbraco.MultiNodeTreePicker", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            if (contentNode.Value<IEnumerable<IPublishedContent>>(propertyAlias) != null)
                            {
                                return contentNode.Value<IEnumerable<IPublishedContent>>(propertyAlias).Any();
                            }

                        }
                        catch { /* Do nothing! */ }
                        return contentNode.Value<IPublishedContent>(propertyAlias) != null;
                    }
                    else
                    {
                        return contentNode.Value<string>(propertyAlias).HasValue();
                    }
                }
                catch { /* Do nothing! */ }
            }
            return false;
        }

        #endregion

        #region Extra Value Getters:

        /// <summary>
        /// The checks run in order: null node, missing property, no value for the given culture,
        /// segment and fallback, and finally conversion. Each failing step returns defaultValue, a
        /// null converted value is replaced by defaultValue, and any exception also yields
        /// defaultValue.
        /// </summary>
        public static T SafeValue<T>(this IPublishedContent contentNode, string propertyAlias, T defaultValue = default, string culture = null, string segment = null, Fallback fallback = default)
        {
            try
            {
                // defaultValue is passed into Value<T> as well, so Umbraco's own fallback handling
                // can return it. The trailing ?? covers a converter that returns null anyway.
                return contentNode is null ? defaultValue : !contentNode.HasProperty(propertyAlias) ? defaultValue : !contentNode.HasValue(propertyAlias, culture, segment, fallback) ? defaultValue : contentNode.Value<T>(propertyAlias, culture, segment, fallback, defaultValue) ?? defaultValue;
            }
            catch { /* Do nothing */ }
            return defaultValue;
        }

        /// <summary>
        /// The string overload defaults to "" rather than null, so text lookups return an empty
        /// string when nothing is found.
        /// </summary>
        public static string SafeValue(this IPublishedContent contentNode, string propertyAlias, string defaultValue = "", string culture = null, string segment = null, Fallback fallback = default) => SafeValue<string>(contentNode, propertyAlias, defaultValue, culture, segment, fallback) ?? defaultValue;

        /// <summary>
        /// The element version takes no Fallback argument. It passes default to Value&lt;T&gt;, so
        /// only culture and segment affect the lookup.
        /// </summary>
        public static T SafeValue<T>(this IPublishedElement contentNode, string propertyAlias, T defaultValue = default, string culture = null, string segment = null)
        {
            try
            {
                return contentNode is null ? defaultValue : !contentNode.HasProperty(propertyAlias) ? defaultValue : !contentNode.HasValue(propertyAlias, culture, segment) ? defaultValue : contentNode.Value<T>(propertyAlias, culture, segment, default, defaultValue) ?? defaultValue;
            }
            catch { /* Do nothing */ }
            return defaultValue;
        }

        public static string SafeValue(this IPublishedElement contentNode, string propertyAlias, string defaultValue = "", string culture = null, string segment = null) => SafeValue<string>(contentNode, propertyAlias, defaultValue, culture, segment) ?? defaultValue;


        /// <summary>
        /// Unlike SafeValue, this has no null, HasValue or exception guard. It is a thin typed
        /// wrapper, and SafePickerItemUrl performs the guarding before calling it.
        /// </summary>
        public static IPublishedContent PickerValue(this IPublishedContent contentNode, string propertyAlias, string culture = null, string segment = null, Fallback fallback = default, IPublishedContent defaultValue = default) => contentNode.Value<IPublishedContent>(propertyAlias, culture, segment, fallback, defaultValue);

        public static IPublishedContent PickerValue(this IPublishedElement contentNode, string propertyAlias, string culture = null, string segment = null, Fallback fallback = default, IPublishedContent defaultValue = default) => contentNode.Value<IPublishedContent>(propertyAlias, culture, segment, fallback, defaultValue);


        /// <summary>
        /// Builds a media URL with optional width and quality query parameters. A null node returns
        /// string.Empty, not defaultValue.
        /// </summary>
        public static string SafeMediaPickerItemUrl(this IPublishedContent contentNode, string propertyAlias, int width = 0, int quality = 0, string defaultValue = "")
        {
            var propValue = string.Empty;

            if (contentNode != null)
            {
                // defaultValue is passed down and then applied again if the result is empty,
                // because Url() on a picked item can itself come back empty.
                propValue = contentNode.SafePickerItemUrl(propertyAlias, defaultValue);
                if (propValue.IsEmpty())
                {
                    propValue = defaultValue;
                }

                // Parameters are appended only when there is a URL and at least one of width or
                // quality is positive; zero or a negative number skips that parameter.
                if (propValue.HasValue() && (width > 0 || quality > 0))
                {
                    if (width > 0)
                    {
                        // The separator depends on whether a query string already exists. For
                        // example, "/media/a.jpg" with width 800 and quality 70 becomes
                        // "/media/a.jpg?width=800&quality=70", while "/media/a.jpg?v=1" with width
                        // 800 becomes "/media/a.jpg?v=1&width=800".
                        propValue = $"{propValue}{(propValue.Contains('?') ? "&" : "?")}width={width.ToString()}";
                    }

                    if (quality > 0)
                    {
                        propValue = $"{propValue}{(propValue.Contains('?') ? "&" : "?")}quality={quality.ToString()}";
                    }
                }
            }
            return propValue;
        }

        /// <summary>
        /// Same logic as the IPublishedContent overload. Contains with a string "?" matches exactly
        /// what the char version matches.
        /// </summary>
        public static string SafeMediaPickerItemUrl(this IPublishedElement contentNode, string propertyAlias, int width = 0, int quality = 0, string defaultValue = "")
        {
            var propValue = string.Empty;

            if (contentNode != null)
            {
                propValue = contentNode.SafePickerItemUrl(propertyAlias, defaultValue);
                if (propValue.IsEmpty())
                {
                    propValue = defaultValue;
                }

                if (propValue.HasValue() && (width > 0 || quality > 0))
                {
                    if (width > 0)
                    {
                        propValue = $"{propValue}{(propValue.Contains("?") ? "&" : "?")}width={width.ToString()}";
                    }

                    if (quality > 0)
                    {
                        propValue = $"{propValue}{(propValue.Contains("?") ? "&" : "?")}quality={quality.ToString()}";
                    }
                }
            }
            return propValue;
        }

        /// <summary>
        /// Returns the Url() of the content picked in the property. It falls back to defaultValue
        /// when the node is null, the property is missing or empty, or the picker value does not
        /// convert to IPublishedContent.
        /// </summary>
        public static string SafePickerItemUrl(this IPublishedContent contentNode, string propertyAlias, string defaultValue = "")
        {
            // These guards run before PickerValue, which does no checking of its own.
            if (contentNode != null && contentNode.HasProperty(propertyAlias) && contentNode.HasValue(propertyAlias))
            {
                var pickValue = contentNode.PickerValue(propertyAlias);
                if (pickValue != null)
                {
                    return pickValue.Url();
                }
                else
                {
                    return defaultValue;
                }
            }
            return defaultValue;
        }

        public static string SafePickerItemUrl(this IPublishedElement contentNode, string propertyAlias, string defaultValue = "")
        {
            if (contentNode != null && contentNode.HasProperty(propertyAlias) && contentNode.HasValue(propertyAlias))
            {
                var pickValue = contentNode.PickerValue(propertyAlias);
                if (pickValue != null)
                {
                    return pickValue.Url();
                }
                else
                {
                    return defaultValue;
                }
            }
            return defaultValue;
        }


        /// <summary>
        /// Searches each media root and its whole subtree for the first item whose Name equals
        /// folderName, using an exact, case-sensitive match. It returns that item's Id, or -1 for a
        /// null context or when nothing matches.
        /// </summary>
        public static int GetMediaFolderId(this IUmbracoContext umbracoContext, string folderName)
        {
            var folderId = -1;
            if (umbracoContext != null)
            {
                foreach (var rootNode in umbracoContext.Media.GetAtRoot())
                {
                    // The outer loop keeps running after a match, but this check skips the search
                    // for later roots. The first root in GetAtRoot order that contains a match
                    // wins.
                    if (folderId == -1)
                    {
                        // DescendantsOrSelf includes the root itself, so a root media item named
                        // folderName is found as well.
                        var assetFolder = rootNode.DescendantsOrSelf().FirstOrDefault(x => x.Name == folderName);
                        if (assetFolder != null)
                        {
                            folderId = assetFolder.Id;
                        }
                    }
                }
            }

            return folderId;
        }

        /// <summary>
        /// Reads a single Link property into url, target and title.
        /// </summary>
        public static void GetLinkProps(this IPublishedElement content, string propName, out string url, out string target, out string title, string defaultUrl = "#", string defaultTarget = "_self", string defaultTitle = "")
        {
            // Each out parameter is set to its default first, so all three hold a value on every
            // return path.
            url = defaultUrl;
            target = defaultTarget;
            title = defaultTitle;


            // PropAvailable also checks for null and a blank alias, but the explicit checks here
            // stop before that call.
            if (content != null && propName.HasValue() && content.PropAvailable(propName))
            {
                // A property that converts only to a collection of links gives null here, and the
                // defaults stay in place.
                var link = content.Value<Link>(propName);
                if (link != null)
                {
                    // A non-null link replaces all three defaults with its own fields, even where
                    // those fields are null or empty.
                    url = link.Url;
                    target = link.Target;
                    title = link.Name;
                }
            }
        }

        /// <summary>
        /// Same unpacking as the element overload, for a Link the caller already holds. A null link
        /// leaves the three defaults in place.
        /// </summary>
        public static void GetLinkProps(this Link link, out string url, out string target, out string title, string defaultUrl = "#", string defaultTarget = "_self", string defaultTitle = "")
        {
            url = defaultUrl;
            target = defaultTarget;
            title = defaultTitle;
            if (link != null)
            {
                url = link.Url;
                target = link.Target;
                title = link.Name;
            }
        }

        #endregion

    }
}
