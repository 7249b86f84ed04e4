using Examine;
using Humanizer;
using System.Buffers;
using System.Data;
using System.Data.Common;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Reflection.PortableExecutable;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Xml.XPath;
using Jalsanex.Attributes;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Jalsanex.Models;
using Jalsanex.Models.Schema;
using Jalsanex.Repositories;
using Jalsanex.Services;
using Umbraco.Cms.Api.Common.Attributes;
using Umbraco.Cms.Api.Management.OpenApi;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Cache;
using Umbraco.Cms.Core.DependencyInjection;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Media;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.Membership;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Cms.Core.Routing;
using Umbraco.Cms.Core.Security;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;
using Microsoft.AspNetCore.Mvc.Rendering;
using HtmlAgilityPack;
using NPoco;
using SkiaSharp;

namespace Jalsanex.Helpers
{
    /// <summary>
    /// Extension methods to improve on the <see cref="IContent"/> interface in Umbraco, solve common issues and vastly improve CMS developer experience!
    /// </summary>
    public static class ContentHelpers
    {
        /// <summary>
        /// Gets the unique identifier for an instance of <see cref="IContent"/>
        /// </summary>
        /// <param name="contentItem"></param>
        /// <returns></returns>
        public static Udi? GetUdi(this IContent contentItem)
        {
            // A null item returns null instead of throwing.
            if (contentItem is not null)
            {
                return Udi.Create(Constants.UdiEntityType.Document, contentItem.Key);
            }
            return null;
        }

        /// <summary>
        /// Tries to affirm the correct case of the desired propertyAlias
        /// </summary>
        /// <remarks>
        /// In routine development, it gets to be annoying when a returned value could be PascalCase or camelCase, especially when writing cross-platform code.
        /// This extension method addresses that by checking for the existance of either case, and storing the correct case when true into the propAlias.
        /// Returns true if property alias is available.
        /// </remarks>
        /// <param name="contentNode"></param>
        /// <param name="contentProperty"></param>
        /// <param name="culture"></param>
        /// <param name="segment"></param>
        /// <param name="published"></param>
        /// <returns></returns>
        public static bool TryAffirmPropertyAlias(this IContent contentNode, string propertyAlias, out string propAlias)
        {
            // The out value is always reset, so callers see an empty alias on every failure path.
            propAlias = string.Empty;
            try
            {
                if (contentNode == null)
                    return false;

                if (string.IsNullOrEmpty(propertyAlias))
                    return false;

                // camelCase is tried first; e.g. "PageTitle" checks "pageTitle", then "PageTitle".
                propAlias = propertyAlias.ToCamelCase();
                if (contentNode.HasProperty(propAlias))
                    return true;

                propAlias = propertyAlias.ToPascalCase();
                if (contentNode.HasProperty(propAlias))
                    return true;

                propAlias = string.Empty;
                return false;
            }
            catch
            {
                propAlias = string.Empty;
                return false;
            }
        }

    
        /// <summary>
        /// Truncates a string on word boundaries to specified maximum length
        /// </summary>
        /// <param name="value"></param>
        /// <param name="maxCharacterLength"></param>
        /// <returns></returns>
        public static string TruncateWords(this string value, int maxCharacterLength, string suffix = "…")
        {
            // Words are appended with a leading space, so a non-empty result starts with a space;
            // callers such as MakeSafeNodeName trim it.
            var newValue = string.Empty;

            if (string.IsNullOrEmpty(value))
                return string.Empty;

            // A limit below 1 means no truncation.
            if (maxCharacterLength < 1)
                return value;

            // A value shorter than the limit is returned unchanged.
            if (value.Length < maxCharacterLength)
                return value;

            var valueArray = value.Split(' ');
            // A single word is never cut, even when it is longer than the limit.
            if (valueArray.Length < 2)
                return value;

            foreach (var item in valueArray)
            {
                // The extra 1 counts the joining space; e.g. with limit 10, " one two" (8 chars)
                // plus "three" would need 14, so the suffix is appended instead.
                if (newValue.Length + item.Length + 1 > maxCharacterLength)
                {
                    // If not even a space fits, the suffix is left off and the words so far are
                    // returned.
                    if (newValue.Length + 1 > maxCharacterLength)
                        break;

                    // The suffix is not counted toward the limit, so the result can run past
                    // maxCharacterLength by its length.
                    newValue += suffix;
                    break;
                }

                newValue += " " + item;
            }

            return newValue;
        }

        /// <summary>
        /// Removed unwanted tags from a string
        /// </summary>
        /// <remarks>
        /// Stolen directly from UmbracoContent since it was a private method there
        /// Courtesy of https://our.umbraco.com/packages/browse-packages/the-bundle/
        /// </remarks>
        /// <param name="data"></param>
        /// <returns>The value of a name for a content item</returns>
        private static string RemoveUnwantedTags(this string data)
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;

            // Parses the fragment and removes top-level script elements only; nested ones stay.
            var htmlDoc = new HtmlAgilityPack.HtmlDocument();
            htmlDoc.LoadHtml(data);
            // SelectNodes returns null when nothing matches, hence the empty fallback.
            var nodes = new Queue<HtmlNode>(htmlDoc.DocumentNode.SelectNodes("./*|./text()") ?? Enumerable.Empty<HtmlNode>());
            while (nodes.Count > 0)
            {
                var node = nodes.Dequeue();

                if (node.Name.InvariantEquals("script"))
                    node.Remove();
            }

            return htmlDoc.DocumentNode.InnerHtml;
        }

        /// <summary>
        /// Makes a content item safe for the namestring required by Umbraco
        /// </summary>
        /// <returns>The value of a name for a content item</returns>
        public static string MakeSafeNodeName(this string name, string desiredName = "")
        {
            // Base64 encoded GUID to use as a backup name
            string backupName = Encoders.ShrinkGuid(Guid.NewGuid());

            // If name is null or empty, return the backup name.
            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(desiredName))
                return backupName;

            // Remove any unwanted tags like script references etc.
            var safeName = (string.IsNullOrEmpty(desiredName) ? name : desiredName).RemoveUnwantedTags().HtmlToText(false, true).RemoveDiacritics();

            // Fix some large concerns
            safeName = safeName.Replace("\r", " ").Replace("\n", " ").Trim();

            // Shorten at word boundary to 160 chars
            safeName = safeName.TruncateWords(160, "…").Trim();

            // Replace consecutive spaces with just one space
            return String.Join(' ', safeName.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Appends the content key so the name is unique; each name part is first cut to 128
        /// characters. Without a desired name, the current name is used, or the bare key when there
        /// is none.
        /// </summary>
        public static string MakeUniqueUmbracoName(this IContent content, string desiredName)
        {
            // Backup plan
            var safeName = content.Key.ToString();

            // First ensure safe name
            if (!string.IsNullOrEmpty(content.Name))
            {
                safeName = content.Name ?? string.Empty;
                // The cut happens before trimming, so a cut name can end up shorter than 128.
                if (safeName.Length > 128)
                    safeName = safeName.Left(128);

                safeName = safeName.Trim();
                safeName = safeName + " - " + content.Key.ToString();
            }

            if (string.IsNullOrEmpty(desiredName))
                return safeName;

            // A non-empty desiredName replaces the name-based value built above.
            safeName = desiredName;
            if (safeName.Length > 128)
                safeName = safeName.Left(128);

            safeName = safeName.Trim();
            safeName = safeName + " - " + content.Key.ToString();

            return safeName;
        }

        /// <summary>
        /// Gets the most recent 'Saved' version of the content item (as opposed to 'Published')
        /// This should be used anytime you're going to manipulate the content using a ContentService method, eg SetValue.
        /// Returns null if NO content is found.
        /// </summary>
        /// <remarks>
        /// Courtesy of https://skrift.io/issues/updating-content-from-a-background-task/
        /// </remarks>
        public static IContent? GetCurrentById(this IContentService contentService, int documentId)
        {
            // Returns the saved draft rather than the published copy, so edits made with SetValue
            // start from the newest state.
            var latest = contentService.GetById(documentId);
            if (latest == null)
            {
                return null;
            }

            // Find most recent version
            var mostRecentVersionId = contentService.GetVersionIds(latest.Id, 1).First();

            // Is the latest version the same as the published version?
            return mostRecentVersionId == latest.VersionId ? latest : contentService.GetVersion(mostRecentVersionId);
        }

        /// <summary>
        /// Gets the most recent 'Saved' version of the content item (as opposed to 'Published') using it's key value
        /// This should be used anytime you're going to manipulate the content using a ContentService method, eg SetValue.
        /// Returns null if NO content is found.
        /// </summary>
        /// <remarks>
        /// Courtesy of https://skrift.io/issues/updating-content-from-a-background-task/
        /// </remarks>
        public static IContent? GetCurrentById(this IContentService contentService, Guid key)
        {
            // Same as the int overload, but looked up by key.
            var latest = contentService.GetById(key);
            if (latest == null)
            {
                return null;
            }

            // Find most recent version
            var mostRecentVersionId = contentService.GetVersionIds(latest.Id, 1).First();

            // Is the latest version the same as the published version?
            return mostRecentVersionId == latest.VersionId ? latest : contentService.GetVersion(mostRecentVersionId);
        }

        /// <summary>
        /// Gets the published value of a given content property.
        /// </summary>
        /// <remarks>
        /// This generally should be used instead of other ways to get a published value.
        /// Handles nulls, is culture aware and what not.
        /// Straight up does not err, regardless of what you do to it - just returns your default value instead
        /// In short - both simple and tough situations should be handled here, letting developers focus on the 90% of routine actions they need to take.
        /// </remarks>
        /// <typeparam name="T"></typeparam>
        /// <param name="contentNode"></param>
        /// <param name="propertyAlias"></param>
        /// <param name="defaultValue"></param>
        /// <param name="culture"></param>
        /// <param name="segment"></param>
        /// <returns></returns>
        public static T? SafeValue<T>(this IContent contentNode, string propertyAlias, T? defaultValue = default, string culture = null, string segment = null, bool published = false)
        {
            // An alias missing in both camel and Pascal case returns the default without reading
            // any value.
            string propAlias;
            if (!contentNode.TryAffirmPropertyAlias(propertyAlias, out propAlias))
                return defaultValue;

            // Culture defaults to the current thread's culture name.
            if (culture is null)
            {
                culture = Thread.CurrentThread.CurrentCulture.Name;
            }

            try
            {
                // A null value and a conversion exception both fall back to the default.
                var val = contentNode.GetValue<T>(propAlias, culture, segment, published);
                if (val is not null)
                {
                    return val;
                }

                return defaultValue;
            }
            catch
            {
                // Hey, sometimes I just want my defaults to give me stuff and this does it for me.
                // Also, if you're going to use boolean property values - make sure your default isn't false even when displaying true!
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets a string value for a given content node property alias, handles defaults as well.
        /// </summary>
        /// <param name="contentNode"></param>
        /// <param name="propertyAlias"></param>
        /// <param name="fallback"></param>
        /// <param name="culture"></param>
        /// <param name="segment"></param>
        /// <param name="published"></param>
        /// <returns></returns>
        public static string SafeValue(this IContent contentNode, string propertyAlias, string? defaultValue = "", string culture = null, string segment = null, bool published = false)
        {
            // Null is mapped to the default, so the result is null only when the default itself is
            // null.
            return contentNode.SafeValue<string>(propertyAlias, defaultValue, culture, segment, published) ?? defaultValue;
        }

        /// <summary>
        /// Gets the DRAFT (aka: Edited) of a given content property.
        /// </summary>
        /// <remarks>
        /// This generally should be used instead of other ways to get a draft value.
        /// Handles nulls, is culture aware and what not.
        /// Straight up does not err, regardless of what you do to it - just returns your default value instead
        /// </remarks>
        /// <typeparam name="T"></typeparam>
        /// <param name="contentProperty"></param>
        /// <param name="culture"></param>
        /// <param name="segment"></param>
        /// <returns></returns>
        public static T? GetEditedValue<T>(this IContent contentNode, string propertyAlias, T? defaultValue = default, string culture = null)
        {
            // Reads the draft (edited) value straight from the property values, not a published
            // one.
            string propAlias;
            if (!contentNode.TryAffirmPropertyAlias(propertyAlias, out propAlias))
                return defaultValue;

            // A missing property or a property without values returns the default.
            if (contentNode.Properties[propAlias] == null || contentNode.Properties[propAlias]?.Values == null)
                return defaultValue;

            // NOTE: Umbraco's <IPropertyValue>.GetValue<T>() methods are available to get values too but these require
            // a <dynamic> item instead of a <T> item, which often requires more checks, conversions, etc... so we are just
            // going to use EditedValue & PublishedValue directly

            var vals = contentNode.Properties[propAlias]?.Values;

            if (vals == null)
                return defaultValue;

            if (culture == null)
            {
                culture = Thread.CurrentThread.CurrentCulture.Name;
            }

            // The first value that is non-null and matches the culture wins, so an invariant value
            // found before the culture value is returned instead of it.
            foreach (var val in vals)
            {
                // Invariant values have no culture name and are always taken; variant values must match the requested culture.
                if (val.EditedValue is not null && val.Culture?.InvariantNotEquals(culture) != true)
                {
                    if (typeof(T) == typeof(string))
                    {
                        // Strings use ToString so that non-string stored values still come back as
                        // text.
                        return (T)Convert.ChangeType(val.EditedValue.ToString()!, typeof(T));
                    }
                    else if (typeof(T) == typeof(GuidUdi))
                    {
                        // Assumes the stored text is a udi URI; an invalid one throws here,
                        // because this method does not catch exceptions.
                        return (T)(object)new GuidUdi(new Uri(val.EditedValue.ToString() ?? string.Empty));
                    }
                    else
                    {
                        // Other types need an IConvertible value; a failed conversion throws to
                        // the caller.
                        return (T)Convert.ChangeType(val.EditedValue, typeof(T));
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// A null segment becomes an empty string before the read; only the first picked item is
        /// considered.
        /// </summary>
        public static IMedia? GetMediaPickerItem(this IContent contentNode, string propertyAlias, GlobalStateService globalStateService, string culture = null, string segment = null, bool published = false)
        {
            string propAlias;
            if (!contentNode.TryAffirmPropertyAlias(propertyAlias, out propAlias))
                return null;

            if (culture is null)
            {
                culture = Thread.CurrentThread.CurrentCulture.Name;
            }

            if (segment is null)
            {
                segment = string.Empty;
            }

            // Not wrapped in try, so a failure to read the property propagates.
            var propValue = contentNode.GetValue<string>(propAlias, culture, segment, published);
            if (string.IsNullOrEmpty(propValue))
                return null;

            return propValue.GetMediaPickerItem(globalStateService);
        }

        public static IMedia? GetMediaPickerItem(this string propertyValue, GlobalStateService globalStateService)
        {
            if (string.IsNullOrEmpty(propertyValue))
                return null;

            Guid imgKey = Guid.Empty;
            if (propertyValue.StartsWith("umb://" , StringComparison.OrdinalIgnoreCase))
            {
                // legacy media item property
                imgKey = propertyValue.UdiToGuid();
            }
            else
            {
                // v13+ media picker value
                var imgs = Jsons.Deserialize<List<MediaPickerItemDto>>(propertyValue);
                if (imgs == null || imgs.Count == 0)
                    return null;

                // An entry without a media key becomes Guid.Empty and returns null below.
                imgKey = imgs[0].MediaKey ?? Guid.Empty;
                
            }
           

            if (imgKey == Guid.Empty)
                return null;

            // We have the key, do we have the media file?
            var video = globalStateService.MediaService.GetById(imgKey);

            return video;
        }

        /// <summary>
        /// Updates the Umb File Picker prop value for a media picker (or creates it if it doesn't exist)
        /// </summary>
        public static bool TryAddUpdateMediaPickerImage(this IContent contentNode, string propertyAlias, GlobalStateService globalStateService, byte[] bytes, string fileExtension = ".jpg", int folderId = -1, string culture = null, string segment = null, bool published = false)
        {
            string propAlias;
            if (!contentNode.TryAffirmPropertyAlias(propertyAlias, out propAlias))
                return false;

            if (culture is null)
            {
                culture = Thread.CurrentThread.CurrentCulture.Name;
            }

            if (segment is null)
            {
                segment = string.Empty;
            }

            // The stream is kept open until the file has been set on the media.
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                try
                {
                    IMedia media = contentNode.GetMediaPickerItem(propAlias, globalStateService, culture, segment, published);

                    if (media is not null)
                    {
                        // The file and picker values are cleared first, so the new upload replaces
                        // them rather than being added.
                        media.SetValue(Constants.Conventions.Media.File, null, culture, segment);
                        contentNode.SetValue(propAlias, null, culture, segment);
                    }
                    else
                    {
                        // The new media is named after the content item, or a new GUID when it has
                        // no name.
                        media = globalStateService.MediaService.CreateMediaWithIdentity(contentNode.Name ?? Guid.NewGuid().ToString(), folderId, Constants.Conventions.MediaTypes.Image);
                    }

                    media.SetValue(
                        globalStateService.MediaFileManager,
                        globalStateService.MediaUrlGeneratorCollection,
                        globalStateService.ShortStringHelper,
                        globalStateService.ContentTypeBaseServiceProvider,
                        Constants.Conventions.Media.File,
                        contentNode.Key.ToString() + "-" + propAlias.MakeSlug() + "." + fileExtension.TrimStart('.'), ms, culture, segment);

                    Attempt<OperationResult?> result = globalStateService.MediaService.Save(media);
                    // Save is checked before the picker is updated, so a failed save never leaves
                    // the content pointing at unsaved media.
                    if (result.Success == false)
                        return false;

                    // Update
                    string imgPickerJson = JsonSerializer.Serialize(new List<Dictionary<string, string?>>() {
                    new Dictionary<string, string?>() {
                        {"key", Guid.NewGuid().ToString()},
                        {"mediaKey", media.Key.ToString()},
                        {"crops", null},
                        {"focalPoint", null}
                    }}, (JsonSerializerOptions?)null);

                    // Only the value is set on the content; saving the content item is left to the
                    // caller.
                    contentNode.SetValue(propAlias, imgPickerJson, culture, segment);

                    return true;
                }
                catch
                {
                    // Any exception returns false. Media saved earlier in this call is not
                    // removed.
                    return false;
                }
            }
        }
    }
}
