#region " Imports "
using Humanizer;
using System.Drawing;
using System.Text.Json;
using Jalsanex.Extensions;
using Jalsanex.Models;
using Jalsanex.Models.Settings;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Media;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Extensions;

#endregion

namespace Jalsanex.Helpers;

/// <summary>Helper class for images.</summary>
public static class ImageHelpers
{
    #region " Methods "
    /// <summary>Determines whether a media item has an image assigned to it.</summary>
    /// <param name="mediaWithCrops">Umbraco.CMS.Core.Models.MediaWithCrops object.</param>
    /// <returns>True if media item has image, else false.</returns>
    public static bool HasImage(this MediaWithCrops mediaWithCrops)
        => !string.IsNullOrEmpty(mediaWithCrops?.LocalCrops.Src);

    /// <summary>Gets the checksum value for an image.</summary>
    /// <param name="content">Umbraco.Cms.Core.Models.IContent object.</param>
    /// <param name="propertyAlias">Alias of the property.</param>
    /// <param name="culture">Specific culture for localization. Optional.</param>
    /// <returns>Checksum value.</returns>
    public static string GetImageCropperCrc(this GlobalStateService globalStateService, IContent? content, string propertyAlias, string? culture = null)
    {
        var value = string.Empty;
        // The edited value, not the published one, is read and parsed. An empty value or null
        // content gives an empty checksum.
        if (content is not null && !string.IsNullOrEmpty(content.GetEditedValue<string>(propertyAlias, null, culture)))
        {
            var imageCropperValue = JsonSerializer.Deserialize<ImageCropperValue>(content.GetEditedValue<string>(propertyAlias, null, culture) ?? string.Empty, globalStateService.CaseInsensitiveJsonSerializerOptions);
            if (imageCropperValue is not null)
                value = _GetImageCropperCrc(globalStateService, imageCropperValue);
        }
        return value;
    }

    /// <summary>Gets the checksum value for an image.</summary>
    /// <param name="content">Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent object.</param>
    /// <param name="propertyAlias">Alias of the property.</param>
    /// <param name="culture">Specific culture for localization. Optional.</param>
    /// <param name="segment">Segment. Optional.</param>
    /// <param name="fallback">Umbraco.Cms.Core.Models.PublishedContent.Fallback object. Optional.</param>
    /// <returns>Checksum value.</returns>
    public static string GetImageCropperCrc(this GlobalStateService globalStateService, IPublishedContent? content, string propertyAlias, string? culture = null, string? segment = null, Fallback fallback = default)
    {
        var value = string.Empty;
        // The published value is read for the given culture, segment and fallback. An empty value
        // or null content gives an empty checksum.
        if (content is not null && !string.IsNullOrEmpty(content.Value<string>(propertyAlias, culture, segment, fallback)))
        {
            var imageCropperValue = JsonSerializer.Deserialize<ImageCropperValue>(content.Value<string>(propertyAlias, culture, segment, fallback) ?? string.Empty, globalStateService.CaseInsensitiveJsonSerializerOptions);
            if (imageCropperValue is not null)
                value = _GetImageCropperCrc(globalStateService, imageCropperValue);
        }
        return value;
    }

    /// <summary>Gets the checksum value for an image.</summary>
    /// <param name="crop">Umbraco.Cms.Core.PropertyEditors.ValueConverters.ImageCropperValue.</param>
    /// <returns>Checksum value.</returns>
    private static string _GetImageCropperCrc(this GlobalStateService globalStateService, ImageCropperValue crop)
    {
        string value = string.Empty;
        string imagePath = (crop is not null ? crop.Src.MapPath(globalStateService.WebHostEnvironment) : null) ?? string.Empty;
        // Without crops or a focal point, no crop checksum is produced, and only the file checksum
        // can be returned.
        if (crop is not null && crop.Crops is not null && crop.FocalPoint is not null)
        {
            // The checksum input is built as "left,top", then for each crop "|alias", then
            // "|x1,x2,y1,y2" only when the crop has coordinates, then "|WxH". Changing the format
            // or the order of the crops changes every stored checksum.
            string imageCropperProperties = crop.FocalPoint.Left.ToString() + "," + crop.FocalPoint.Top.ToString();
            foreach (ImageCropperValue.ImageCropperCrop cropData in crop.Crops)
            {
                imageCropperProperties += (!string.IsNullOrEmpty(imageCropperProperties) ? "|" : string.Empty) + cropData.Alias;
                if (cropData.Coordinates?.X1 != null)
                    imageCropperProperties += "|" + cropData.Coordinates.X1.ToString() + "," + cropData.Coordinates.X2.ToString() + "," + cropData.Coordinates.Y1.ToString() + "," + cropData.Coordinates.Y2.ToString();
                imageCropperProperties += "|" + cropData.Width.ToString() + "x" + cropData.Height.ToString();
            }
            // The crop checksum comes first. The file checksum is appended after a "-" only when a
            // crop checksum already exists, giving "crop-file", "crop" or "file" alone.
            if (!string.IsNullOrEmpty(imageCropperProperties))
                value += Jalsanex.Extensions.Secrets.Crc32(imageCropperProperties).ToString();
        }
        // If the mapped path is missing, the result is the crop checksum alone, or empty when
        // there is no crop checksum either.
        if (!System.IO.File.Exists(imagePath))
            return value;
        byte[] fileData = System.IO.File.ReadAllBytes(imagePath);
        value += (!string.IsNullOrEmpty(value) ? "-" : string.Empty) + Jalsanex.Extensions.Secrets.Crc32(fileData).ToString();
        return value;
    }

    /// <summary>Gets the URL for an image, if any.</summary>
    /// <param name="content">Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent object for SiteSettings.</param>
    /// <param name="propertyAlias">Alias of the property to look for the image in.</param>
    /// <param name="cropAlias">Alias of the crop to use for the report.</param>
    /// <param name="returnNull">Whether the method returns Null if no image is found.</param>
    /// <param name="culture">Specific culture for localization. Optional.</param>
    /// <param name="segment">Segment.</param>
    /// <param name="fallback">Umbraco.Cms.Core.Models.PublishedContent.Fallback object.</param>
    /// <returns>URL of the image, or returns Null / string.Empty if no image is found.</returns>
    public static string SafeCropUrl(
        this IPublishedContent content, string propertyAlias, string cropAlias,
        bool returnNull = false,
        string? culture = null, string? segment = null, Fallback fallback = default
    )
    {
        string url = string.Empty;

        if (content is not null && content.HasValue(propertyAlias, culture, segment, fallback))
        {
            try
            {
                // Any exception from crop URL generation is swallowed, and the result becomes
                // empty or null.
                url = content.GetCropUrl(propertyAlias, cropAlias, UrlMode.Relative) ?? string.Empty;
            }
            catch
            {
                // Fail silently
            }
        }

        // Null is returned only when the caller asks for it. Otherwise an empty string means no
        // image.
        if (returnNull && url == string.Empty)
            return null;
        else
            return url;
    }

    /// <summary>
    /// Returns the media image URL using the Umbraco.CMS.Core.Models.PublishedContent.MediaWithCrops object.
    /// </summary>
    /// <param name="media">Umbraco.Cms.Core.Models.MediaWithCrops object.</param>
    /// <param name="cropAlias">Crop alias.</param>
    /// <param name="culture">Language culture. Typically "en-NZ".</param>
    /// <returns>Image URL, or string.Empty if none.</returns>
    public static string GetMediaImageSrc(this MediaWithCrops media, string cropAlias = "", string? culture = null)
    {
        if (media is not null)
        {
            // An empty crop alias gives the plain media URL for the culture instead of a crop URL.
            if (!string.IsNullOrEmpty(cropAlias))
            {
                return media.GetCropUrl(cropAlias, UrlMode.Relative) ?? string.Empty;
            }
            else
            {
                return media.MediaUrl(culture) ?? string.Empty;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the media image URL using a published media image.
    /// </summary>
    /// <param name="media">Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent object of a media item.</param>
    /// <param name="propertyAlias">Alias of the property to source the MediaWithCrops object from.</param>
    /// <param name="cropAlias">Crop alias if any.</param>
    /// <param name="culture">Language culture. Typically "en-NZ".</param>
    /// <param name="segment">Segment.</param>
    /// <param name="fallback">Umbraco.Cms.Core.Models.PublishedContent.Fallback object.</param>
    /// <returns>Image URL, or string.Empty if none.</returns>
    public static string GetMediaImageSrc(
        this IPublishedElement media, string propertyAlias, string cropAlias = "",
        string? culture = null, string? segment = null, Fallback fallback = default
    )
    {
        MediaWithCrops mediaWithCrops = media is not null ? media.Value<MediaWithCrops>(propertyAlias, culture, segment, fallback) : null;
        if (mediaWithCrops is not null)
        {
            // An empty crop alias gives the plain media URL for the culture instead of a crop URL.
            if (!string.IsNullOrEmpty(cropAlias))
            {
                return mediaWithCrops.GetCropUrl(cropAlias, UrlMode.Relative) ?? string.Empty;
            }
            else
            {
                return mediaWithCrops.MediaUrl(culture) ?? string.Empty;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the image URL that should be used for the media picker "darkModeImage" versions of the image.
    /// </summary>
    /// <param name="media">Umbraco.Cms.Core.Models.MediaWithCrops object.</param>
    /// <param name="darkModeImagePropertyAlias">Alias of the media picker with the image to be displayed in dark mode.</param>
    /// <param name="cropAlias">Crop alias.</param>
    /// <param name="culture">Language culture. Typically "en-NZ".</param>
    /// <param name="segment">Segment.</param>
    /// <returns>Image URL, or string.Empty if none.</returns>
    public static string GetMediaDarkModeImageSrc(this MediaWithCrops media, string darkModeImagePropertyAlias, GlobalStateService globalStateService, string cropAlias = "", string? culture = null, string? segment = null)
    {
        string imageSrc = string.Empty;
        // A missing property gives null here rather than false, so execution continues. The checks
        // that follow return empty for that case.
        if (media is null || media.GetProperty(darkModeImagePropertyAlias)?.HasValue(culture, segment) == false)
            return imageSrc;
        // Get the original image, search and replace any crop alias information
        var darkModeValue = media.GetProperty(darkModeImagePropertyAlias)?.GetSourceValue(culture, segment);
        // The source value must be the raw image cropper JSON. Anything else deserializes to null,
        // and the method returns empty.
        if (darkModeValue is null || string.IsNullOrEmpty(darkModeValue.ToString()))
            return imageSrc;
        // Get the raw ImageCropperValue from the ImageCropper editor specifically.
        ImageCropperValue imageCropperValue = JsonSerializer.Deserialize<ImageCropperValue>(darkModeValue as string, globalStateService.CaseInsensitiveJsonSerializerOptions);
        if (imageCropperValue is null)
            return imageSrc;
        // The query string of this media item's own crop URL is reused, so the dark image gets the
        // same crop and size parameters as the light one.
        string cropURL = media.GetCropUrl(cropAlias, UrlMode.Relative) ?? string.Empty;
        string queryString = string.Empty;
        if (cropURL.Contains('?')) queryString = cropURL.IndexOf('?') > -1 ? cropURL.Substring(cropURL.IndexOf('?'), cropURL.Length - cropURL.IndexOf('?')) : string.Empty;
        // A "?" is always present, so the result ends in a bare "?" when the crop URL has no
        // query.
        if (!queryString.StartsWith('?')) queryString = "?" + queryString;
        imageSrc = imageCropperValue.Src + queryString;
        return imageSrc;
    }

    /// <summary>
    /// Returns the image URL that should be used for the media picker "darkModeImage" versions of the image.
    /// </summary>
    /// <param name="media">Umbraco.Cms.Core.Models.PublishedContent.IPublishedContent object of a media item.</param>
    /// <param name="propertyAlias">Alias of the property to source the MediaWithCrops object from.</param>
    /// <param name="darkModeImagePropertyAlias">Alias of the media picker with the image to be displayed in dark mode.</param>
    /// <param name="cropAlias">Crop alias if any.</param>
    /// <param name="culture">Language culture. Typically "en-NZ".</param>
    /// <param name="segment">Segment.</param>
    /// <param name="fallback">Umbraco.Cms.Core.Models.PublishedContent.Fallback object.</param>
    /// <returns>Image URL, or string.Empty if none.</returns>
    public static string GetMediaDarkModeImageSrc(this IPublishedElement media, string propertyAlias, string darkModeImagePropertyAlias, GlobalStateService globalStateService, string cropAlias = "", string? culture = null, string? segment = null, Fallback fallback = default)
    {
        string imageSrc = string.Empty;
        MediaWithCrops mediaWithCrops = media is not null ? media.Value<MediaWithCrops>(propertyAlias, culture, segment, fallback) : null;
        var darkModeMediaProperty = mediaWithCrops?.GetProperty(darkModeImagePropertyAlias);
        if (mediaWithCrops is null || darkModeMediaProperty is null || darkModeMediaProperty.HasValue() == false)
            return imageSrc;
        // Get the original image, search and replace any crop alias information
        var darkModeValue = darkModeMediaProperty.GetSourceValue(culture, segment);
        if (darkModeValue is null || string.IsNullOrEmpty(darkModeValue.ToString()))
            return imageSrc;
        // Get the raw ImageCropperValue from the ImageCropper editor specifically.
        ImageCropperValue imageCropperValue = JsonSerializer.Deserialize<ImageCropperValue>(darkModeValue as string, globalStateService.CaseInsensitiveJsonSerializerOptions);
        if (imageCropperValue is null)
            return imageSrc;
        // The query string of this media item's own crop URL is reused, so the dark image gets the
        // same crop and size parameters as the light one.
        string cropURL = mediaWithCrops.GetCropUrl(cropAlias, UrlMode.Relative) ?? string.Empty;
        string queryString = string.Empty;
        if (cropURL.Contains('?')) queryString = cropURL.IndexOf('?') > -1 ? cropURL.Substring(cropURL.IndexOf('?'), cropURL.Length - cropURL.IndexOf('?')) : string.Empty;
        // A "?" is always present, so the result ends in a bare "?" when the crop URL has no
        // query.
        if (!queryString.StartsWith('?')) queryString = "?" + queryString;
        imageSrc = imageCropperValue.Src + queryString;
        return imageSrc;
    }

    /// <summary>
    /// Returns the image URL that should be used for the media picker "darkModeImage" versions of the image.
    /// </summary>
    /// <param name="media">Umbraco.Cms.Core.Models.IMedia object.</param>
    /// <param name="darkModeImagePropertyAlias">Alias of the media picker with the image to be displayed in dark mode.</param>
    /// <param name="culture">Language culture. Typically "en-NZ".</param>
    /// <param name="segment">Segment.</param>
    /// <returns>Image URL, or string.Empty if none.</returns>
    public static string GetMediaDarkModeImageSrc(this IMedia media, string darkModeImagePropertyAlias, GlobalStateService globalStateService, string? culture = null, string? segment = null)
    {
        string imageSrc = string.Empty;
        if (media?.Properties[darkModeImagePropertyAlias] is null) return imageSrc;
        // Get the original image, search and replace any crop alias information
        var darkModeValue = media.Properties[darkModeImagePropertyAlias]?.GetValue(culture, segment, true);
        if (darkModeValue is null) return imageSrc;
        // Get the raw ImageCropperValue from the ImageCropper editor specifically.
        ImageCropperValue imageCropperValue = JsonSerializer.Deserialize<ImageCropperValue>(darkModeValue as string, globalStateService.CaseInsensitiveJsonSerializerOptions);
        // Unlike the other overloads, this one returns the dark image Src with no crop query
        // string.
        if (imageCropperValue is not null && !string.IsNullOrEmpty(imageCropperValue.Src)) imageSrc = imageCropperValue.Src ?? string.Empty;
        return imageSrc;
    }

    public static string SimpleImageMarkup(this IPublishedElement content, string propName, WebAppService websiteSettings, SimpleImageSettings imageSettings, string? culture = null, string? segment = null)
    {
        string value = string.Empty;
        if (content is not null && !string.IsNullOrEmpty(propName))
            value = content.Value<MediaWithCrops>(propName, culture).SimpleImageMarkup(websiteSettings, imageSettings, culture, segment);
        return value;
    }
    public static string SimpleImageMarkup(this MediaWithCrops mediaWithCrops, WebAppService webAppSettings, SimpleImageSettings imageSettings, string? culture = null, string? segment = null, Fallback fallback = default)
    {
        string result = string.Empty;
        // Missing settings or missing media content give an empty string, not markup.
        if (webAppSettings is null) return result;
        if (mediaWithCrops?.Content is null) return result;
        // The id is made from a new Guid on every call, so the theme styles below target only this
        // one img element.
        string imgID = Jalsanex.Extensions.Strings.GuidToId(Guid.NewGuid());
        string linkTag = string.Empty;
        string linkTagClose = string.Empty;
        string imageTag;
        string safeSrcDark = string.Empty;
        // The script is normalized to end with "; ", so that the emptiness check below can strip
        // it back off. A script that is only whitespace or semicolons produces no onclick
        // attribute.
        string clickScriptAttr = imageSettings.ClickScript.WithShortCodes(webAppSettings.UmbracoContext, webAppSettings.GlobalStateService, true)
                .Trim().TrimEnd(';') + "; ";
        clickScriptAttr = clickScriptAttr.ForAttribute();
        if (string.IsNullOrEmpty(clickScriptAttr.Trim().TrimEnd(';')))
            clickScriptAttr = string.Empty;
        else
            clickScriptAttr = " onclick=\"" + clickScriptAttr + "\"";
        string safeSrc = mediaWithCrops.LocalCrops.Src;
        // SVG files are served as they are, without width or quality parameters.
        if (safeSrc is not null && !safeSrc.InvariantEndsWith(".svg"))
        {
            string imageQSParam = "?width=" + GetSafeImagePixelWidth(mediaWithCrops.Content.SafeValue<decimal>("aspectRatio", decimal.Zero), imageSettings.ImageWidthPixels).ToString() + "&quality=" + imageSettings.ImageQualityPct.ToString();
            // The dark width uses darkModeAspectRatio only when a dark image is set. Otherwise it
            // falls back to the light image's aspect ratio.
            string imageQSParamDark = "?width=" + GetSafeImagePixelWidth((mediaWithCrops.Content.HasValue("darkModeImage", culture, segment, fallback) ? mediaWithCrops.Content.SafeValue<decimal>("darkModeAspectRatio", decimal.Zero) : mediaWithCrops.Content.SafeValue<decimal>("aspectRatio", decimal.Zero)), imageSettings.ImageWidthPixels).ToString() + "&quality=" + imageSettings.ImageQualityPct.ToString();
            safeSrc = mediaWithCrops.LocalCrops.Src + imageQSParam;
            safeSrcDark = mediaWithCrops.Content.SafeMediaPickerItemUrl("darkModeImage", 0, 0, string.Empty) + imageQSParamDark;
            if (!string.IsNullOrEmpty(imageSettings.MediaCropName))
            {
                // A named crop replaces the width-based URL. Quality is added only when the crop
                // URL already has a query and does not already carry a quality parameter.
                safeSrc = mediaWithCrops.GetCropUrl(imageSettings.MediaCropName, UrlMode.Relative) ?? safeSrc;
                if (safeSrc.Contains('?') && !safeSrc.InvariantContains("&quality="))
                    safeSrc += "&quality=" + imageSettings.ImageQualityPct.ToString();
                // The dark image takes the same query as the light crop, so both render at
                // matching size.
                safeSrcDark = mediaWithCrops.Content.SafeMediaPickerItemUrl("darkModeImage", 0, 0, string.Empty) + safeSrc.QueryString();
            }
            // A dark URL that is empty, or that starts with '?', means there is no dark image.
            // Using the light URL then lets the identical-source check skip the theme styles.
            if (string.IsNullOrEmpty(safeSrcDark) || safeSrcDark.StartsWith('?'))
                safeSrcDark = safeSrc;
        }
        else
        {
            safeSrc = mediaWithCrops.LocalCrops.Src;
            safeSrcDark = mediaWithCrops.Content.SafeMediaPickerItemUrl("darkModeImage", 0, 0, string.Empty);
            if (string.IsNullOrEmpty(safeSrcDark))
                safeSrcDark = safeSrc;
        }
        // When a link is set, the click script goes on the anchor. Otherwise it goes on the img
        // element.
        if (!string.IsNullOrEmpty(imageSettings.LinkUrl))
        {
            string linkTitle = string.Empty;
            if (!string.IsNullOrEmpty(imageSettings.LinkTitle))
                linkTitle = imageSettings.LinkTitle.WithShortCodes(webAppSettings.UmbracoContext, webAppSettings.GlobalStateService, true).ForAttribute();
            linkTag = $"<a href=\"{imageSettings.LinkUrl}\" raw-url=\"{imageSettings.LinkUrl}\" class=\"{imageSettings.LinkCssClass}\" title=\"{linkTitle}\" target=\"{imageSettings.LinkTarget}\"{clickScriptAttr}>";
            linkTagClose = "</a>";
        }
        string imageDescription = string.Empty;
        if (!string.IsNullOrEmpty(imageSettings.ImageDescription))
            imageDescription = imageSettings.ImageDescription.WithShortCodes(webAppSettings.UmbracoContext, webAppSettings.GlobalStateService, true).ForAttribute();
        // Limits are in rems with two decimals. A minimum of 0 or less, or a maximum of 9999 or
        // more, emits no rule. The pointer cursor is added only when the img itself carries the
        // click script.
        imageTag = $"<img id=\"{imgID}\" class=\"{imageSettings.ImageCssClass}\" src=\"{safeSrc}\" alt=\"{imageDescription}\" raw-url=\"{safeSrc}\"{(string.IsNullOrEmpty(imageSettings.LinkUrl) ? clickScriptAttr : String.Empty)} style=\"{((imageSettings.MinWidthRems > 0 ? $"min-width: {imageSettings.MinWidthRems.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}rem; " : String.Empty) + (imageSettings.MaxWidthRems < 9999 ? $"max-width: {imageSettings.MaxWidthRems.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}rem;" : String.Empty) + (imageSettings.MinHeightRems > 0 ? $"min-height: {imageSettings.MinHeightRems.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}rem; " : String.Empty) + (imageSettings.MaxHeightRems < 9999 ? $"max-height: {imageSettings.MaxHeightRems.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}rem;" : String.Empty)).Trim() + (string.IsNullOrEmpty(imageSettings.LinkUrl) && !string.IsNullOrEmpty(clickScriptAttr) ? " cursor: pointer;" : String.Empty)}\" />";

        result = linkTag + imageTag + linkTagClose;

        // When there is no distinct dark image, no style block is emitted.
        if (safeSrc == safeSrcDark) return result;
        // The "media" mode follows only the operating system colour scheme.
        if (webAppSettings.SfumatoDarkMode.InvariantEquals("media"))
        {
            result += $"<style>\n\n    #{imgID} {{\n        content:url('{safeSrc}');\n    }}\n\n    @media (prefers-color-scheme: dark) {{\n        #{imgID} {{\n            content:url('{safeSrcDark}');\n        }}\n    }}\n    \n</style>";
        }
        else if (webAppSettings.SfumatoUseAutoTheme)
        {
            // With auto theme enabled, the html.theme-dark class forces the dark image, and
            // html.theme-auto defers to the operating system preference.
            result += $"<style>\n\n    #{imgID} {{\n        content:url('{safeSrc}');\n    }}\n\n    html.theme-dark #{imgID} {{\n        content:url('{safeSrcDark}');\n    }}\n    \n    @media (prefers-color-scheme: dark) {{\n        html.theme-auto #{imgID} {{\n            content:url('{safeSrcDark}');\n        }}\n    }}\n    \n</style>";
        }
        else
        {
            // Otherwise only the html.theme-dark class switches to the dark image.
            result += $"<style>\n\n    #{imgID} {{\n        content:url('{safeSrc}');\n    }}\n\n    html.theme-dark #{imgID} {{\n        content:url('{safeSrcDark}');\n    }}\n    \n</style>";
        }

        return result;
    }

    public static int GetSafeImagePixelWidth(decimal aspectRatio, int maxWidth)
    {
        int imageWidth = maxWidth;
        // Widths of 960 pixels or less are returned unchanged, whatever the aspect ratio.
        if (maxWidth <= 960) return imageWidth;
        // The three checks run in order and each can overwrite the one before, so the narrowest
        // matching band wins. For example, with maxWidth 1600, a ratio of 1.1 gives floor(1600 /
        // 1.3333) = 1200, a ratio of 0.9 gives about nine sixteenths of 1600, and a ratio of 0.5
        // gives 1600 / 3 = 533. A ratio of zero, which is what SafeValue supplies when aspectRatio
        // is unset, falls into the last band.
        if (aspectRatio <= 1.2M)
            imageWidth = (int)Math.Floor(maxWidth / 1.333333333333333);
        if (aspectRatio <= 1.0M)
            imageWidth = (int)Math.Floor(maxWidth / 1.777777777777778);
        // This uses integer division, so the result is truncated, for example 1000 / 3 = 333.
        if (aspectRatio < 0.75M)
            imageWidth = maxWidth / 3;
        return imageWidth;
    }
    #endregion // Methods
}
