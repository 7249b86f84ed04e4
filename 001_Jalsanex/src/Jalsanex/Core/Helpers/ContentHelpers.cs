/*
 * Extension helpers for Umbraco content, covering four jobs. First, text cleanup that turns a name
 * or HTML fragment into a single-line name of bounded length. Second, name de-duplication by
 * appending the content key. Third, lookups that may return a different stored version of an item.
 * Fourth, tolerant property readers and a pair of methods that read and write a media picker
 * value. MakeSafeNodeName chains RemoveUnwantedTags, text conversion and TruncateWords.
 * AddUpdateMediaPickerImage calls GetMediaPickerItem to decide whether to reuse an existing media
 * item, and both rely on the picker JSON being a list of objects that carry a mediaKey.
 */
using System.Text.Json;
using HtmlAgilityPack;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;

namespace Jalsanex.Core.Helpers
{

  public static class ContentHelpers
  {
    /// <summary>
    /// Cuts text at a word boundary so it fits maxCharacterLength, appending the suffix only when
    /// there is room for at least one more character; the suffix length itself is not counted
    /// against the limit.
    /// </summary>
    public static string TruncateWords(this string value, int maxCharacterLength, string suffix = "…")
    {
      string returnVal = string.Empty;
      
      if (string.IsNullOrEmpty(value)) return string.Empty;

      if (maxCharacterLength < 1)
      {
        return value;
      }

      // Only strictly shorter input returns early, so a value exactly maxCharacterLength long
      // still goes through the word loop.
      if (value.Length < maxCharacterLength)
      {
        return value;
      }

      var words = value.Split(' ');

      // Text without spaces is returned whole, even when it is longer than the limit.
      if (words.Length < 2) return value;

      foreach (var word in words)
      {
        // The +1 is for the space that is prepended to each word on the line below.
        if (returnVal.Length + word.Length + 1 > maxCharacterLength)
        {
          // Example: "one two three" with max 10 builds " one two" (length 8); "three" would need
          // 14, and 9 is not over 10, so the result is " one two…"; with max 8 the check 9 > 8
          // stops without a suffix.
          if (returnVal.Length + 1 > maxCharacterLength)
          {
            break;
          }

          returnVal += suffix;
          break;
        }

        // Every word, including the first, gets a leading space, so the result starts with a
        // space; MakeSafeNodeName trims it afterwards.
        returnVal = returnVal + " " + word;
      }

      return returnVal;
    }
    
    /// <summary>
    /// Parses the fragment with HtmlAgilityPack and deletes script elements. Only nodes directly
    /// under the document root are queued, and children are never enqueued, so scripts nested
    /// inside other elements stay.
    /// </summary>
    private static string RemoveUnwantedTags(this string data)
    {
      if (string.IsNullOrEmpty(data))
        return string.Empty;

      var document = new HtmlDocument();
      document.LoadHtml(data);

      var nodes = new Queue<HtmlNode>(document.DocumentNode.SelectNodes("./*|./text()"));
      while (nodes.Count > 0)
      {
        var node = nodes.Dequeue();

        if (node.Name.InvariantEquals("script"))
        {
          node.Remove();
        }
      }

      return document.DocumentNode.InnerHtml;
    }
    
    public static string MakeSafeNodeName(this string name, string desiredName = "")
    {
      // A fresh short GUID string is produced on every call but is only returned when both inputs
      // are empty.
      string guidAsShortString = Encoders.ShrinkGuid(Guid.NewGuid());

      if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(desiredName))
        return guidAsShortString;

      // A non-empty desiredName takes precedence over name.
      string returnValue = (string.IsNullOrEmpty(desiredName) ? name : desiredName)
        .RemoveUnwantedTags()
        .HtmlToText(false, true)
        .RemoveDiacritics();

      // Line breaks become spaces before truncation so the result is a single line of at most
      // about 160 characters plus the suffix.
      returnValue = returnValue.Replace("\r", " ").Replace("\n", " ").Trim()
        .TruncateWords(160).Trim();

      // Splitting on spaces with empty entries removed and rejoining collapses runs of spaces into
      // one.
      return string.Join(' ', returnValue.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// Builds a name of the form "&lt;text&gt; - &lt;content key&gt;", where the text is cut to 128
    /// characters and trimmed. With no content name and no desiredName, the bare key is returned.
    /// Example: desiredName "News" gives "News - " followed by the key.
    /// </summary>
    public static string MakeUniqueUmbracoName(this IContent content, string desiredName)
    {
        string name = content.Key.ToString();

        if (content.Name.HasValue())
        {
            name = content.Name ?? string.Empty;
            if (name.Length > 128)
            {
                name = name.Left(128) ?? string.Empty;
            }
            name = name.Trim();

            name = name + " - " + content.Key.ToString();
        }

        // When given, desiredName replaces whatever was built from the content name.
        if (desiredName.HasValue())
        {
            name = desiredName;
            if (name.Length > 128)
            {
                name = name.Left(128) ?? string.Empty;
            }
            name = name.Trim();
            name = name + " - " + content.Key.ToString();
        }

        return name;
    }

    /// <summary>
    /// Loads an item by id and returns the version whose id is the first one from
    /// GetVersionIds(item.Id, 1), or the loaded item itself when that id matches its VersionId;
    /// null when no item exists.
    /// </summary>
    public static IContent? GetCurrentById(this IContentService contentService, int documentId)
    {
      var item = contentService.GetById(documentId);
      if (item != null)
      {
        var versionId = contentService.GetVersionIds(item.Id, 1).First();
        if (versionId != item.VersionId)
        {
          return contentService.GetVersion(versionId);
        }
        else
          return item;
      }
      return null;
    }

    /// <summary>
    /// Same as the int overload, but the item is found by its GUID key.
    /// </summary>
    public static IContent? GetCurrentById(this IContentService contentService, Guid key)
    {
      var item = contentService.GetById(key);
      if (item != null)
      {
        var versionId = contentService.GetVersionIds(item.Id, 1).First();
        if (versionId != item.VersionId)
        {
          return contentService.GetVersion(versionId);
        }
        else
          return item;
      }
      return null;
    }


    //--------------------------------------------------------------------------------------
    // IContent Extension methods.
    //--------------------------------------------------------------------------------------
    /// <summary>
    /// Returns the property value for the given alias from the content node.
    /// </summary>
    /// <typeparam name="T">Datatype to return.</typeparam>
    /// <param name="contentNode">The Content Node</param>
    /// <param name="propertyAlias">The property alias.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <param name="culture">The culture to search (specify null for current culture).</param>
    /// <param name="segment">The segment.</param>
    /// <param name="published">A value indicating whether to consider published or unpublished.</param>
    /// <returns>The property value for the specified culture and segment, if it exists; otherwise the default value.</returns>
    public static T? SafeValue<T>(this IContent contentNode, string propertyAlias, T? defaultValue = default, string? culture = null, string? segment = null, bool published = true)
    {
      // Any exception from the property lookup or conversion is swallowed and turned into
      // defaultValue.
      try
      {
        if (contentNode != null)
        {
          if (contentNode.HasProperty(propertyAlias))
          {
            // GetValue is called twice: once to test for null and again to produce the return
            // value.
            if (contentNode.GetValue<T>(propertyAlias, culture, segment, published) != null)
            {
              return contentNode.GetValue<T>(propertyAlias, culture, segment, published);
            }
            else
              return defaultValue;
          }
          else
            return defaultValue;
        }
        else
          return defaultValue;
      }
      catch
      {
        return defaultValue;
      }
    }

    /// <summary>
    /// Returns the property value for the given alias from the content node. 
    /// </summary>
    /// <param name="contentNode">The Content Node</param>
    /// <param name="propertyAlias">The property alias.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <param name="culture">The culture to search (specify null for current culture).</param>
    /// <param name="segment">The segment.</param>
    /// <param name="published">A value indicating whether to consider published or unpublished.</param>
    /// <returns>The property value for the specified culture and segment, if it exists; otherwise the default value.</returns>
    public static string SafeValue(this IContent contentNode, string propertyAlias, string defaultValue = "", string? culture = null, string? segment = null, bool published = true)
    {
      // A null from the generic overload is replaced by defaultValue, so this never returns null.
      return contentNode.SafeValue<string>(propertyAlias, defaultValue, culture, segment, published) ?? defaultValue;
    }

    //--------------------------------------------------------------------------------------
    /// <summary>
    /// Get the value from an edited, unsaved, member field on content that has not yet been saved.
    /// </summary>
    public static T GetEditedValue<T>(this IContent content, string propertyName, T defaultValue = default, string? culture = null)
    {
      // Reads EditedValue from the property's value entries, so unsaved edits are visible. Without
      // a culture, every entry with a non-null edited value is considered. Without a match,
      // defaultValue is returned.
      T returnValue = defaultValue;

      if ((content != null) && (propertyName.HasValue()))
      {
        if ((content.Properties[propertyName] != null))
        {
          if ((content.Properties[propertyName]?.Values != null) && (content.Properties[propertyName] != null))
          {
            var values = content.Properties[propertyName]?.Values;

            if (values != null)
            {
              // The loop does not break, so the last matching entry wins.
              foreach (var value in values)
              {
                if (value.EditedValue != null)
                {
                  // When a culture is given, entries with a different or null culture are skipped;
                  // the comparison ignores case.
                  if ((culture != null) && !(value.Culture?.Equals(culture, StringComparison.InvariantCultureIgnoreCase) ?? false))
                  {
                    continue;
                  }

                  // Strings use ToString, GuidUdi is parsed from a URI, and anything else goes
                  // through Convert.ChangeType. Unlike SafeValue there is no catch here, so a
                  // failed conversion reaches the caller.
                  if (typeof(T) == typeof(string))
                  {
                    returnValue = (T)Convert.ChangeType(value.EditedValue.ToString(), typeof(T));
                  }
                  else
                  {
                    if (typeof(T) == typeof(GuidUdi))
                    {
                      returnValue = (T)(object)new GuidUdi(new Uri(value.EditedValue.ToString() ?? string.Empty));
                    }
                    else
                      returnValue = (T)Convert.ChangeType((value.EditedValue ?? defaultValue) ?? typeof(T), typeof(T));
                  }
                }
              }
            }
          }
        }
      }
      return returnValue;
    }

    public static IMedia? GetMediaPickerItem(this IContent content, IStateService stateService, string alias)
    {
      IMedia? item = null;
      string mapStr = (content?.GetValue<string>(alias)) ?? string.Empty;
      if (mapStr != null && mapStr.HasValue() && !mapStr.StartsWith("umb://"))
      {
        var options = new JsonSerializerOptions
        {
          PropertyNameCaseInsensitive = true,
          DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };
        var objJson = JsonSerializer.Deserialize<List<Dictionary<string, object>>>(mapStr, options);
        if (objJson != null && objJson.Any())
        {
          // Only the first picked entry is used; its "mediaKey" must parse as a Guid.
          item = stateService.MediaService.GetById(Guid.Parse(objJson.First()["mediaKey"].ToString() ?? string.Empty));
        }
      }
      return item;
    }

    /// <summary>
    /// Stores bytes as the picker's image. Nothing happens when content is null, and any exception
    /// inside is discarded, so the method gives no indication of failure.
    /// </summary>
    public static void AddUpdateMediaPickerImage(this IContent content, IStateService stateService, string alias, Byte[] bytes, string fileExtension = ".jpg", int folderId = -1)
    {
      using (MemoryStream ms = new MemoryStream(bytes))
      {
        if (content != null)
        {
          try
          {
            var existingItem = content.GetMediaPickerItem(stateService, alias);

            IMedia? newItem = null;
            // An existing picked media item is reused: its file and the picker value are cleared
            // before the new file is set.
            if (existingItem != null)
            {
              existingItem.SetValue("umbracoFile", value: null);
              content.SetValue(alias, value: null);
              newItem = existingItem;
            }
            else
            {
              // Otherwise a new "Image" media item is created under folderId, named after the
              // content or, lacking a name, a new GUID.
              newItem = stateService.MediaService.CreateMediaWithIdentity(content.Name ?? Guid.NewGuid().ToString(), folderId, "Image", userId: -1);
            }

            // The file name is the content key, a dash, the slugged alias and the extension with
            // leading dots removed, so ".jpg" and "jpg" both end in ".jpg".
            newItem?.SetValue(
            stateService.MediaFileManager,
            stateService.MediaUrlGeneratorCollection,
            stateService.ShortStringHelper,
            stateService.ContentTypeBaseServiceProvider,
            "umbracoFile", (content.Key.ToString() + "-" + alias.MakeSlug() + "." + fileExtension.TrimStart('.')), ms);
            // The media is saved first so that its Key is available for the picker JSON below.
            stateService.MediaService.Save(newItem, -1);

            //Seed (update or save to) a media picker alias on the content

            List<Dictionary<string, string?>> pickedFile = new List<Dictionary<string, string?>>
            {
              new Dictionary<string, string?>
                  {
                      { "key", Guid.NewGuid().ToString() },
                      { "mediaKey", newItem?.Key.ToString() },
                    { "crops", null },
                    { "focalPoint", null }
                  }
            };

            // The JSON has the same shape GetMediaPickerItem reads: one object with a new random
            // "key", the "mediaKey", and null crops and focal point.
            string jsonPickedFile = JsonSerializer.Serialize(pickedFile);
            // Only the in-memory content is changed; saving it is left to the caller.
            content.SetValue(alias, jsonPickedFile);
          }
          catch
          {
            //Do Nothing
          }
        }
      }
    }
  }
}
