/*
 * Converts between text and Base64 or Base64Url, makes short URL-safe GUID strings, and parses or
 * adjusts RGB colours. Base64Url encoding is standard Base64 with the padding removed and '+' and
 * '/' swapped for '-' and '_'. Decoding swaps the characters back and restores the padding from
 * the length before calling the standard decoder, and ShrinkGuid and ExpandGuid are built on this
 * pair. Blank input gives an empty string or null instead of an exception.
 */
using System.Drawing;
using System.Globalization;
using System.Text;

namespace Jalsanex.Extensions;


/*===== ENCODING HELPERS =====*/

public static class Encoders
{
	public static string Base64Encode(this string input)
	{
		return Base64Encode(Encoding.UTF8.GetBytes(input));
	}
	
	/// <summary>
	/// Both null and empty arrays give an empty string.
	/// </summary>
	public static string Base64Encode(this byte[] input)
	{
		var result = string.Empty;
		if (input == null)
		{
			return result;
		}
		if (input.Length > 0)
		{
			result = Convert.ToBase64String(input);
		}
		return result;
	}
	
	/// <summary>
	/// Blank input returns an empty string, but non-blank text that is not valid Base64 throws
	/// FormatException.
	/// </summary>
	public static string Base64DecodeToString(this string input)
	{
		var result = string.Empty;
		if (input.HasValue())
		{
			var data = Convert.FromBase64String(input);
			result = Encoding.UTF8.GetString(data);
		}
		return result;
	}
	
	/// <summary>
	/// Blank input returns null, not an empty array.
	/// </summary>
	public static byte[]? Base64DecodeToBytes(this string input)
	{
		byte[]? result = null;
		if (input.HasValue())
		{
			result = Convert.FromBase64String(input);
		}
		return result;
	}

	public static string Base64UrlEncode(this byte[] input)
	{
		var result = string.Empty;
		if (input == null)
		{
			return result;
		}
		if (input.Length == 0)
		{
			return result;
		}
		result = Convert.ToBase64String(input);
		if (!result.HasValue())
		{
			return result;
		}
		// '=' only appears as trailing padding, so "AQ==" becomes "AQ".
		result = result.Split('=')[0]; // Remove any trailing '='s
		result = result.Replace('+', '-'); // 62nd char of encoding
		result = result.Replace('/', '_'); // 63rd char of encoding
		return result;
	}
	
	public static string Base64UrlEncode(this string input)
	{
		var result = string.Empty;
		if (!input.HasValue())
		{
			return result;
		}
		var inputBytes = Encoding.UTF8.GetBytes(input);
		result = inputBytes.Base64UrlEncode();
		return result;
	}
	
	public static byte[]? Base64UrlDecodeToBytes(this string input)
	{
		byte[]? result = null;
		if (!input.HasValue())
		{
			return null;
		}
		var output = input;
		output = output.Replace('-', '+'); // 62nd char of encoding
		output = output.Replace('_', '/'); // 63rd char of encoding
		// For example, "AQ" has length 2, gets "==" appended and decodes to one byte. A remainder
		// of 1 cannot come from any byte count, so it throws.
		switch (output.Length % 4) // Pad with trailing '='s
		{
			case 0:
				break; // No padding needed
			case 2:
				output += "==";
				break; 
			case 3:
				output += "=";
				break;
			default:
				throw new ArgumentOutOfRangeException("input", "Halide.Core.Secrets Error: Invalid Base64Url encoding");
		}
		result = Convert.FromBase64String(output); // Standard Base64 decoder
		return result;
	}
	
	public static string Base64UrlDecodeToString(this string input)
	{
		var result = string.Empty;
		if (!input.HasValue())
		{
			return result;
		}
		var base64UrlDecoded = input.Base64UrlDecodeToBytes(); 
		if (base64UrlDecoded != null)
		{
			result = Encoding.UTF8.GetString(base64UrlDecoded);
		}
		return result;
	}
	
	public static string ShrinkGuid(this Guid guid)
	{
		// Sixteen bytes encode to 24 Base64 characters ending in "==", so the result has 22
		// characters instead of the usual 36.
		return guid.ToByteArray().Base64UrlEncode();
	}
	
	public static Guid? ExpandGuid(this string tinyGuid)
	{
		Guid? result = null;
		if (!tinyGuid.HasValue())
		{
			return result;
		}
		var encoded = tinyGuid.Base64UrlDecodeToBytes();
		// Text that decodes to any length other than 16 bytes gives null, but text with invalid
		// characters throws from the decoder.
		if (encoded is { Length: 16 })
		{
			result = new Guid(encoded);
		}
		return result;
	}
	
	/// <summary>
	/// Removes every '#' and accepts only six hex digits (RRGGBB). Other lengths, such as the
	/// three-digit form, return a default Color, and non-hex digits throw FormatException.
	/// </summary>
	public static Color HexToColor(this string hexString)
	{
		Color result = new();
		if (hexString.IndexOf('#') != -1)
		{
			hexString = hexString.Replace("#", string.Empty);
		}
		if (hexString.Length != 6)
		{
			return result; //invalid string
		}
		// convert hex numbers to real numbers
		int red = int.Parse(hexString[..2], NumberStyles.AllowHexSpecifier);
		int green = int.Parse(hexString.Substring(2, 2), NumberStyles.AllowHexSpecifier);
		int blue = int.Parse(hexString.Substring(4, 2), NumberStyles.AllowHexSpecifier);
		result = Color.FromArgb(red, green, blue);
		return result;
	}

	/// <summary>
	/// Scales each channel down by the percentage: with 25, R=200 becomes 200/100*75 = 150. A
	/// percentage of zero or less, or over 100, returns the colour unchanged, and the result always
	/// has alpha 255.
	/// </summary>
	public static Color DarkenColor(this Color color, float percentage)
	{
		if (percentage is > 0 and <= 100)
		{
			return Color.FromArgb((int)((color.R / 100.0f) * (100.0f - percentage)), (int)((color.G / 100.0f) * (100.0f - percentage)), (int)((color.B / 100.0f) * (100.0f - percentage)));
		}
		return color;
	}
	
	/// <summary>
	/// Moves each channel toward 255 by the percentage of the remaining gap: R=100 at 50 gives 100
	/// + 155/100*50 = 177.5, truncated to 177.
	/// </summary>
	public static Color LightenColor(this Color color, float percentage)
	{
		if (percentage is > 0 and <= 100)
		{
			return Color.FromArgb((int)(color.R + ((255 - color.R) / 100.0f) * percentage), (int)(color.G + ((255 - color.G) / 100.0f) * percentage), (int)(color.B + ((255 - color.B) / 100.0f) * percentage));
		}
		return color;
	}
}
