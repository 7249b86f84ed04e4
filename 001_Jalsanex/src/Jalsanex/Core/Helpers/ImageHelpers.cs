/*
 * Builds image URLs and HTML for Umbraco media: plain and cropped media URLs, dark-mode URLs that
 * reuse the main crop's query string, a change fingerprint for image-cropper values, and a
 * complete img tag with optional link, inline size styles and a dark-theme CSS swap. The cropper
 * overloads read a property's JSON, deserialize it into an ImageCropperValue without regard to key
 * case, and pass it to the private fingerprint method. SimpleImageMarkup takes its widths from
 * GetSafeImagePixelWidth and its dark-mode source from the same image model.
 */
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Media;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Extensions;

namespace Jalsanex.Core.Helpers
{
    public static class ImageHelpers
    {
        /// <summary>
        /// Returns true when the media is non-null and LocalCrops.Src has a value; null media gives
        /// null, which the == true comparison turns into false.
        /// </summary>
        public static bool HasImage(this MediaWithCrops mediaWithCrops)
        {
            return mediaWithCrops?.LocalCrops.Src?.HasValue() == true;
        }
        /// <summary>
        /// Reads the edited (draft) value of the property, where the IPublishedContent overload
        /// below reads the published value. Returns an empty string when the content is null, the
        /// property is empty or the JSON deserializes to null.
        /// </summary>
        public static string GetImageCropperCrc(this IStateService stateService, IContent content, string propertyAlias)
        {
            var result = string.Empty;

            if (content != null && content.GetEditedValue<string>(propertyAlias)?.HasValue() == true)
            {
                // Detect its probably a cropped image URL
                var image = System.Text.Json.JsonSerializer.Deserialize<ImageCropperValue>(content.GetEditedValue<string>(propertyAlias) ?? string.Empty, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                if (image != null)
                {
                    result = stateService._GetImageCropperCrc(image);
                }
            }

            return result;
        }
        public static string GetImageCropperCrc(this IStateService stateService, IPublishedContent content, string propertyAlias)
        {
            var result = string.Empty;

            if (content != null && content.Value<string>(propertyAlias)?.HasValue() == true)
            {
                // Detect its probably a cropped image URL
                var image = System.Text.Json.JsonSerializer.Deserialize<ImageCropperValue>(content.Value<string>(propertyAlias) ?? string.Empty, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                if (image != null)
                {
                    result = stateService._GetImageCropperCrc(image);
                }
            }

            return result;
        }
        /// <summary>
        /// The fingerprint has two parts: a Crc32 of the focal point and crop settings, and a Crc32
        /// of the source file's bytes. For focal point 0.5,0.5 and one crop "thumb" with
        /// coordinates and size 300x200, the hashed text is "0.5,0.5|thumb|X1,X2,Y1,Y2|300x200".
        /// The result is "cropCrc-fileCrc", either part alone, or empty.
        /// </summary>
        private static string _GetImageCropperCrc(this IStateService stateService, ImageCropperValue? crop)
        {
            var result = string.Empty;

            // A null Src gives an empty path, which File.Exists rejects, so no file part is added.
            var path = Storage.MapPath(crop?.Src, stateService.WebHostEnvironment) ?? string.Empty;

            // Check the submitted file itself hasn't changed
            if (crop?.Crops != null && crop.FocalPoint != null)
            {
                // The focal point is put in first, so the text is never empty and a "|" separator
                // goes before every crop alias, the first one included.
                var stringToCrc = $"{crop.FocalPoint.Left},{crop.FocalPoint.Top}";

                foreach (var c in crop.Crops!)
                {
                    stringToCrc += (stringToCrc.HasValue()) ? "|" : string.Empty;
                    stringToCrc += $"{c.Alias}";
                    // Coordinates are added only when X1 is set; otherwise a crop contributes only
                    // its alias and size.
                    if (c.Coordinates?.X1 is not null)
                    {
                        stringToCrc += $"|{c.Coordinates.X1},{c.Coordinates.X2},{c.Coordinates.Y1},{c.Coordinates.Y2}";
                    }
                    stringToCrc += $"|{c.Width}x{c.Height}";
                }

                if (stringToCrc.HasValue())
                {
                    result += Secrets.Crc32(stringToCrc);
                }
            }

            // A missing file returns just the crop part, which is empty when there are no crops or
            // no focal point.
            if (!File.Exists(path))
            {
                return result;
            }

            var bytes = File.ReadAllBytes(path);

            // The hyphen is added only when a crop part exists, so a file-only fingerprint has no
            // leading "-".
            result += $"{((result.HasValue()) ? "-" : string.Empty)}{Secrets.Crc32(bytes)}";

            return result;
        }

        /// <summary>
        /// Returns the relative crop URL, or an empty string when the content or property is
        /// missing or cropping throws. With returnNull set, that empty string becomes null.
        /// </summary>
        public static string SafeCropUrl(this IPublishedContent content, string propertyAlias, string cropAlias, bool returnNull = false)
        {
            var result = string.Empty;

            if (content != null && content.HasValue(propertyAlias))
            {
                try
                {
			        // The empty catch makes any exception from GetCropUrl leave the result empty.
			        result = content.GetCropUrl(propertyAlias, cropAlias, UrlMode.Relative) ?? string.Empty;
                }
                catch { }
            }

            return (returnNull && result == string.Empty) ? null : result;
        }
        /// <summary>
        /// With a crop alias, returns the relative crop URL, or an empty string if that is null;
        /// otherwise returns the untransformed media URL.
        /// </summary>
        public static string GetMediaImageSrc(this MediaWithCrops media, string cropAlias = "")
        {
            if (media == null)
            {
                return string.Empty;
            }

            if (cropAlias.HasValue())
            {
                return media.GetCropUrl(cropAlias, UrlMode.Relative) ?? string.Empty;
            }

            return media.MediaUrl();
        }
        /// <summary>
        /// Same as the MediaWithCrops overload, but first reads the MediaWithCrops from the
        /// element's property; a null element or empty property gives an empty string.
        /// </summary>
        public static string GetMediaImageSrc(this IPublishedElement media, string propertyAlias, string cropAlias = "")
        {
            var file = (media?.Value<MediaWithCrops>(propertyAlias));
            if (file == null)
            {
                return string.Empty;
            }

            if (cropAlias.HasValue())
            {
                return file.GetCropUrl(cropAlias, UrlMode.Relative) ?? string.Empty;
            }

            return file.MediaUrl();
        }

        /// <summary>
        /// Returns the dark-mode image's Src followed by the query string of the main media's crop
        /// URL. For example, crop "/media/a.jpg?width=300" and dark Src "/media/b.jpg" give
        /// "/media/b.jpg?width=300".
        /// </summary>
        public static string GetMediaDarkModeImageSrc(this MediaWithCrops media, string darkModeImagePropertyAlias, string cropAlias = "")
        {
            var result = string.Empty;

            // If the property does not exist, ?. gives null, null == false is false, and execution
            // continues; the null check on the source value below then returns.
            if (media == null || media.GetProperty(darkModeImagePropertyAlias)?.HasValue() == false)
            {
                return result;
            }
            var darkmodeSrc = media.GetProperty(darkModeImagePropertyAlias)?.GetSourceValue();
            if (darkmodeSrc == null || darkmodeSrc.ToString().HasValue() == false)
            {
                return result;
            }
            var dmv = System.Text.Json.JsonSerializer.Deserialize<ImageCropperValue>((string)darkmodeSrc, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            if (dmv == null)
            {
                return result;
            }

            var crops = media.GetCropUrl(cropAlias, UrlMode.Relative) ?? string.Empty;

            var querystring = string.Empty;
            if(crops.Contains('?'))
            {
                querystring = crops.IndexOf('?') > -1 ? crops[crops.IndexOf('?')..] : string.Empty;
            }
            // When the crop URL has no query, querystring becomes a bare "?", so the result ends
            // in "?".
            if(!querystring.StartsWith('?'))
            {
                querystring = "?" + querystring;
            }

            result = dmv.Src + querystring;

            return result;
        }
        /// <summary>
        /// Same as the MediaWithCrops overload, but first reads the media from propertyAlias on the
        /// element; a missing media item, dark-mode property or value gives an empty string.
        /// </summary>
        public static string GetMediaDarkModeImageSrc(this IPublishedElement media, string propertyAlias, string darkModeImagePropertyAlias, string cropAlias = "")
        {
            var result = string.Empty;

            var file = (media?.Value<MediaWithCrops>(propertyAlias));
            var dmProp = file?.GetProperty(darkModeImagePropertyAlias);
            if (file == null || dmProp == null || dmProp.HasValue() == false)
            {
                return result;
            }
            var darkmodeSrc = dmProp.GetSourceValue();
            if(darkmodeSrc == null || darkmodeSrc.ToString().HasValue() == false)
            {
                return result;
            }
            var dmv = System.Text.Json.JsonSerializer.Deserialize<ImageCropperValue>((string)darkmodeSrc, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            if (dmv == null)
            {
                return result;
            }

            var crops = file.GetCropUrl(cropAlias, UrlMode.Relative) ?? string.Empty;

            var querystring = string.Empty;
            if(crops.Contains('?'))
            {
                querystring = crops.IndexOf('?') > -1 ? crops[crops.IndexOf('?')..] : string.Empty;
            }
            if(!querystring.StartsWith('?'))
            {
                querystring = "?" + querystring;
            }

            result = dmv.Src + querystring;

            return result;
        }

        /// <summary>
        /// Works on the editable IMedia and returns only the dark-mode Src with no query string. It
        /// returns empty when the property or its value is null, or when Src is empty.
        /// </summary>
        public static string GetMediaDarkModeImageSrc(this IMedia media, string darkModeImagePropertyAlias)
        {
            var result = string.Empty;

            if (media?.Properties[darkModeImagePropertyAlias] == null)
            {
                return result;
            }

            var darkmodeSrc = media?.Properties[darkModeImagePropertyAlias]?.GetValue();

            if (darkmodeSrc == null)
            {
                return result;
            }

            var dmv = System.Text.Json.JsonSerializer.Deserialize<ImageCropperValue>((string)darkmodeSrc, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            if (dmv != null && dmv.Src.HasValue())
            {
                result = dmv.Src ?? string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Reads the MediaWithCrops from propName and delegates. A null element or empty name gives
        /// an empty string.
        /// </summary>
        public static string SimpleImageMarkup(this IPublishedElement content, string propName, IStateService stateService, SimpleImageSettings settings)
        {
            var result = string.Empty;

            if (content != null && propName.HasValue())
            {
                var mediaWithCrops = content.Value<MediaWithCrops>(propName);
                result = mediaWithCrops.SimpleImageMarkup(stateService, settings);
            }
            return result;
        }
        public static string SimpleImageMarkup(this MediaWithCrops mediaWithCrops, IStateService stateService, SimpleImageSettings settings)
        {
            // Set defaults
            var result = string.Empty;

            if (stateService == null)
            {
                return result;
            }

            // Only Image and vector-graphics content produce markup; any other content type, or
            // null media, returns an empty string.
            if (mediaWithCrops?.Content is not Umbraco.Cms.Web.Common.PublishedModels.Image && mediaWithCrops?.Content is not Umbraco.Cms.Web.Common.PublishedModels.UmbracoMediaVectorGraphics)
            {
                return result;
            }

            // Each call gets a new id, so the scoped style block below targets this img tag alone.
            var imageId = Strings.GuidToId(Guid.NewGuid());
            var hrefStart = string.Empty;
            var hrefEnd = string.Empty;
            var imgSrc = string.Empty;
            var imgDarkModeSrc = string.Empty;

            // Adding "; " means empty script text becomes "; ", which the check below trims back
            // to empty so that no onclick attribute is written.
            var js = ShortCodeHelpers.ProcessShortCodes(settings.ClickScript, stateService, true).Trim().TrimEnd(';') + "; ";
            var clickScript = Strings.ForAttribute(js, "\"", "&quot;");
            if (string.IsNullOrEmpty(clickScript.Trim().TrimEnd(';')))
            {
                clickScript = string.Empty;
            }
            else
            {
                clickScript = " onclick=\"" + clickScript + "\"";
            }

            // Crops
            if (mediaWithCrops?.Content is Umbraco.Cms.Web.Common.PublishedModels.Image theImg)
            {
                var image = theImg as Umbraco.Cms.Web.Common.PublishedModels.Image;
                // Both widths go through GetSafeImagePixelWidth. The dark-mode width uses the dark
                // image's own aspect ratio when that image exists.
                var qsImg = $"?width={GetSafeImagePixelWidth(image.AspectRatio, settings.ImageWidthPixels)}&quality={settings.ImageQualityPct}";
                var qsDM = $"?width={GetSafeImagePixelWidth((image.DarkModeImage != null) ? image.DarkModeAspectRatio : image.AspectRatio, settings.ImageWidthPixels)}&quality={settings.ImageQualityPct}";

                imgSrc = (image.UmbracoFile?.Src ?? string.Empty) + qsImg;
                imgDarkModeSrc = (image.DarkModeImage?.Src ?? string.Empty) + qsDM;
                // A named crop replaces the width query with the crop URL. If the crop URL has a
                // query but no quality, quality is appended. The dark-mode file is then paired
                // with the crop's query through Strings.Right.
                if (settings.MediaCropName.HasValue())
                {
                    imgSrc = mediaWithCrops.GetCropUrl(settings.MediaCropName, UrlMode.Relative) ?? imgSrc;
                    if (imgSrc.Contains('?') && !imgSrc.Contains("&quality=", StringComparison.CurrentCultureIgnoreCase))
                    {
                        imgSrc += $"&quality={settings.ImageQualityPct}";
                    }
                    imgDarkModeSrc = (image.DarkModeImage?.Src ?? string.Empty) + Strings.Right(imgSrc, "?");
                }

                // Without a dark-mode image, the dark source is just a query string starting with
                // "?", so it falls back to the main source. Equal sources then skip the style
                // block.
                if (!imgDarkModeSrc.HasValue() || imgDarkModeSrc.StartsWith("?"))
                {
                    imgDarkModeSrc = imgSrc;
                }
            }
            else if (mediaWithCrops?.Content is Umbraco.Cms.Web.Common.PublishedModels.UmbracoMediaVectorGraphics theSvg)
            {
                var svg = theSvg as Umbraco.Cms.Web.Common.PublishedModels.UmbracoMediaVectorGraphics;
                // SVG sources get no width or quality query.
                imgSrc = svg?.UmbracoFile ?? string.Empty;
                imgDarkModeSrc = svg?.DarkModeImage ?? string.Empty;
                if (!imgDarkModeSrc.HasValue())
                {
                    imgDarkModeSrc = imgSrc;
                }
            }

            // With a link, the click script goes on the anchor; without one, it goes on the img,
            // which also gets cursor: pointer.
            if (settings.LinkUrl.HasValue())
            {
                var linkTitle = string.Empty;
                if (settings.LinkTitle.HasValue())
                {
                    linkTitle = Strings.ForAttribute(ShortCodeHelpers.ProcessShortCodes(settings.LinkTitle, stateService, true), "\"", "&quot;");
                }
                // Href
                hrefStart = $"<a href=\"{settings.LinkUrl}\" raw-url=\"{settings.LinkUrl}\" class=\"{settings.LinkCssClass}\" title=\"{linkTitle}\" target=\"{settings.LinkTarget}\"{clickScript}>";
                hrefEnd = "</a>";
            }

            // Description
            var imageDescription = string.Empty;
            if (settings.ImageDescription.HasValue())
            {
                imageDescription = Strings.ForAttribute(ShortCodeHelpers.ProcessShortCodes(settings.ImageDescription, stateService, true), "\"", "&quot;");
            }

            // Sizes are formatted with invariant culture and "F2", so MinWidthRems 2 gives
            // "min-width: 2.00rem; ". A minimum is written only when it is above 0, and a maximum
            // only when it is below 9999.
            result = $"{hrefStart}<img id=\"{imageId}\" class=\"{settings.ImageCssClass}\" src=\"{imgSrc}\" alt=\"{imageDescription}\" raw-url=\"{imgSrc}\"{((settings.LinkUrl.IsEmpty()) ? clickScript : string.Empty)} style=\"{
                (((settings.MinWidthRems > 0) ? $"min-width: {settings.MinWidthRems.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}rem; " : string.Empty)
                + ((settings.MaxWidthRems < 9999) ? $"max-width: {settings.MaxWidthRems.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}rem;" : string.Empty)
                + ((settings.MinHeightRems > 0) ? $"min-height: {settings.MinHeightRems.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}rem; " : string.Empty)
                + ((settings.MaxHeightRems < 9999) ? $"max-height: {settings.MaxHeightRems.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}rem;" : string.Empty)).Trim()
            }{
                ((settings.LinkUrl.IsEmpty() && clickScript.HasValue()) ? " cursor: pointer;" : string.Empty)
            }\" />{hrefEnd}";

            // The CSS swaps the displayed image through content:url when the element has a
            // dark-theme attribute, or an auto-theme attribute while the system prefers dark.
            if (imgSrc != imgDarkModeSrc)
            {
                result += $@"
                            <style>
                            
                                #{imageId} {{
                                    content:url('{imgSrc}');
                                }}
                            
                                [dark-theme] #{imageId} {{
                                    content:url('{imgDarkModeSrc}');
                                }}
                                
                                @media (prefers-color-scheme: dark) {{
                                    [auto-theme] #{imageId} {{
                                        content:url('{imgDarkModeSrc}');
                                    }}
                                }}
                                
                            </style>";
            }

            return result;
        }

        /// <summary>
        /// Reduces a requested width by aspect ratio, but only when it exceeds 960. The checks run
        /// in sequence, so the smallest matching threshold wins. With maxWidth 1920: ratio 1.5
        /// keeps 1920, ratio 1.1 gives 1440, and ratio 0.5 gives 640.
        /// </summary>
        public static int GetSafeImagePixelWidth(decimal aspectRatio, int maxWidth)
        {
            var result = maxWidth;

            if (maxWidth <= 960)
            {
                return result;
            }

            if (aspectRatio <= Convert.ToDecimal(1.2))
            {
                result = (int)(maxWidth / 1.333333333333333);
            }

            if (aspectRatio <= Convert.ToDecimal(1))
            {
                result = (int)(maxWidth / 1.777777777777778);
            }

            if (aspectRatio < Convert.ToDecimal(0.75))
            {
                result = maxWidth / 3;
            }

            return result;
        }
    }
}
