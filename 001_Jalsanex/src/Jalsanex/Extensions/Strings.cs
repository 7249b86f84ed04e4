using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalsanex.Extensions;

/// <summary>
/// String helpers used across the library: emptiness checks, cutting, slugs, URL parts, HTML
/// stripping and a few StringBuilder edits.
/// </summary>
public static class Strings
{
    /// <summary>
    /// True when the string holds something other than white space.
    /// </summary>
    public static bool HasValue(this string? value)
    {
        return !string.IsNullOrWhiteSpace(value);
    }

    /// <summary>
    /// True for null, empty or white space only.
    /// </summary>
    public static bool IsEmpty(this string? value)
    {
        return string.IsNullOrWhiteSpace(value);
    }

    /// <summary>
    /// The first length characters, or the whole string when it is shorter.
    /// </summary>
    public static string Left(this string value, int length)
    {
        if (length <= 0)
        {
            return string.Empty;
        }

        return value.Length <= length ? value : value[..length];
    }

    /// <summary>
    /// The text before the first occurrence of delimiter, or the whole string when it is not found.
    /// </summary>
    public static string Left(this string value, string delimiter)
    {
        var index = value.IndexOf(delimiter, StringComparison.Ordinal);

        return index < 0 ? value : value[..index];
    }

    /// <summary>
    /// The text after the last occurrence of delimiter, or null when the delimiter is not found.
    /// </summary>
    public static string? Right(this string value, string delimiter)
    {
        var index = value.LastIndexOf(delimiter, StringComparison.Ordinal);

        return index < 0 ? null : value[(index + delimiter.Length)..];
    }

    public static bool InvariantNotEquals(this string? value, string? compareTo)
    {
        return !string.Equals(value, compareTo, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool IsGuid(this string? value)
    {
        return Guid.TryParse(value, out _);
    }

    public static bool MatchesPattern(this string value, string pattern)
    {
        return Regex.IsMatch(value, pattern);
    }

    /// <summary>
    /// Lower case, diacritics removed, and every run of other characters than letters and digits
    /// turned into one hyphen, with none at either end. "Café Menu!" gives "cafe-menu".
    /// </summary>
    public static string MakeSlug(this string value)
    {
        var text = value.RemoveDiacritics().ToLowerInvariant();

        return Regex.Replace(text, "[^a-z0-9]+", "-").Trim('-');
    }

    public static string RemoveDiacritics(this string value)
    {
        var decomposed = value.Normalize(NormalizationForm.FormD);
        StringBuilder sb = new(decomposed.Length);

        foreach (var c in decomposed)
        {
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
            {
                sb.Append(c);
            }
        }

        return sb.ToString().Normalize(NormalizationForm.FormC);
    }

    /// <summary>
    /// Escapes the quote character so the text can sit inside an HTML attribute.
    /// </summary>
    public static string ForAttribute(this string value, string quoteChar = "\"", string escapedChar = "&quot;")
    {
        return value.Replace(quoteChar, escapedChar);
    }

    /// <summary>
    /// An HTML id made from a GUID; it starts with a letter, as an id must.
    /// </summary>
    public static string GuidToId(this Guid guid)
    {
        return "id" + guid.ToString("N");
    }

    public static string CreateUniqueId()
    {
        return GuidToId(Guid.NewGuid());
    }

    /// <summary>
    /// The URL without its query string (from the first '?').
    /// </summary>
    public static string RemoveQueryString(this string url)
    {
        var index = url.IndexOf('?');

        return index < 0 ? url : url[..index];
    }

    /// <summary>
    /// The query string of a URL including its '?', or an empty string when there is none.
    /// </summary>
    public static string QueryString(this string url)
    {
        var index = url.IndexOf('?');

        return index < 0 ? string.Empty : url[index..];
    }

    public static string GetFilename(this string path)
    {
        return Path.GetFileName(path.RemoveQueryString());
    }

    /// <summary>
    /// Removes tags. With decodeEntities the entities become plain characters; with
    /// collapseWhitespace every run of white space becomes one space.
    /// </summary>
    public static string StripHtml(this string html, bool trim = true, bool decodeEntities = false, bool collapseWhitespace = true)
    {
        var text = Regex.Replace(html, "<[^>]*>", string.Empty);

        if (decodeEntities)
        {
            text = WebUtility.HtmlDecode(text);
        }

        if (collapseWhitespace)
        {
            text = Regex.Replace(text, @"\s+", " ");
        }

        return trim ? text.Trim() : text;
    }

    /// <summary>
    /// Plain text from HTML: block ends and breaks become line breaks (or spaces without
    /// keepLinebreaks), tags are removed and entities decoded.
    /// </summary>
    public static string HtmlToText(this string html, bool keepLinebreaks = true, bool trim = true)
    {
        var text = Regex.Replace(html, @"<(br|hr)\s*/?>|</(p|div|h[1-6]|li|tr|blockquote)>", "\n", RegexOptions.IgnoreCase);
        text = Regex.Replace(text, "<[^>]*>", string.Empty);
        text = WebUtility.HtmlDecode(text);

        if (!keepLinebreaks)
        {
            text = Regex.Replace(text, @"\s+", " ");
        }

        return trim ? text.Trim() : text;
    }

    public static string ToPascalCase(this string value)
    {
        StringBuilder sb = new(value.Length);
        var upperNext = true;

        foreach (var c in value)
        {
            if (c is '-' or '_' or ' ' or '.')
            {
                upperNext = true;
                continue;
            }

            sb.Append(upperNext ? char.ToUpperInvariant(c) : c);
            upperNext = false;
        }

        return sb.ToString();
    }

    public static string ToCamelCase(this string value)
    {
        var pascal = value.ToPascalCase();

        return pascal.Length == 0 ? pascal : char.ToLowerInvariant(pascal[0]) + pascal[1..];
    }

    /// <summary>
    /// Puts a space after every interval characters: "ABCDEFGH" with 4 gives "ABCD EFGH".
    /// </summary>
    public static string InsertSpacesInSequence(this string value, int interval)
    {
        StringBuilder sb = new(value.Length + value.Length / Math.Max(interval, 1));

        for (var i = 0; i < value.Length; i++)
        {
            if (i > 0 && interval > 0 && i % interval == 0)
            {
                sb.Append(' ');
            }

            sb.Append(value[i]);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Re-indents text whose lines are indented in steps of fromSpaces, so that each step becomes
    /// toSpaces.
    /// </summary>
    public static string NormalizeIndentation(this string text, int fromSpaces, int toSpaces)
    {
        var lines = text.Replace("\r\n", "\n").Split('\n');

        for (var i = 0; i < lines.Length; i++)
        {
            var indent = lines[i].Length - lines[i].TrimStart(' ').Length;
            lines[i] = new string(' ', indent / fromSpaces * toSpaces + indent % fromSpaces) + lines[i][indent..];
        }

        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// Doubles single quotes, so the text can sit inside a SQL string literal.
    /// </summary>
    public static string SqlSanitize(this string value)
    {
        return value.Replace("'", "''");
    }

    /// <summary>
    /// The GUID of an Umbraco UDI such as "umb://media/4fa7...": the last segment, in 32 hex
    /// digits. Guid.Empty when it does not parse.
    /// </summary>
    public static Guid UdiToGuid(this string udi)
    {
        var key = udi.TrimEnd('/');
        key = key[(key.LastIndexOf('/') + 1)..];

        return Guid.TryParse(key, out var guid) ? guid : Guid.Empty;
    }

    /// <summary>
    /// Removes every leading occurrence of trimString.
    /// </summary>
    public static string TrimStart(this string value, string trimString, StringComparison comparison)
    {
        if (trimString.Length == 0)
        {
            return value;
        }

        while (value.StartsWith(trimString, comparison))
        {
            value = value[trimString.Length..];
        }

        return value;
    }

    /// <summary>
    /// Removes every trailing occurrence of trimString.
    /// </summary>
    public static string TrimEnd(this string value, string trimString, StringComparison comparison)
    {
        if (trimString.Length == 0)
        {
            return value;
        }

        while (value.EndsWith(trimString, comparison))
        {
            value = value[..^trimString.Length];
        }

        return value;
    }

    /// <summary>
    /// Removes every trailing occurrence of trimString from the builder itself.
    /// </summary>
    public static StringBuilder TrimEnd(this StringBuilder sb, string trimString, StringComparison comparison)
    {
        var trimmed = sb.ToString().TrimEnd(trimString, comparison);
        sb.Length = trimmed.Length;

        return sb;
    }

    /// <summary>
    /// Removes leading and trailing white space from the builder itself.
    /// </summary>
    public static StringBuilder Trim(this StringBuilder sb)
    {
        var end = sb.Length;
        while (end > 0 && char.IsWhiteSpace(sb[end - 1]))
        {
            end--;
        }

        sb.Length = end;

        var start = 0;
        while (start < sb.Length && char.IsWhiteSpace(sb[start]))
        {
            start++;
        }

        return sb.Remove(0, start);
    }

    /// <summary>
    /// Turns every CRLF, CR or LF in the builder into linebreak.
    /// </summary>
    public static StringBuilder NormalizeLinebreaks(this StringBuilder sb, string linebreak)
    {
        var text = sb.ToString().Replace("\r\n", "\n").Replace('\r', '\n');
        if (linebreak != "\n")
        {
            text = text.Replace("\n", linebreak);
        }

        return sb.Clear().Append(text);
    }

    public static bool Contains(this StringBuilder sb, char value)
    {
        for (var i = 0; i < sb.Length; i++)
        {
            if (sb[i] == value)
            {
                return true;
            }
        }

        return false;
    }
}
