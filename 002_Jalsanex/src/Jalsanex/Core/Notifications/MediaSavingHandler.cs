/*
 * Before an Image media item is saved, records the width, height, byte size and file extension of
 * its optional dark-mode image in properties of that same item. The image is read from disk with
 * ImageSharp, after its source path is mapped through the current HTTP context.
 */
using System.IO;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Extensions;

namespace Jalsanex.Core.Notifications
{
    public class MediaSavingHandler : INotificationHandler<MediaSavingNotification>
    {
        public MediaSavingHandler(IStateService stateService)
        {
            StateService = stateService;
        }

        IStateService StateService { get; }

        public void Handle(MediaSavingNotification notification)
        {
            foreach (var node in notification.SavedEntities)
            {
                if (node.ContentType.Alias == "Image")
                {
                    // Dimensions and size are zeroed first, so removing the dark-mode image leaves
                    // 0 rather than stale figures.
                    node.SetValue("darkModeWidth", 0);
                    node.SetValue("darkModeHeight", 0);
                    node.SetValue("darkModeSize", 0);

                    var darkModeImageSrc = ImageHelpers.GetMediaDarkModeImageSrc(node, "darkModeImage");
                    if (darkModeImageSrc.HasValue())
                    {
                        using (var image = SixLabors.ImageSharp.Image.Load(Storage.MapPath(darkModeImageSrc, StateService.HttpContextAccessor.HttpContext)))
                        {
                            if (image != null)
                            {
                                FileInfo file = new(Storage.MapPath(darkModeImageSrc, StateService.HttpContextAccessor.HttpContext) ?? string.Empty);
                                node.SetValue("darkModeWidth", image.Width);
                                node.SetValue("darkModeHeight", image.Height);
                                // Length is the file size in bytes.
                                node.SetValue("darkModeSize", file.Length);
                                // The extension loses its dot, so ".webp" is stored as "webp".
                                node.SetValue("darkModeType", file.Extension.Trim("."));
                            }
                        }
                    }
                }
            }
        }
    }
}
