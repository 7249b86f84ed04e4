/*
 * Fills in size, type and dimension properties on themed image media as it is saved. The main file
 * is measured first. An SVG is parsed as XML for its width and height attributes, while other
 * formats are loaded with ImageSharp for their aspect ratio. The dark-mode fields are then reset,
 * and they are filled the same way from the darkModeImage file when that property yields a source.
 */
using SixLabors.ImageSharp;
using Jalsanex.Helpers;
using Jalsanex.Models.Media;
using Jalsanex.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Extensions;

namespace Jalsanex.Notifications;

public sealed class MediaSavingHandler : INotificationHandler<MediaSavingNotification>
{
    private GlobalStateService gss;

    public MediaSavingHandler(GlobalStateService globalStateService)
    {
        gss = globalStateService;
    }

    public void Handle(MediaSavingNotification notification)
    {
        foreach (var item in notification.SavedEntities)
        {
            // Only this media type is measured; other media are saved unchanged.
            if (item.ContentType.Alias.InvariantEquals("JalsanexThemedImage"))
            {
                // The stream is disposed at the end of the block; an empty path skips all
                // measuring of the main file.
                using (var stream = gss.MediaFileManager.GetFile(item, out string filepath))
                {
                    if (!string.IsNullOrEmpty(filepath))
                    {
                        if (filepath.EndsWith(".svg", System.StringComparison.OrdinalIgnoreCase))
                        {
                            // For SVG the byte count and extension are set here; raster files keep
                            // the values already on the item.
                            item.SetValue("umbracoBytes", stream.Length);
                            item.SetValue("umbracoExtension", "svg");
                            var doc = new System.Xml.XmlDocument();
                            // With no resolver, references in the SVG to external DTDs or entities
                            // are not fetched while it loads.
                            doc.XmlResolver = null;
                            doc.Load(stream);
                            var svgElement = doc.DocumentElement;
                            // Only a root element named svg is measured; otherwise no dimensions
                            // are written.
                            if (svgElement != null && svgElement.Name == "svg")
                            {
                                var widthAttr = svgElement.Attributes["width"];
                                var heightAttr = svgElement.Attributes["height"];
                                // Unit suffixes are stripped in turn: "24px" gives 24, "1.5rem"
                                // gives 1.5 and "2em" gives 2. Values such as "100%" or a missing
                                // attribute fail, and then nothing is set.
                                if (widthAttr != null && decimal.TryParse(widthAttr.Value.TrimEnd("px").TrimEnd("rem").TrimEnd("em"), out decimal width)
                                    && heightAttr != null && decimal.TryParse(heightAttr.Value.TrimEnd("px").TrimEnd("rem").TrimEnd("em"), out decimal height))
                                {
                                    // For width 300 and height 150 this gives 2; a zero height
                                    // gives 0 instead of dividing by zero.
                                    decimal aspectRatio = height != 0 ? width / height : 0;
                                    item.SetValue("aspectRatio", aspectRatio);
                                    // The cast truncates, so a width of 1.5 is stored as 1.
                                    item.SetValue("umbracoWidth", (int)width);
                                    item.SetValue("umbracoHeight", (int)height);
                                }
                            }

                        }
                        else
                        {
                            // Image.Load detects the format itself; this branch stores only the
                            // aspect ratio, not width or height.
                            using (Image img = Image.Load(stream))
                            {
                                decimal aspectRatio = img.Height != 0
                                                   ? (decimal)img.Width / img.Height
                                                   : 0;
                                item.SetValue("aspectRatio", aspectRatio);
                            }
                        }
                    }

                    // The dark-mode fields are reset first, so values from an earlier dark image
                    // do not remain when none is set now or its file has no path.
                    item.SetValue("darkModeWidth", 0);
                    item.SetValue("darkModeHeight", 0);
                    item.SetValue("darkModeAspectRatio", 0);
                    item.SetValue("darkModeSize", 0);
                    item.SetValue("darkModeType", string.Empty);
                    // The second file is opened only when the darkModeImage property yields a
                    // non-empty source.
                    var imageList = item.GetMediaDarkModeImageSrc("darkModeImage", gss);
                    if (!string.IsNullOrEmpty(imageList))
                    {
                        // The third argument selects the darkModeImage file. The stream is
                        // released in the finally block because it is not in a using.
                        var stream2 = gss.MediaFileManager.GetFile(item, out string? filepath2, "darkModeImage");
                        try
                        {
                            if (!string.IsNullOrEmpty(filepath2))
                            {
                                if (filepath2.EndsWith(".svg", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    // Same SVG measuring as for the main file, but written to the
                                    // darkMode fields.
                                    item.SetValue("darkModeSize", stream2.Length);
                                    item.SetValue("darkModeType", "svg");
                                    var doc = new System.Xml.XmlDocument();
                                    doc.XmlResolver = null;
                                    doc.Load(stream2);
                                    var svgElement = doc.DocumentElement;
                                    if (svgElement != null && svgElement.Name == "svg")
                                    {
                                        var widthAttr = svgElement.Attributes["width"];
                                        var heightAttr = svgElement.Attributes["height"];
                                        if (widthAttr != null && decimal.TryParse(widthAttr.Value.TrimEnd("px").TrimEnd("rem").TrimEnd("em"), out decimal width)
                                            && heightAttr != null && decimal.TryParse(heightAttr.Value.TrimEnd("px").TrimEnd("rem").TrimEnd("em"), out decimal height))
                                        {
                                            decimal aspectRatio = height != 0 ? width / height : 0;
                                            item.SetValue("darkModeAspectRatio", aspectRatio);
                                            item.SetValue("darkModeWidth", (int)width);
                                            item.SetValue("darkModeHeight", (int)height);
                                        }
                                    }
                                }
                                else
                                {
                                    // Unlike the main image, raster dark images also store their
                                    // pixel width and height.
                                    using (Image img = Image.Load(stream2))
                                    {
                                        decimal aspectRatio = img.Height != 0
                                                   ? (decimal)img.Width / img.Height
                                                   : 0;
                                        item.SetValue("darkModeWidth", img.Width);
                                        item.SetValue("darkModeHeight", img.Height);
                                        item.SetValue("darkModeAspectRatio", aspectRatio);
                                    }
                                    item.SetValue("darkModeSize", stream2.Length);
                                    // FileInfo.Extension includes the dot, so "photo.JPG" gives
                                    // "JPG", with its case kept.
                                    item.SetValue("darkModeType", new System.IO.FileInfo(filepath2).Extension.Trim("."));

                                }
                            }
                        }
                        finally
                        {
                            // The null check lets the finally block run even when no stream came
                            // back.
                            if (stream2 != null)
                            {
                                stream2.Dispose();
                            }
                        }
                    }
                }
            }
        }

    }
}
