namespace Jalsanex.Models
{
    /// <summary>
    /// Settings model for SimpleImage partial view
    /// Handles configuration for responsive image rendering with cropping and link settings
    /// </summary>
    public sealed class SimpleImageSettings
    {
        #region Image Settings

        /// <summary>
        /// Width in pixels for image resizing
        /// </summary>
        public int ImageWidthPixels { get; set; } = 1920;

        /// <summary>
        /// Image quality percentage (1-100) for JPEG compression
        /// </summary>
        public int ImageQualityPct { get; set; } = 80;

        /// <summary>
        /// Minimum width in rems before minimum render width constraints apply
        /// (e.g., 40rem, 80rem, 160rem)
        /// </summary>
        public double MinWidthRems { get; set; } = 0;

        /// <summary>
        /// Minimum height in rems before minimum render height constraints apply
        /// </summary>
        public double MinHeightRems { get; set; } = 0;

        /// <summary>
        /// Maximum width in rems before maximum render width constraints apply
        /// </summary>
        public double MaxWidthRems { get; set; } = 9999;

        /// <summary>
        /// Maximum height in rems before maximum render height constraints apply
        /// </summary>
        public double MaxHeightRems { get; set; } = 9999;

        /// <summary>
        /// Alt text for the image (for accessibility)
        /// </summary>
        public string ImageDescription { get; set; } = string.Empty;

        /// <summary>
        /// CSS class(es) to apply to the &lt;img&gt; element (e.g., "img-fluid rounded")
        /// </summary>
        public string ImageCssClass { get; set; } = string.Empty;

        /// <summary>
        /// Name of the Umbraco media crop to use (leave empty for original image)
        /// </summary>
        public string MediaCropName { get; set; } = string.Empty;

        #endregion

        #region Link Settings

        /// <summary>
        /// URL to link to when image is clicked (leave empty to disable linking)
        /// </summary>
        public string LinkUrl { get; set; } = string.Empty;

        /// <summary>
        /// HTML target attribute for links (e.g., "_self", "_blank")
        /// </summary>
        public string LinkTarget { get; set; } = "_self";

        /// <summary>
        /// Title attribute for the link (for accessibility and SEO)
        /// </summary>
        public string LinkTitle { get; set; } = string.Empty;

        /// <summary>
        /// CSS class(es) to apply to the &lt;a&gt; element
        /// </summary>
        public string LinkCssClass { get; set; } = string.Empty;

        /// <summary>
        /// JavaScript to execute when the link is clicked (e.g., "window.open(...)")
        /// </summary>
        public string ClickScript { get; set; } = string.Empty;

        #endregion
    }
}
