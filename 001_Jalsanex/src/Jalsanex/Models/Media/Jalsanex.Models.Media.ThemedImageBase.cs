using Jalsanex.Services;
using Umbraco.Cms.Core.Web;

namespace Jalsanex.Models.Media
{
    /// <summary>
    /// Plain holder for the measured facts of a referenced image; every numeric property starts at
    /// zero and every string at empty, so an unfilled instance never yields null for them.
    /// </summary>
    public class ThemedImageBase
    {
        /// <summary>
        /// The width in pixels of the referenced image
        /// </summary>
        public int WidthPixels { get; set; } = 0;

        /// <summary>
        /// The height in pixels of the referenced image
        /// </summary>
        public int HeightPixels { get; set; } = 0;

        /// <summary>
        /// The Aspect Ratio (Width divided by Height) of the referenced media picker image, as a decimal
        /// </summary>

        public decimal AspectRatio { get; set; } = 0;

        /// <summary>
        /// The origianl SIZE (in bytes) of the referenced image
        /// </summary>
        public long SizeBytes { get; set; } = 0;

        /// <summary>
        /// The original SRC URL of the referenced image (which is bound to change)
        /// </summary>
        public string OriginalSrcUrl { get; set; } = string.Empty;

        /// <summary>
        /// The image's file extension
        /// </summary>
        public string FileExtension { get; set; } = string.Empty;

        /// <summary>
        /// Access the current UmbracoContext
        /// </summary>
        protected IUmbracoContext UmbracoContext { get; set; }

        /// <summary>
        /// The globalStateService, exposed for convenience
        /// </summary>
        protected GlobalStateService GlobalStateService { get; set; }

        /// <summary>
        /// Leaves UmbracoContext and GlobalStateService unset; derived types must assign them
        /// before relying on them.
        /// </summary>
        public ThemedImageBase()
        {

        }
    }
}
