/*
 * Provides SCSS breakpoint values and a lookup of breakpoint short codes. A breakpoint is read
 * from the state service's cache when its key exists; otherwise it is parsed from a stylesheet on
 * disk and returned without being written to the cache.
 */
using System.Collections.Generic;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;

namespace Jalsanex.Core.Helpers
{
    public static class ScssHelpers
    {
        /// <summary>
        /// The name is lowercased, and both the cache key and the text searched in the file use
        /// that lowercase form. "false" is returned when the file scan finds no "px".
        /// </summary>
        public static string GetCssBreakpoint(IStateService stateService, string shortBreakpointName)
        {
            var breakPointValue = "false";
            shortBreakpointName = shortBreakpointName.ToLower();
            if (stateService.CacheService.Exists($"{shortBreakpointName}-breakpoint"))
            {
                breakPointValue = stateService.CacheService.Value<string>($"{shortBreakpointName}-breakpoint");
            }
            else
            {
                var breakPointConfig = System.IO.File.ReadAllText(Storage.MapPath("/assets/scss-cache/_config-media-breakpoints.scss", stateService.HttpContextAccessor.HttpContext, false) ?? string.Empty);
                // The scan starts just past "name:". For example, "note" gives the index of
                // "note:" plus 5.
                var breakPointConfigPos = breakPointConfig.IndexOf($"{shortBreakpointName}:", System.StringComparison.Ordinal) + shortBreakpointName.Length + 1;
                for (var i = breakPointConfigPos; i < breakPointConfig.Length - 1; i++)
                {
                    // The loop moves forward until the next "px" and takes the text from the start
                    // position through "px", trimmed. For example, "note: 1024px;" gives "1024px".
                    // Setting i to the end stops the loop after the first match.
                    if (breakPointConfig.Substring(i, 2) == "px")
                    {
                        breakPointValue = breakPointConfig.Substring(breakPointConfigPos, i - breakPointConfigPos + 2).Trim();
                        i = breakPointConfig.Length - 1;
                    }
                }
            }
            return breakPointValue;
        }

        /// <summary>
        /// Maps lowercase device labels to short codes. The dictionary uses the default ordinal,
        /// case-sensitive comparer, so a lookup key must match a label exactly, including its case
        /// and parentheses.
        /// </summary>
        public static readonly Dictionary<string, string> BreakpointMenuCodes = new Dictionary<string, string>
        {
            { "mobile phone", "zero" },
            { "large mobile phone", "phab" },
            { "tablet (portrait)", "tabp" },
            { "tablet (landscape)", "tabl" },
            { "notebook display", "note" },
            { "desktop display", "desk" },
            { "large desktop display", "elas" }
        };
    }
}
