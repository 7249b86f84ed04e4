/*
 * Groups image, size-range and link settings as settable properties, and every string property
 * starts non-null, either empty or "_self".
 */
namespace Jalsanex.Models
{
    public sealed class ThemedImageSettings
    {
        public string MediaCropName { get; set; } = string.Empty;
        public int ImageWidthPixels { get; set; } = 1920;
        public int ImageQualityPct { get; set; } = 80;
        /// <summary>
        /// The minimum rem bounds default to 0 and the maximums to 9999.0, so a new instance spans
        /// 0 to 9999.0 rems for both width and height.
        /// </summary>
        public double MinWidthRems { get; set; }
        public double MaxWidthRems { get; set; } = 9999.0;
        public double MinHeightRems { get; set; }
        public double MaxHeightRems { get; set; } = 9999.0;
        public string ImageDescription { get; set; } = string.Empty;
        public string ImageCssClass { get; set; } = string.Empty;
        public string LinkUrl { get; set; } = string.Empty;
        public string LinkTarget { get; set; } = "_self";
        public string LinkTitle { get; set; } = string.Empty;
        public string LinkCssClass { get; set; } = string.Empty;
        public string ClickScript { get; set; } = string.Empty;
    }
}
