/*
 * A plain settings bag for rendering one image, holding a crop name, a width of 1920 pixels by
 * default and a quality of 80 percent. It also holds rem size bounds (0 to 9999) and optional
 * text, link and script values. All strings default to empty except LinkTarget, which is "_self".
 */
namespace Jalsanex.Core.Helpers
{
  public class SimpleImageSettings
  {
    public string MediaCropName { get; set; } = string.Empty;
    public int ImageWidthPixels { get; set; } = 1920;
    public int ImageQualityPct { get; set; } = 80;
    public double MinWidthRems { get; set; } = 0d;
    public double MinHeightRems { get; set; } = 0d;
    public double MaxWidthRems { get; set; } = 9999d;
    public double MaxHeightRems { get; set; } = 9999d;
    public string ImageDescription { get; set; } = string.Empty;
    public string ImageCssClass { get; set; } = string.Empty;
    public string LinkUrl { get; set; } = string.Empty;
    public string LinkTarget { get; set; } = "_self";
    public string LinkTitle { get; set; } = string.Empty;
    public string LinkCssClass { get; set; } = string.Empty;
    public string ClickScript { get; set; } = string.Empty;
  }
}
