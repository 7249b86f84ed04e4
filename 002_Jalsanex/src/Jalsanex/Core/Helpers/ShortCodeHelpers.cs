/*
 * Expands "{{name}}" placeholders in a string with the "value" property of matching children under
 * stateService.ShortCodes, compared by lowercased name; "{{year}}" becomes the current year. A
 * code's value is expanded recursively, and a thread-static set of names currently in progress
 * stops a code from expanding inside itself. All work happens on a StringBuilder borrowed from the
 * state service pool, which goes back to the pool after the result string is taken. After each
 * code replacement, paragraph tags that end up doubled or that wrap block elements are collapsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Web.Common.PublishedModels;

namespace Jalsanex.Core.Helpers
{
    public static class ShortCodeHelpers
    {
        // Names of codes currently being expanded on this thread.
        [ThreadStatic]
        private static HashSet<string> _expanding;
        public static string ProcessShortCodes(this string value, IStateService stateService, bool htmlEncodeAmpersands = true)
        {
            var input = stateService.StringBuilderPool.Get();

            input.Append(value);

            if (input.HasValue())
            {
                // The regex step is skipped when the text contains no "{{".
                if (input.SubstringCount("{{") > 0)
                {
                    var rootShortCodes = stateService.ShortCodes;
                    // The pattern accepts letters, digits, hyphens, underscores, pipes,
                    // parentheses, square brackets and whitespace between the braces. Matches come
                    // from the original value, not from the builder, so text inserted by a
                    // replacement is not matched again at this level; nested codes are expanded by
                    // the recursive call instead.
                    var regex = new Regex(@"\{\{[a-zA-Z0-9\-_\|\(\)\s\[\]]{0,}\}\}");

                    foreach (var item in regex.Matches(value))
                    {
                        // The braces are stripped and the text is lowercased, so "{{Phone}}" gives
                        // "phone". Inner spaces are kept, so "{{ year }}" does not equal "year".
                        string shortCodeText = item.ToString().Replace("{{", string.Empty).Replace("}}", string.Empty).ToLower();

                        if (shortCodeText == "year")
                        {
                            // StringBuilder.Replace changes every occurrence, so for repeated
                            // placeholders the first match does all the work and later identical
                            // matches find nothing left to replace.
                            input.Replace(item.ToString(), DateTime.Now.Year.ToString());
                            continue;
                        }

                        var foundShortCode = rootShortCodes?.Children.FirstOrDefault(s => s.Name.ToLower() == shortCodeText);
                        if (foundShortCode != null)
                        {
                            string shortCodeValue = foundShortCode.SafeValue("value", "").Trim();

                            // Recursion expands codes inside a code's own value; a code already
                            // being expanded further up the chain is left as its placeholder.
                            if (_expanding == null)
                            {
                                _expanding = new HashSet<string>();
                            }

                            // Add returns false when the name is already being expanded. The
                            // placeholder is then left in place: if A's value contains {{b}} and
                            // B's value contains {{a}}, expanding A expands B, but the {{a}}
                            // inside B stays as literal text.
                            if (!_expanding.Add(shortCodeText))
                            {
                                continue;
                            }

                            string expandedValue;
                            try
                            {
                                // htmlEncodeAmpersands is passed down, so nested values are
                                // encoded in the inner call; the outer pass then finds " &amp; "
                                // rather than " & " and does not encode it twice.
                                expandedValue = ProcessShortCodes(shortCodeValue, stateService, htmlEncodeAmpersands);
                            }
                            finally
                            {
                                // The name is removed in finally, so an exception during expansion
                                // does not leave it blocked for later calls on the same thread.
                                _expanding.Remove(shortCodeText);
                            }

                            input.Replace(item.ToString(), expandedValue);

                            // Code values often carry their own paragraphs: "<p>{{intro}}</p>"
                            // with the value "<p>Hi</p>" gives "<p><p>Hi</p></p>", which these
                            // replacements reduce to "<p>Hi</p>". They run over the whole builder,
                            // not just the inserted text.
                            input.Replace("<p><p>","<p>");
                            input.Replace("<p><div>","<div>");
                            input.Replace("<p><h1>","<h1>");
                            input.Replace("<p><h2>","<h2>");
                            input.Replace("<p><h3>","<h3>");
                            input.Replace("<p><h4>","<h4>");
                            input.Replace("<p><h5>","<h5>");
                            input.Replace("<p><h6>","<h6>");

                            input.Replace("</p></p>","</p>");
                            input.Replace("</div></p>","</div>");
                            input.Replace("</h1></p>","</h1>");
                            input.Replace("</h2></p>","</h2>");
                            input.Replace("</h3></p>","</h3>");
                            input.Replace("</h4></p>","</h4>");
                            input.Replace("</h5></p>","</h5>");
                            input.Replace("</h6></p>","</h6>");
                        }
                    }
                }

                if (htmlEncodeAmpersands)
                {
                    // Only an ampersand with a space on each side is encoded, so existing entities
                    // such as "&amp;" stay as they are.
                    input.Replace(" & ", " &amp; ");
                }
            }
            else
            {
                // When HasValue reports no value, the builder is cleared, so the method returns an
                // empty string.
                input.Clear();
            }

            // The string is taken before the builder is returned, because a returned builder can
            // be handed out and changed by another caller.
            var result = input.ToString();

            stateService.StringBuilderPool.Return(input);

            return result;
        }
    }
}
