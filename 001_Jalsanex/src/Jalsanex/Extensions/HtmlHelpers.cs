/*
 * Passes markup through ForAttribute with the given quote and escape strings, then wraps it in an
 * HtmlString so that Razor writes it without encoding it again.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Jalsanex.Extensions;

public static class HtmlHelpers
{
    public static HtmlString RawAttribute(this IHtmlHelper html, string markup, string quoteChar = "\"", string escapedChar = "&quot;")
    {
        return new HtmlString(markup.ForAttribute(quoteChar, escapedChar));
    }
}
