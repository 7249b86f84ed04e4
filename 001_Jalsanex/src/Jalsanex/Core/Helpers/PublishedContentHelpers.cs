using System;
using System.Collections.Generic;
using System.Linq;
using Jalsanex.Core.Halide;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Web;
using Umbraco.Extensions;

namespace Jalsanex.Core.Helpers;

public static class PublishedContentHelpers
{
	public static Udi GetUdi(this IPublishedContent content, IContentService contentService)
	{
		if (content == null)
		{
			// A null node yields a bare document Udi rather than null, so callers always receive a
			// Udi.
			return new GuidUdi(Constants.UdiEntityType.Document, Guid.Empty);
		}

		// Resolves the Udi through the content service by id; when that lookup or GetUdi gives
		// null, it falls back to the same bare document Udi.
		return ContentHelpers.GetCurrentById(contentService, content.Id)?.GetUdi() ?? new GuidUdi(Constants.UdiEntityType.Document, Guid.Empty);
	}

	/// <summary>
	/// Is true.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <returns>
	/// The System.Boolean.
	/// </returns>
	public static bool IsTrue(this IPublishedContent? contentNode, string propertyAlias)
	{
		if (!propertyAlias.HasValue() || contentNode == null || !contentNode.HasProperty(propertyAlias) || !contentNode.HasValue(propertyAlias))
		{
			return false;
		}

		try
		{
			IPublishedProperty? prop = contentNode.GetProperty(propertyAlias);
			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.TrueFalse", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					// Reads with the default fallback and a false default, so a value that cannot
					// convert gives false rather than throwing.
					return contentNode.Value<bool>(propertyAlias, null, null, default(Fallback), false);
				}
				catch
				{
					return false;
				}
			}
		}
		catch
		{
			return false;
		}

		// A property that has a value but uses any editor other than TrueFalse always reads as not
		// true, never as truthy text or numbers.
		return false;
	}


	/// <summary>
	/// Is false.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <returns>
	/// The System.Boolean.
	/// </returns>
	public static bool IsFalse(this IPublishedContent? contentNode, string propertyAlias)
	{
		if (!propertyAlias.HasValue() || contentNode == null || !contentNode.HasProperty(propertyAlias) || !contentNode.HasValue(propertyAlias))
		{
			return true;
		}

		try
		{
			IPublishedProperty? prop = contentNode.GetProperty(propertyAlias);
			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.TrueFalse", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					return !contentNode.Value<bool>(propertyAlias, null, null, default(Fallback), false);
				}
				catch
				{
					return true;
				}
			}
		}
		catch
		{
			return true;
		}

		// Mirrors IsTrue, so IsFalse is true for every case where IsTrue is false, including a
		// missing property, an unset value and a non-TrueFalse editor.
		return true;
	}


	/// <summary>
	/// Prop available.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <returns>
	/// The System.Boolean.
	/// </returns>
	public static bool PropAvailable(this IPublishedContent? contentNode, string propertyAlias)
	{
		if (!propertyAlias.HasValue() || contentNode == null || !contentNode.HasProperty(propertyAlias) || !contentNode.HasValue(propertyAlias))
		{
			return false;
		}

		try
		{
			IPublishedProperty? prop = contentNode.GetProperty(propertyAlias);
			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.MultiUrlPicker", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					if (contentNode.Value<IEnumerable<Link>>(propertyAlias, null, null, default(Fallback), null) != null)
					{
						// Reads the value a second time only to satisfy the null checker; the
						// check above already proved it non-null. A single-link picker makes this
						// cast throw, which the empty catch swallows so the single Link read below
						// runs instead.
						return (contentNode.Value<IEnumerable<Link>>(propertyAlias, null, null, default(Fallback), null) ?? new List<Link>()).Any();
					}
				}
				catch
				{
				}

				// Reached when the value is not an IEnumerable of Link, so a picker set to a
				// single link still counts as available when that one link converts.
				return contentNode.Value<Link>(propertyAlias, null, null, default(Fallback), null) != null;
			}

			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.BlockList", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					if (contentNode.Value<IEnumerable<BlockListItem>>(propertyAlias, null, null, default(Fallback), null) != null)
					{
						return (contentNode.Value<IEnumerable<BlockListItem>>(propertyAlias, null, null, default(Fallback), null) ?? new List<BlockListItem>()).Any();
					}
				}
				catch
				{
				}

				return contentNode.Value<BlockListItem>(propertyAlias, null, null, default(Fallback), null) != null;
			}

			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.NestedContent", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					if (contentNode.Value<IEnumerable<IPublishedElement>>(propertyAlias, null, null, default(Fallback), null) != null)
					{
						return (contentNode.Value<IEnumerable<IPublishedElement>>(propertyAlias, null, null, default(Fallback), null) ?? new List<IPublishedElement>()).Any();
					}
				}
				catch
				{
				}

				return contentNode.Value<IPublishedElement>(propertyAlias, null, null, default(Fallback), null) != null;
			}

			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.MultiNodeTreePicker", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					if (contentNode.Value<IEnumerable<IPublishedContent>>(propertyAlias, null, null, default(Fallback), null) != null)
					{
						return (contentNode.Value<IEnumerable<IPublishedContent>>(propertyAlias, null, null, default(Fallback), null) ?? new List<IPublishedContent>()).Any();
					}
				}
				catch
				{
				}

				return contentNode.Value<IPublishedContent>(propertyAlias, null, null, default(Fallback), null) != null;
			}

			// The HasValue guard at the top has already passed, so a true/false property counts as
			// available even when it is stored as false.
			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.TrueFalse", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			// Any editor not listed above counts as available only when its value, read as a
			// string, is non-empty. A value that cannot convert to string throws and ends up as
			// false.
			return contentNode.Value<string>(propertyAlias, null, null, default(Fallback)).HasValue();
		}
		catch
		{
		}

		return false;
	}

	/// <summary>
	/// SafeValue.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <param name="defaultValue">
	/// The default value.
	/// </param>
	/// <typeparam name="T">
	/// Default type
	/// </typeparam>
	/// <returns>
	/// The T.
	/// </returns>
	public static T SafeValue<T>(this IPublishedContent? contentNode, string propertyAlias, T defaultValue = default(T), string? culture = null, string? segment = null, Fallback fallback = default(Fallback))
	{
		try
		{
			if (contentNode == null)
			{
				return defaultValue;
			}

			// This check throws for an unknown editor whose value cannot be read as a string, and
			// it also returns false for a TrueFalse property that has no value. In both cases the
			// default comes back, not the converted value.
			if (!contentNode.PropAvailable(propertyAlias))
			{
				return defaultValue;
			}

			// Passing defaultValue into Value already covers a missing value; the trailing ?? also
			// covers a converter that returns null for a value that is set.
			return contentNode.Value<T>(propertyAlias, culture, segment, fallback, defaultValue) ?? defaultValue;
		}
		catch
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// SafeValue.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <param name="defaultValue">
	/// The default Value.
	/// </param>
	/// <returns>
	/// The System.String.
	/// </returns>
	public static string SafeValue(this IPublishedContent? contentNode, string propertyAlias, string defaultValue = "", string? culture = null, string? segment = null, Fallback fallback = default(Fallback))
	{
		return contentNode.SafeValue<string>(propertyAlias, defaultValue, culture, segment, fallback) ?? defaultValue;
	}

	/// <summary>
	/// SafeValue.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <param name="defaultValue">
	/// The default value.
	/// </param>
	/// <typeparam name="T">
	/// Default type.
	/// </typeparam>
	/// <returns>
	/// The T.
	/// </returns>
	public static T SafeValue<T>(this IPublishedElement? contentNode, string propertyAlias, T defaultValue = default(T), string? culture = null, string? segment = null)
	{
		try
		{
			if (contentNode == null)
			{
				return defaultValue;
			}

			if (!contentNode.PropAvailable(propertyAlias))
			{
				return defaultValue;
			}

			return contentNode.Value<T>(propertyAlias, culture, segment, default(Fallback), defaultValue) ?? defaultValue;
		}
		catch
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// SafeValue.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <param name="defaultValue">
	/// The default Value.
	/// </param>
	/// <returns>
	/// The System.String.
	/// </returns>
	public static string SafeValue(this IPublishedElement? contentNode, string propertyAlias, string defaultValue = "", string? culture = null, string? segment = null)
	{
		return contentNode.SafeValue<string>(propertyAlias, defaultValue, culture, segment) ?? defaultValue;
	}

	/// <summary>
	/// IsTrue.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <param name="defaultValue">
	/// The default value.
	/// </param>
	/// <returns>
	/// The System.Boolean.
	/// </returns>
	public static bool IsTrue(this IPublishedElement? contentNode, string propertyAlias, bool defaultValue = false)
	{
		if (!propertyAlias.HasValue() || contentNode == null || !contentNode.HasProperty(propertyAlias) || !contentNode.HasValue(propertyAlias))
		{
			// Unlike the content overload, a missing or unset property returns the caller's
			// default. A conversion failure below still returns false whatever the default is.
			return defaultValue;
		}

		try
		{
			IPublishedProperty? prop = contentNode.GetProperty(propertyAlias);
			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.TrueFalse", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					return contentNode.Value<bool>(propertyAlias);
				}
				catch
				{
					return false;
				}
			}
		}
		catch
		{
			return false;
		}

		// A non-TrueFalse editor also returns the caller's default, not false.
		return defaultValue;
	}

	public static bool IsFalse(this IPublishedElement? contentNode, string propertyAlias)
	{
		if (!propertyAlias.HasValue() || contentNode == null || !contentNode.HasProperty(propertyAlias) || !contentNode.HasValue(propertyAlias))
		{
			return true;
		}

		try
		{
			IPublishedProperty? prop = contentNode.GetProperty(propertyAlias);
			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.TrueFalse", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					// Return the opposite of the value
					return !contentNode.Value<bool>(propertyAlias);
				}
				catch
				{
					return true;
				}
			}
		}
		catch
		{
			return true;
		}

		return true;
	}

	/// <summary>
	/// Prop available.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <returns>
	/// The System.Boolean.
	/// </returns>
	public static bool PropAvailable(this IPublishedElement? contentNode, string propertyAlias)
	{
		if (!propertyAlias.HasValue() || contentNode == null || !contentNode.HasProperty(propertyAlias) || !contentNode.HasValue(propertyAlias))
		{
			return false;
		}

		try
		{
			IPublishedProperty? prop = contentNode.GetProperty(propertyAlias);
			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.MultiUrlPicker", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					if (contentNode.Value<IEnumerable<Link>>(propertyAlias) != null)
					{
						return (contentNode.Value<IEnumerable<Link>>(propertyAlias) ?? new List<Link>()).Any();
					}
				}
				catch
				{
				}

				return contentNode.Value<Link>(propertyAlias) != null;
			}

			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.BlockList", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					if (contentNode.Value<IEnumerable<BlockListItem>>(propertyAlias) != null)
					{
						return (contentNode.Value<IEnumerable<BlockListItem>>(propertyAlias) ?? new List<BlockListItem>()).Any();
					}
				}
				catch
				{
				}

				return contentNode.Value<BlockListItem>(propertyAlias) != null;
			}

			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.NestedContent", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					if (contentNode.Value<IEnumerable<IPublishedElement>>(propertyAlias) != null)
					{
						return (contentNode.Value<IEnumerable<IPublishedElement>>(propertyAlias) ?? new List<IPublishedElement>()).Any();
					}
				}
				catch
				{
				}

				return contentNode.Value<IPublishedElement>(propertyAlias) != null;
			}

			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.MultiNodeTreePicker", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					if (contentNode.Value<IEnumerable<IPublishedContent>>(propertyAlias) != null)
					{
						return (contentNode.Value<IEnumerable<IPublishedContent>>(propertyAlias) ?? new List<IPublishedContent>()).Any();
					}
				}
				catch
				{
				}

				return contentNode.Value<IPublishedContent>(propertyAlias) != null;
			}

			if (prop != null && prop.PropertyType.EditorAlias.Equals("Umbraco.TrueFalse", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			return contentNode.Value<string>(propertyAlias).HasValue();
		}
		catch
		{
		}

		return false;
	}

	/// <summary>
	/// PickerValue.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <param name="culture"></param>
	/// <param name="segment"></param>
	/// <param name="fallback"></param>
	/// <param name="defaultValue"></param>
	/// <returns>
	/// The Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent.
	/// </returns>
	public static IPublishedContent? PickerValue(this IPublishedContent? contentNode, string propertyAlias, string? culture = null, string? segment = null, Fallback fallback = default(Fallback), IPublishedContent? defaultValue = null)
	{
		if (contentNode == null)
		{
			return null;
		}

		// you probably don't want to use this in combination with Fallback.To(Fallback.DefaultValue)
		return contentNode.Value<IPublishedContent>(propertyAlias, culture, segment, fallback, defaultValue);
	}

	/// <summary>
	/// PickerValue.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <returns>
	/// The Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent.
	/// </returns>
	public static IPublishedContent? PickerValue(this IPublishedElement? contentNode, string propertyAlias, string? culture = null, string? segment = null, Fallback fallback = default(Fallback), IPublishedContent? defaultValue = null)
	{
		if (contentNode == null)
		{
			return null;
		}

		// you probably don't want to use this in combination with Fallback.To(Fallback.DefaultValue)
		return contentNode.Value<IPublishedContent>(propertyAlias, culture, segment, fallback, defaultValue);
	}

	/// <summary>
	/// SafeMediaPickerItemUrl.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <param name="width">
	/// The width (optional).
	/// </param>
	/// <param name="quality">
	/// The quality (optional).
	/// </param>
	/// <param name="defaultValue">
	/// The default value.
	/// </param>
	/// <returns>
	/// The System.String.
	/// </returns>
	public static string SafeMediaPickerItemUrl(this IPublishedContent? contentNode, string propertyAlias, int width = 0, int quality = 0, string defaultValue = "")
	{
		// Returns empty when the node is null; only the node-present path applies defaultValue.
		var result = string.Empty;

		if (contentNode != null)
		{
			result = SafePickerItemUrl(contentNode, propertyAlias, defaultValue);
			// SafePickerItemUrl can return an empty URL from Url(), which ?? does not replace, so
			// an empty result falls back to the default here.
			if (result.IsEmpty())
			{
				result = defaultValue;
			}

			// The query is also appended to defaultValue, so a default image URL is resized the
			// same way as a picked one.
			if (result.HasValue())
			{
				// append width and/or quality
				if (width > 0 || quality > 0)
				{
					if (width > 0)
					{
						// The separator is chosen again before each parameter, so a URL that has
						// no query string gets "?width=300&quality=80", and one that already has
						// "?a=1" gets "&width=300&quality=80".
						result += result.Contains('?') ? "&" : "?";
						result += "width=" + width.ToString();
					}

					if (quality > 0)
					{
						result += result.Contains('?') ? "&" : "?";
						result += "quality=" + quality.ToString();
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// SafeMediaPickerItemUrl.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <param name="width">
	/// The width (optional).
	/// </param>
	/// <param name="quality">
	/// The quality (optional).
	/// </param>
	/// <param name="defaultValue">
	/// The default value.
	/// </param>
	/// <returns>
	/// The System.String.
	/// </returns>
	public static string SafeMediaPickerItemUrl(this IPublishedElement? contentNode, string propertyAlias, int width = 0, int quality = 0, string defaultValue = "")
	{
		var result = string.Empty;

		if (contentNode != null)
		{
			result = SafePickerItemUrl(contentNode, propertyAlias, defaultValue);
			if (result.IsEmpty())
			{
				result = defaultValue;
			}

			if (result.HasValue())
			{
				// append width and/or quality
				if (width > 0 || quality > 0)
				{
					if (width > 0)
					{
						result += result.Contains("?") ? "&" : "?";
						result += "width=" + width.ToString();
					}

					if (quality > 0)
					{
						result += result.Contains("?") ? "&" : "?";
						result += "quality=" + quality.ToString();
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// SafePickerItemUrl.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <param name="defaultValue">
	/// The default Value.
	/// </param>
	/// <returns>
	/// The System.String.
	/// </returns>
	public static string SafePickerItemUrl(this IPublishedContent? contentNode, string propertyAlias, string defaultValue = "")
	{
		// The availability check comes first so a picker with no value returns the default without
		// any conversion being attempted.
		if (contentNode == null || !contentNode.PropAvailable(propertyAlias))
		{
			return defaultValue;
		}

		// you probably don't want to use this in combination with Fallback.To(Fallback.DefaultValue)
		IPublishedContent? item = contentNode.PickerValue(propertyAlias);

		// An item whose Url() returns an empty string is returned as empty, not as defaultValue.
		return item?.Url() ?? defaultValue;
	}

	/// <summary>
	/// SafePickerItemUrl.
	/// </summary>
	/// <param name="contentNode">
	/// The content node.
	/// </param>
	/// <param name="propertyAlias">
	/// The property alias.
	/// </param>
	/// <param name="defaultValue">
	/// The default Value.
	/// </param>
	/// <returns>
	/// The System.String.
	/// </returns>
	public static string SafePickerItemUrl(this IPublishedElement? contentNode, string propertyAlias, string defaultValue = "")
	{
		if (contentNode == null || !contentNode.PropAvailable(propertyAlias))
		{
			return defaultValue;
		}

		// you probably don't want to use this in combination with Fallback.To(Fallback.DefaultValue)
		IPublishedContent? item = contentNode.PickerValue(propertyAlias);

		return item?.Url() ?? defaultValue;
	}

	/// <summary>
	/// GetMediaFolderId
	/// </summary>
	/// <param name="umbracoContext"></param>
	/// <param name="folderName">The folder name to match e.g. "newsletters"</param>
	/// <returns>The folder id of the named folder. Will return -1 if not found.</returns>
	public static int GetMediaFolderId(this IUmbracoContext umbracoContext, string folderName)
	{
		// -1 is the sentinel for not found; callers must test it before using the value as a media
		// id.
		int folderId = -1;

		// A null context or media cache gives -1 rather than throwing.
		if (umbracoContext == null || umbracoContext.Media == null)
		{
			return folderId;
		}

		foreach (IPublishedContent o in umbracoContext.Media.GetAtRoot())
		{
			// Once a match is found, the remaining roots are still looped but no longer searched,
			// so the first match in root order wins. Names are compared with ordinal,
			// case-sensitive string equality.
			if (folderId == -1)
			{
				// Walks the whole subtree of each root, so a folder found at any depth counts and
				// the cost grows with the size of the media library.
				IPublishedContent? mediaFolder = o.DescendantsOrSelf().FirstOrDefault(x => x.Name == folderName);
				if (mediaFolder != null)
				{
					folderId = mediaFolder.Id;
				}
			}
		}
		return folderId;
	}

	/// <summary>
	/// GetLinkProps.
	/// </summary>
	/// <param name="content">
	/// The content.
	/// </param>
	/// <param name="propName">
	/// The prop name.
	/// </param>
	/// <param name="url">
	/// The url.
	/// </param>
	/// <param name="target">
	/// The target.
	/// </param>
	/// <param name="title">
	/// The title.
	/// </param>
	/// <param name="defaultUrl">
	/// The default url (optional).
	/// </param>
	/// <param name="defaultTarget">
	/// The default target (optional).
	/// </param>
	/// <param name="defaultTitle">
	/// The default title (optional).
	/// </param>
	public static void GetLinkProps(this IPublishedElement? content, string propName, out string url, out string target, out string title, string defaultUrl = "#", string defaultTarget = "_self", string defaultTitle = "")
	{
		url = defaultUrl;
		target = defaultTarget;
		title = defaultTitle;

		// Every early return leaves the caller's defaults in place, so url is "#" and target is
		// "_self" unless told otherwise.
		if (content == null || !propName.HasValue() || !content.PropAvailable(propName))
		{
			return;
		}

		// Reads a single Link, so a property that holds a collection of links yields null here and
		// the defaults are kept.
		Link? link = content.Value<Link>(propName);

		if (link == null)
		{
			return;
		}

		// Once a link exists, its null parts become empty strings rather than the defaults, so a
		// link that has no target produces an empty target, not "_self".
		url = link.Url ?? string.Empty;
		target = link.Target ?? string.Empty;
		title = link.Name ?? string.Empty;
	}

	public static void GetLinkProps(this Link? link, out string url, out string target, out string title, string defaultUrl = "#", string defaultTarget = "_self", string defaultTitle = "")
	{
		url = defaultUrl;
		target = defaultTarget;
		title = defaultTitle;

		if (link == null)
		{
			return;
		}

		// Same rule as the property overload: defaults apply only when the link itself is null.
		url = link.Url ?? string.Empty;
		target = link.Target ?? string.Empty;
		title = link.Name ?? string.Empty;
	}
}
