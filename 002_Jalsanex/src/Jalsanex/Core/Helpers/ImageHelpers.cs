using System.IO;
using Examine;
using J2N.Collections.Generic.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SixLabors.ImageSharp;
using Jalsanex.Core.Classes;
using Jalsanex.Core.Enums;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Media;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Cms.Infrastructure.Media;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;
using static Jalsanex.Core.Halide.Storage;

namespace Jalsanex.Core.Helpers
{
    public static class ImageHelpers
    {

        //
        // Returns true if media has non-blank source url
        //
        public static bool HasImage(this MediaWithCrops mediaWithCrops)
        {

            if (mediaWithCrops == null) return false;

            return mediaWithCrops.LocalCrops.Src.HasValue();

        }

        // 
        // Get CRC code for media content image relating to propertyAlias
        //
        public static string GetImageCropperCrc(this IStateService stateService, IContent content, string propertyAlias) {

                string imageCrc = string.Empty;

                if (content != null)
                {
                    if (ContentHelpers.GetEditedValue<string>(content, propertyAlias, null).HasValue()) {
                        imageCrc = _GetImageCropperCrc(
                            stateService,
                            JsonConvert.DeserializeObject<ImageCropperValue>(ContentHelpers.GetEditedValue<string>(content, propertyAlias, null) ?? string.Empty)
                        );
                    }
                }

                return imageCrc;

        }    
        public static string GetImageCropperCrc(this IStateService stateService, IPublishedContent? content, string propertyAlias)
        {

            string imageCrc = string.Empty;

            if (content != null)
            {
                if (content.Value<string>(propertyAlias).HasValue()) {
                    imageCrc = _GetImageCropperCrc(
                        stateService,
                        JsonConvert.DeserializeObject<ImageCropperValue>(content.Value<string>(propertyAlias))
                    );

                }
            }

            return imageCrc;

        }
        private static string _GetImageCropperCrc(this IStateService stateService, ImageCropperValue? crop)
        {

            string imageCrc = string.Empty;

            string filePath = (crop != null ? MapPath(crop.Src, stateService.HttpContextAccessor.HttpContext, false) : null) ?? string.Empty;

            if (crop != null && crop.Crops != null) {

                if (crop.FocalPoint != null) {
                    
                    // Hash the crop settings for CRC purposes
                    string cropSettings = crop.FocalPoint.Left.ToString() + "," + 
                                        crop.FocalPoint.Top.ToString();

                    foreach (ImageCropperValue.ImageCropperCrop focus in crop.Crops) {

                        cropSettings += (cropSettings.HasValue() ? "|" : string.Empty) + 
                                        focus.Alias;

                        if (focus.Coordinates != null) {
                            cropSettings += "|" + focus.Coordinates.X1.ToString() + "," + 
                                                focus.Coordinates.X2.ToString() + "," +
                                                focus.Coordinates.Y1.ToString() + "," +
                                                focus.Coordinates.Y2.ToString();
                        }

                        cropSettings += "|" + focus.Width.ToString() + "x" +
                                            focus.Height.ToString();

                    }

                    if (cropSettings.HasValue()) {
                        imageCrc += Secrets.Crc32(cropSettings).ToString();
                    }

                }

            }

            // Use hash of bytes

            if (File.Exists(filePath)) {
                byte[] imageBytes = File.ReadAllBytes(filePath);
                imageCrc += (imageCrc.HasValue() ? "-" : string.Empty) + 
                            Secrets.Crc32(imageBytes).ToString();
            }

            return imageCrc;

        }

        //
        // Use built-in URL getter, but return null instead of "" if specified
        // Use umbracoAlias property on media object
        //
        public static string? SafeCropUrl(this IPublishedContent content, string propertyAlias, string cropAlias, bool returnNull = false)
        {
            string imgUrl = string.Empty;

            if (content != null)
            {
                if (content.HasValue(propertyAlias))
                {
                    try
                    {
                        imgUrl = content.GetCropUrl(propertyAlias, cropAlias) ?? string.Empty;
                    }
                    catch 
                    {
                    }
                }
            }
            
            return (returnNull && imgUrl == string.Empty) ? null : imgUrl;
        }

        //
        // Get image source from MediaWithCrops
        //
        public static string GetMediaImageSrc(this MediaWithCrops media, string cropAlias = "")
        {
            if (media != null)
            {
                return cropAlias.HasValue() ?
                        media.GetCropUrl(cropAlias, Umbraco.Cms.Core.Models.PublishedContent.UrlMode.Relative) :
                        media.MediaUrl(null, Umbraco.Cms.Core.Models.PublishedContent.UrlMode.Default, "umbracoFile");
            } 
            else
            {
                return string.Empty;
            }
        }

        //
        // Get image source from IPublishedElement
        //
        public static string GetMediaImageSrc(this IPublishedElement media, string propertyAlias, string cropAlias = "")
        {
            MediaWithCrops? mediaWithCrops = media?.Value<MediaWithCrops>(propertyAlias);
            if (mediaWithCrops != null)
            {
                return cropAlias.HasValue() ?
                        mediaWithCrops.GetCropUrl(cropAlias, Umbraco.Cms.Core.Models.PublishedContent.UrlMode.Relative) :
                        mediaWithCrops.MediaUrl(null, Umbraco.Cms.Core.Models.PublishedContent.UrlMode.Default, "umbracoFile");
            }
            else
            {
                return string.Empty;
            }
        }

        // 
        // Get dark mode media from MediaWithCrops
        //
        public static string GetMediaDarkModeImageSrc(this MediaWithCrops media, string darkModeImagePropertyAlias, string cropAlias = "")
        {

            string imgSrc = string.Empty;

            if (media != null) {
                IPublishedProperty? prop = ((PublishedContentWrapped)media).GetProperty(darkModeImagePropertyAlias);
                if (prop != null && prop.HasValue()) {
                    object? propValue = prop.GetSourceValue();
                    if (propValue != null && propValue.ToString().HasValue())
                    {
                        ImageCropperValue? propCrop = JsonConvert.DeserializeObject<ImageCropperValue>(propValue.ToString());
                        if (propCrop != null)
                        {
                            string src = (media.LocalCrops.GetCropUrl(cropAlias, new ImageSharpImageUrlGenerator(Configuration.Default)) ?? string.Empty);
                            imgSrc = propCrop.Src + "?" + src.Right("?").Trim("?");
                        }
                    }
                }
            }

            return imgSrc;
        }

        //
        // Get dark mode media from IPublishedElement
        //
        public static string GetMediaDarkModeImageSrc(this IPublishedElement media, string propertyAlias, string darkModeImagePropertyAlias, string cropAlias = "")
        {

            string imgSrc = string.Empty;

            if (media?.Value<MediaWithCrops>(propertyAlias) != null)
            {
                if (media.Value<MediaWithCrops>(propertyAlias).GetProperty(darkModeImagePropertyAlias)?.HasValue() == true)
                {
                    object? propValue = media.Value<MediaWithCrops>(propertyAlias).GetProperty(darkModeImagePropertyAlias)?.GetSourceValue();
                    if (propValue != null && propValue.ToString().HasValue())
                    {
                        ImageCropperValue? propCrop = JsonConvert.DeserializeObject<ImageCropperValue>(propValue.ToString());
                        if (propCrop != null)
                        {
                            imgSrc = propCrop.Src + "?" + media.Value<MediaWithCrops>(propertyAlias).LocalCrops.GetCropUrl(cropAlias, new ImageSharpImageUrlGenerator(Configuration.Default)).Right("?").Trim("?");
                        }
                    }
                }
            }

            return imgSrc;
        }

        // 
        // Get dark mode media from IMedia
        //
        public static string GetMediaDarkModeImageSrc(this IMedia media, string darkModeImagePropertyAlias)
        {

            string imgSrc = string.Empty;

            if (media?.Properties[darkModeImagePropertyAlias] != null)
            {
                object? propValue = media.Properties[darkModeImagePropertyAlias].GetValue();
                if (propValue != null) {
                    ImageCropperValue? propCrop = JsonConvert.DeserializeObject<ImageCropperValue>(propValue.ToString());
                    if (propCrop != null) {
                        if (propCrop.Src.HasValue())
                        {
                            imgSrc = propCrop.Src;
                        }
                    }
                }
            }

            return imgSrc;
        }

        //
        // Simple interface to show an image using propName and stateService
        //
        // This version requires an IPublishedElement
        //
        public static string SimpleImageMarkup(this IPublishedElement content, string propName, IStateService stateService, SimpleImageSettings settings) {

            string strImg = string.Empty;

            if (content != null) {
                if (propName.HasValue()) {
                    strImg = SimpleImageMarkup(content.Value<MediaWithCrops>(propName), stateService, settings);
                }
            }

            return strImg;
        }

        //
        // Simple interface to show an image using MediaWithCrops
        //
        public static string SimpleImageMarkup(this MediaWithCrops mediaWithCrops, IStateService stateService, SimpleImageSettings settings) {

            string strImg = string.Empty;

            Umbraco.Cms.Web.Common.PublishedModels.Image? mediaImage = (mediaWithCrops?.Content as Umbraco.Cms.Web.Common.PublishedModels.Image);
            if (mediaImage != null) {

                string imageParams = "?width=" + settings.ImageWidthPixels.ToString() + 
                                    "&quality=" + settings.ImageQualityPct.ToString();

                string id = Strings.GuidToId(System.Guid.NewGuid());
                string linkOpenTag = string.Empty;
                string linkCloseTag = string.Empty;

                string imgSrc = mediaImage.UmbracoFile?.Src + imageParams;
                string darkModeImgSrc = mediaImage.DarkModeImage?.Src + imageParams;

                if (settings.MediaCropName.HasValue()) {

                    // Get image crop instead
                    imgSrc = mediaImage.GetCropUrl(settings.MediaCropName, Umbraco.Cms.Core.Models.PublishedContent.UrlMode.Default);
                    darkModeImgSrc = mediaImage.DarkModeImage?.Src + imgSrc.Right("?");
                }

                if (!darkModeImgSrc.HasValue() || darkModeImgSrc.StartsWith("?")) {
                    
                    // No dark mode image found; use standard image instead
                    darkModeImgSrc = imgSrc;
                }

                if (settings.LinkUrl.HasValue()) {

                    string linkDescription = string.Empty;
                    if (settings.LinkTitle.HasValue()) {
                        linkDescription = stateService != null ? ShortCodeHelpers.ProcessShortCodes(settings.LinkTitle, stateService, true).ForAttribute("\"", "&quot;") :
                                                                settings.LinkTitle.ForAttribute("\"", "&quot;");
                    }

                    linkOpenTag = "<a href=\"" + settings.LinkUrl + "\"" + 
                                                " class=\"" + settings.LinkCssClass + "\"" +
                                                " title=\"" + linkDescription + "\"" +
                                                " target=\"" + settings.LinkTarget + "\"" + ">";
                    linkCloseTag = "</a>";

                }

                string imgDescription = string.Empty;
                if (settings.ImageDescription.HasValue()) {
                    imgDescription = stateService != null ? ShortCodeHelpers.ProcessShortCodes(settings.ImageDescription, stateService, true).ForAttribute("\"", "&quot;") :
                                                            settings.ImageDescription.ForAttribute("\"", "&quot;");
                }

                // Build markup
                strImg = linkOpenTag + 
                        "<img id=\"" + id + "\"" +
                                " class=\"" + settings.ImageCssClass + "\"" +
                                " src=\"" + imgSrc + "\"" +
                                " alt=\"" + imgDescription + "\" />" + 
                        linkCloseTag;

                if (imgSrc != darkModeImgSrc) {
                strImg += @"
                        <style>
                        
                            #" + id + @" {
                                content:url('" + imgSrc + @"');
                            }
                        
                            html[dark-theme] #" + id + @" {
                                content:url('" + darkModeImgSrc + @"');
                            }
                            
                            @media (prefers-color-scheme: dark) {
                                html[auto-theme] #" + id + @" {
                                    content:url('" + darkModeImgSrc + @"');
                                }
                            }
                            
                        </style>";
                }
                
            }

            return strImg;

        }



    }
}
