using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using OtpNet;

namespace Jalsanex.Extensions;

/// <summary>
/// Random bytes, checksums, symmetric encryption with the Jalsanex secret, HS256 JSON web tokens
/// and authenticator app (TOTP) codes.
/// </summary>
public static class Secrets
{
    public enum JwtStatus
    {
        Valid,
        Invalid,
        Expired,
        InvalidMissingExpiration,
        InvalidMissingPayload
    }

    private static readonly uint[] Crc32Table = MakeCrc32Table();

    public static byte[] GenerateRandomBytes(int length)
    {
        return RandomNumberGenerator.GetBytes(length);
    }

    public static string ToBase64String(this byte[] bytes)
    {
        return bytes.Base64Encode();
    }

    public static string ToUrlBase64String(this byte[] bytes)
    {
        return bytes.Base64UrlEncode();
    }

    /// <summary>
    /// CRC-32 (IEEE) of the UTF-8 bytes of the text.
    /// </summary>
    public static uint Crc32(this string value)
    {
        return Crc32(Encoding.UTF8.GetBytes(value));
    }

    public static uint Crc32(this byte[] bytes)
    {
        var crc = 0xFFFFFFFFu;

        foreach (var b in bytes)
        {
            crc = Crc32Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }

        return ~crc;
    }

    private static uint[] MakeCrc32Table()
    {
        var table = new uint[256];

        for (uint i = 0; i < 256; i++)
        {
            var c = i;
            for (var k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }

            table[i] = c;
        }

        return table;
    }

    /// <summary>
    /// Encrypts the value as JSON with AES-GCM under a key derived from the (Base64 or Base64Url)
    /// secret. The result is Base64Url text: nonce, tag and cipher text.
    /// </summary>
    public static string Encrypt<T>(this T value, string secret)
    {
        var plain = JsonSerializer.SerializeToUtf8Bytes(value);
        var nonce = RandomNumberGenerator.GetBytes(AesGcm.NonceByteSizes.MaxSize);
        var tag = new byte[AesGcm.TagByteSizes.MaxSize];
        var cipher = new byte[plain.Length];

        using (var aes = new AesGcm(DeriveKey(secret), tag.Length))
        {
            aes.Encrypt(nonce, plain, cipher, tag);
        }

        return nonce.Concat(tag).Concat(cipher).ToArray().Base64UrlEncode();
    }

    /// <summary>
    /// Reverses Encrypt; default when the text was not made with this secret or is damaged.
    /// </summary>
    public static T? Decrypt<T>(this string encrypted, string secret)
    {
        try
        {
            var data = encrypted.Base64UrlDecodeToBytes();
            var nonceSize = AesGcm.NonceByteSizes.MaxSize;
            var tagSize = AesGcm.TagByteSizes.MaxSize;

            if (data is null || data.Length < nonceSize + tagSize)
            {
                return default;
            }

            var plain = new byte[data.Length - nonceSize - tagSize];
            using (var aes = new AesGcm(DeriveKey(secret), tagSize))
            {
                aes.Decrypt(data.AsSpan(0, nonceSize), data.AsSpan(nonceSize + tagSize), data.AsSpan(nonceSize, tagSize), plain);
            }

            return JsonSerializer.Deserialize<T>(plain);
        }
        catch (Exception)
        {
            return default;
        }
    }

    private static byte[] DeriveKey(string secret)
    {
        return SHA256.HashData(DecodeSecret(secret));
    }

    private static byte[] DecodeSecret(string secret)
    {
        return secret.Base64UrlDecodeToBytes() ?? [];
    }

    /// <summary>
    /// The decoded JSON payload (middle part) of a JSON web token, or an empty string when the
    /// token does not have three parts or the payload does not decode.
    /// </summary>
    public static string ExtractJwtPayload(string token)
    {
        var parts = token.Trim().Split('.');
        if (parts.Length != 3)
        {
            return string.Empty;
        }

        try
        {
            return parts[1].Base64UrlDecodeToString();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Checks an HS256 token against the Base64 secret. The signature is checked first
    /// (Invalid), then the payload (InvalidMissingPayload), the "exp" claim
    /// (InvalidMissingExpiration) and its time (Expired).
    /// </summary>
    public static JwtStatus VerifyJwt(this string token, string base64Secret)
    {
        var parts = token.Trim().Split('.');
        var key = base64Secret.HasValue() ? DecodeSecret(base64Secret) : [];
        if (parts.Length != 3 || key.Length == 0)
        {
            return JwtStatus.Invalid;
        }

        byte[]? signature;
        try
        {
            signature = parts[2].Base64UrlDecodeToBytes();
        }
        catch (Exception)
        {
            return JwtStatus.Invalid;
        }

        var expected = HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(parts[0] + "." + parts[1]));
        if (signature is null || !CryptographicOperations.FixedTimeEquals(expected, signature))
        {
            return JwtStatus.Invalid;
        }

        var payload = ExtractJwtPayload(token);
        if (!payload.HasValue())
        {
            return JwtStatus.InvalidMissingPayload;
        }

        try
        {
            using var document = JsonDocument.Parse(payload);
            if (document.RootElement.ValueKind != JsonValueKind.Object || !document.RootElement.TryGetProperty("exp", out var exp) || !exp.TryGetInt64(out var expSeconds))
            {
                return JwtStatus.InvalidMissingExpiration;
            }

            return DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= expSeconds ? JwtStatus.Expired : JwtStatus.Valid;
        }
        catch (JsonException)
        {
            return JwtStatus.InvalidMissingPayload;
        }
    }

    /// <summary>
    /// The secret as the Base32 text an authenticator app takes when the code is typed in.
    /// </summary>
    public static string GenerateTotpTextCode(this string secret)
    {
        return Base32Encoding.ToString(Encoding.UTF8.GetBytes(secret));
    }

    /// <summary>
    /// The otpauth:// URL that an authenticator app reads from a QR code.
    /// </summary>
    public static string GenerateTotpKeyUrl(this string username, string issuer, string secret)
    {
        return new OtpUri(OtpType.Totp, secret.GenerateTotpTextCode(), username, issuer).ToString();
    }

    /// <summary>
    /// Checks a six digit code for the current 30 second step, allowing one step either side for
    /// clock drift.
    /// </summary>
    public static bool VerifyTotpCode(this string secret, string code)
    {
        if (!secret.HasValue() || !code.HasValue())
        {
            return false;
        }

        var totp = new Totp(Encoding.UTF8.GetBytes(secret));

        return totp.VerifyTotp(code.Replace(" ", string.Empty), out _, VerificationWindow.RfcSpecifiedNetworkDelay);
    }
}
