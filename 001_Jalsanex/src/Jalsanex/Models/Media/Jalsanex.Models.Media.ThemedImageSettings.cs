namespace Jalsanex.Models.Media
{
    /// <summary>
    /// Responsive image options for one rendered image. The rem bounds describe a size range; the
    /// defaults of 0 and 9999 leave each range effectively open.
    /// </summary>
    public sealed class ThemedImageSettings
    {
        /// <summary>
        /// The minimum width of the image, in rem units, the image will specify in the width class. Used to defined thresholds where browsers can request different images.
        /// </summary>
        public double MinWidthRems { get; set; } = 0d;

        /// <summary>
        /// The maximum width of the image, in rem units, the image will specify in the width class. Used to defined thresholds where browsers can request different images.
        /// 9999 is a completely arbitrary value to say yes, this can be as wide as you need it to me.
        /// </summary>
        public double MaxWidthRems { get; set; } = 9999d;

        /// <summary>
        /// The minimum height of the image, in rem units, the image will specify in the height class. Used to defined thresholds where browsers can request different images.
        /// </summary>
        public double MinHeightRems { get; set; } = 0d;

        /// <summary>
        /// The maximum height of the image, in rem units, the image will specify in the height class. Used to defined thresholds where browsers can request different images.
        /// 9999 is a completely arbitrary value to say yes, this can be as tall as you need it to me.
        /// </summary>
        public double MaxHeightRems { get; set; } = 9999d;

        /// <summary>
        /// The width in pixels of the final image to serve from the themed media picker image element
        /// </summary>
        public int ImageWidthPixels { get; set; } = 1920;

        /// <summary>
        /// The quality of the final image to serve from the themed media picker image element
        /// </summary>
        public int ImageQualityPct { get; set; } = 80;

        /// <summary>
        /// The cropAlias from the media picker used to serve this image, or an empty string
        /// </summary>
        public string CropAlias { get; set; } = string.Empty;

        /// <summary>
        /// The format of the final image to serve from the themed media picker image element
        /// disallowed formats are: avif, svg
        /// </summary>
        public string Format { get; set; } = string.Empty;

        /// <summary>
        /// A plain-text description of the image, mostly for impaired users of the site in the event they cannot see the picture, for whatever reason.
        /// </summary>

        public string ImageDescription { get; set; } = string.Empty;

        /// <summary>
        /// A CSS class to give the final img element a color hook if desired, only applies to SVG files, index 0.
        /// </summary>
        public string ImageCssClass { get; set; } = string.Empty;

        /// <summary>
        /// An optional URL to wrap around the final image. Takes precedence over other url generation options in Node properties.
        /// </summary>
        public string LinkUrl { get; set; } = string.Empty;

        /// <summary>
        /// Optional target to apply to link
        /// </summary>
        public string LinkTarget { get; set; } = "_self";

        /// <summary>
        /// Optional title to apply to link
        /// </summary>
        public string LinkTitle { get; set; } = string.Empty;

        /// <summary>
        /// Optional css class to apply to link
        /// </summary>
        public string LinkCssClass { get; set; } = string.Empty;

        /// <summary>
        /// Optional client side script to apply to link
        /// </summary>
        public string ClickScript { get; set; } = string.Empty;
    }
}
