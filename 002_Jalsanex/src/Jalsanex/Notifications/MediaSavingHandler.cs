/*
 * Fills the dark-mode metadata on media of type "Image" while they are being saved: width, height,
 * file size in bytes and extension. The three numbers are reset to 0 first. A missing, unreadable
 * or non-image dark-mode file therefore leaves zeros, because any load error is swallowed. Values
 * set here are saved with the item, since the saving notification runs before it is persisted.
 */
using Newtonsoft.Json;
using SixLabors.ImageSharp;
using System;
using System.IO;
using Jalsanex.Core.Constants;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Extensions;

namespace Jalsanex.Notifications
{
    public class MediaSavingHandler : INotificationHandler<MediaSavingNotification>
    {
        private IStateService StateService { get; }

        public MediaSavingHandler( IStateService stateService )
        {
            StateService = stateService;
        }

        public void Handle( MediaSavingNotification notification )
        {
            foreach ( var item in notification.SavedEntities )
            {
                // The alias test is case-sensitive here, unlike the lowercased test in
                // DownloadController.
                if ( item.ContentType.Alias == "Image" )
                {
                    // Only the numeric fields are reset; darkModeType keeps its previous value
                    // until a dark-mode image loads.
                    item.SetValue( "darkModeWidth", 0 );
                    item.SetValue( "darkModeHeight", 0 );
                    item.SetValue( "darkModeSize", 0 );

                    var darkModeImage = ImageHelpers.GetMediaDarkModeImageSrc( item, "darkModeImage" ) ?? "";

                    if ( darkModeImage.HasValue() )
                    {
                        try
                        {
                            using ( var image = Image.Load( Storage.MapPath( darkModeImage, StateService.HttpContextAccessor.HttpContext, false ) ) )
                            {
                                if ( image != null )
                                {
                                    var pyhysicalFile = new FileInfo( Storage.MapPath( darkModeImage, StateService.HttpContextAccessor.HttpContext, false ) ?? string.Empty );

                                    item.SetValue( "darkModeWidth", image.Width );
                                    item.SetValue( "darkModeHeight", image.Height );
                                    item.SetValue( "darkModeSize", pyhysicalFile.Length );
                                    // Extension without its dot, so "photo.png" gives "png".
                                    item.SetValue( "darkModeType", pyhysicalFile.Extension.Trim( "." ) );
                                }
                            }
                        }
                        catch ( Exception )
                        {
                            // The sizes keep the zero values set above.
                        }
                    }
                }
            }
        }
    }
}
