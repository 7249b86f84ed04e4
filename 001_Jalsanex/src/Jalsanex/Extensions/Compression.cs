/*
 * GZip-compresses a byte array and reverses the process, using in-memory streams only.
 */
using System.IO.Compression;

namespace Jalsanex.Extensions;

/// <summary>
/// GZip compression of byte arrays.
/// </summary>
public static class Compression
{
    public static byte[] Compress(this byte[] data)
    {
        using MemoryStream output = new();
        // The GZipStream must be disposed before ToArray so that it flushes its last block and
        // footer into output, otherwise the result is truncated.
        using (GZipStream gzip = new(output, CompressionLevel.Optimal))
        {
            gzip.Write(data, 0, data.Length);
        }

        return output.ToArray();
    }

    public static byte[] Decompress(this byte[] data)
    {
        using MemoryStream input = new(data);
        using GZipStream gzip = new(input, CompressionMode.Decompress);
        using MemoryStream output = new();
        // Input that is not GZip data throws InvalidDataException here.
        gzip.CopyTo(output);

        return output.ToArray();
    }
}
