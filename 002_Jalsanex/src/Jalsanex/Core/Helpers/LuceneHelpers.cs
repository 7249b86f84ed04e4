/*
 * Escapes Lucene query-syntax characters by putting a backslash before each listed token, applying
 * the replacements in array order.
 */
using Jalsanex.Core.Halide;

namespace Jalsanex.Core.Helpers
{
    public static class LuceneHelpers
    {
        
        //
        // Special characters https://lucene.apache.org/core/3_5_0/queryparsersyntax.html#Escaping Special Characters
        //
        // \+-&&||!(){}[]^"~*?:\
        public static readonly string[] LuceneSpecialCharacters = new string[] { "\\", "/",  
                                                                        "+", "-", "&&", "||",
                                                                        "!", "(", ")", "{", "}",
                                                                        "[", "]", "^", "\"", "~",
                                                                        "*", "?", ":" };

        public static string EscapeLuceneCharacters(this string value) {

            string str = string.Empty;

            if (value.HasValue()) {
                str = value;
                // The backslash must stay first in the array; escaping it later would double the
                // backslashes already inserted for other tokens. Example: "a+b" becomes "a\+b".
                foreach(string c in LuceneSpecialCharacters) {
                    str = str.Replace(c, "\\" + c);
                }
            }

            return str;

        }

    }
}
