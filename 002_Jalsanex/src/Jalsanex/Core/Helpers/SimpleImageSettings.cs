/*
 * Holds settings for an image and an optional link: crop name, width (960 px by default), quality
 * (90 percent by default), description, CSS classes, and link URL, title and target ("_self" by
 * default).
 */
namespace Jalsanex.Core.Helpers {
    public class SimpleImageSettings {

		public string MediaCropName { get; set; } = string.Empty;

		public int ImageWidthPixels { get; set; } = 960;

		public int ImageQualityPct { get; set; } = 90;

		public string ImageDescription { get; set; } = string.Empty;

		public string ImageCssClass { get; set; } = string.Empty;

		public string LinkUrl { get; set; } = string.Empty;

		public string LinkTarget { get; set; } = "_self";

		public string LinkTitle { get; set; } = string.Empty;

		public string LinkCssClass { get; set; } = string.Empty;
	}
}
