// Stand-in for the SkiaSharp.QrCode package (not served): QRCodeGenerator, QRCodeData and ECCLevel.
// The encoding is done by the served QRCoder package.
using System.Collections;

namespace SkiaSharp.QrCode;

/// <summary>
/// Error correction level of a QR code.
/// </summary>
public enum ECCLevel
{
    L,
    M,
    Q,
    H
}

/// <summary>
/// The module matrix of an encoded QR code, quiet zone included; true is a dark module.
/// </summary>
public sealed class QRCodeData
{
    public QRCodeData(List<BitArray> moduleMatrix) => ModuleMatrix = moduleMatrix;

    public List<BitArray> ModuleMatrix { get; }
}

public static class QRCodeGenerator
{
    /// <summary>
    /// Encodes the text with QRCoder.
    /// </summary>
    public static QRCodeData CreateQrCode(string plainText, ECCLevel eccLevel = ECCLevel.M)
    {
        var level = eccLevel switch
        {
            ECCLevel.L => global::QRCoder.QRCodeGenerator.ECCLevel.L,
            ECCLevel.Q => global::QRCoder.QRCodeGenerator.ECCLevel.Q,
            ECCLevel.H => global::QRCoder.QRCodeGenerator.ECCLevel.H,
            _ => global::QRCoder.QRCodeGenerator.ECCLevel.M
        };

        using var data = global::QRCoder.QRCodeGenerator.GenerateQrCode(plainText, level);
        return new QRCodeData(data.ModuleMatrix);
    }
}
