/*
 * Escapes Lucene query syntax characters in a string by prefixing each occurrence with a
 * backslash; null or empty input returns an empty string.
 */
using Jalsanex.Core.Halide;
using Jalsanex.Extensions;

namespace Jalsanex.Core.Helpers
{
    public static class LuceneHelpers
    {
        public static readonly string[] LuceneSpecialCharacters = ["\\", "/", "+", "-", "&&", "||", "!", "(", ")", "{", "}", "[", "]", "^", "\"", "~", "*", "?", ":"];

        public static string EscapeLuceneCharacters(this string value)
        {
            string result = string.Empty;

            if (value.HasValue())
            {
                result = value;

                // The backslash comes first in the array, so original backslashes are doubled
                // before any escape backslashes are added, and those added backslashes are not
                // escaped again.
                foreach (var l in LuceneSpecialCharacters)
                {
                    result = result.Replace(l, @"\" + l);
                }
            }

            return result;
        }
    }
}
