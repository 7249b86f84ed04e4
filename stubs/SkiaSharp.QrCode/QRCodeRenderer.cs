// Stand-in for the SkiaSharp.QrCode package (not served): QRCodeRenderer draws a QRCodeData with SkiaSharp.
namespace SkiaSharp.QrCode.Image;

public static class QRCodeRenderer
{
    /// <summary>
    /// Fills the area with the background colour and draws each dark module as a square, the code
    /// scaled to the shorter side of the area and centred in it.
    /// </summary>
    public static void Render(SKCanvas canvas, SKRect area, QRCodeData data, SKColor? codeColor = null, SKColor? backgroundColor = null)
    {
        var count = data.ModuleMatrix.Count;
        var moduleSize = Math.Min(area.Width, area.Height) / count;
        var left = area.Left + (area.Width - moduleSize * count) / 2;
        var top = area.Top + (area.Height - moduleSize * count) / 2;

        using var background = new SKPaint { Color = backgroundColor ?? SKColors.White, Style = SKPaintStyle.Fill };
        canvas.DrawRect(area, background);

        using var code = new SKPaint { Color = codeColor ?? SKColors.Black, Style = SKPaintStyle.Fill, IsAntialias = false };
        for (var row = 0; row < count; row++)
        {
            for (var column = 0; column < count; column++)
            {
                if (data.ModuleMatrix[row][column])
                {
                    canvas.DrawRect(SKRect.Create(left + column * moduleSize, top + row * moduleSize, moduleSize, moduleSize), code);
                }
            }
        }
    }
}
