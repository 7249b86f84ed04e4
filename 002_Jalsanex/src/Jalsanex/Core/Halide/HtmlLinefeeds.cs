/*
 * Two options, paragraphs or line breaks, for HTML line-feed handling.
 */
namespace Jalsanex.Core.Halide
{
	public enum HtmlLinefeeds
	{
		Paragraphs,
		LineBreaks
	}
}
