/*
 * Serves generated stylesheets over HTTP: the compiled application.css with theme breakpoints
 * rewritten, its source map, a color theme built from CMS color nodes, and base font and
 * breakpoint variables. Each action runs the same cache flow. It reads metaDataCacheSeconds from
 * the site settings, and when that is positive and StateService.ShouldCacheContent() agrees, it
 * returns the ContentResult already stored in the runtime cache under a key made from the home
 * node's key and the file name. Otherwise it builds the content, returns it, and stores a copy for
 * later requests. GetContentType turns each extension into a MIME type through the provider
 * created in the constructor.
 */
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;

namespace Jalsanex.Core.Controllers;

/// <summary>
/// The [controller] token is replaced by the class name without its Controller suffix, so the
/// actions answer under jalsanex/AssetProcessor/ followed by the file name.
/// </summary>
[Route("jalsanex/[controller]")]
public class AssetProcessorController : Controller
{
    private IStateService StateService { get; }
    private IWebHostEnvironment WebHostEnvironment { get; }
    /// <summary>
    /// Created once per controller instance and only read by GetContentType.
    /// </summary>
    private FileExtensionContentTypeProvider FileProvider { get; set; }

    /// <summary>
    /// Path mapping in the actions goes through StateService.WebHostEnvironment, not the
    /// environment stored here.
    /// </summary>
    public AssetProcessorController(IStateService stateService, IWebHostEnvironment env)
    {
        this.StateService = stateService;
        this.WebHostEnvironment = env;
        this.FileProvider = new FileExtensionContentTypeProvider();
    }

    /// <summary>
    /// Returns the compiled stylesheet with its media-query breakpoints moved to the theme's
    /// values. It does this in two passes: every overridden breakpoint is first swapped for a
    /// placeholder token, and only then are the tokens swapped for new pixel sizes. Example: if
    /// phab moves from 576 to 768 and tabp from 768 to 992, replacing directly would turn phab's
    /// queries into 768 and then into 992 on the tabp step. The tokens keep each rewrite separate.
    /// </summary>
    [HttpGet("application.css")]
    public async Task<IActionResult> GetCss()
    {
        var home = StateService.Home;
        // A missing setting yields 0, which turns caching off both for reading and for storing.
        var cacheDuration = StateService.Settings.SafeValue("metaDataCacheSeconds", 0);
        var useMetadataCache = cacheDuration > 0 && StateService.ShouldCacheContent();

        if (useMetadataCache)
        {
            // Without a home node the key is built from Guid.Empty, so all such requests share one
            // cache entry per file name.
            if (CacheHelpers.ItemExists(StateService.RuntimeCache, CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "application.css")))
            {
                // Passes an empty ContentResult as the default value for SafeGetCacheItem.
                return CacheHelpers.SafeGetCacheItem<ContentResult>(StateService.RuntimeCache, CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "application.css"), new ContentResult());
            }
        }

        // When the path is null or the file does not exist, the builder stays empty. An empty
        // stylesheet is then returned and, if caching is on, cached.
        var cssPath = Storage.MapPath("/assets/stylesheets/application.css", StateService.WebHostEnvironment);
        var css = new StringBuilder();

        if (System.IO.File.Exists(cssPath ?? string.Empty))
        {
            css.Append(await System.IO.File.ReadAllTextAsync(cssPath ?? string.Empty));

            var pendingSizes = new List<(string Code, int Size)>();

            foreach (var item in ScssHelpers.BreakpointMenuCodes)
            {
                // Skips the code when the theme is null or has no value for that breakpoint, so
                // the compiled value stays in place.
                if (StateService.Theme?.HasValue($"{item.Value}BreakPoint") ?? false)
                {
                    var newSize = StateService.Theme.Value<int>($"{item.Value}BreakPoint");
                    // The old size is the default breakpoint with its px suffix trimmed. int.Parse
                    // throws if what remains is not an integer.
                    var oldSize = int.Parse(ScssHelpers.GetCssBreakpoint(StateService, item.Value).Trim("px"));

                    // Four forms are covered: min-width and max-width, each with and without a
                    // space after the colon. Max-width queries are matched at one pixel below the
                    // breakpoint; for example, old size 768 matches "(max-width: 767px)".
                    css.Replace($"(min-width: {oldSize}px)", $"(min-width: {item.Value})");
                    css.Replace($"(max-width: {oldSize - 1}px)", $"(max-width: {item.Value}-1)");
                    css.Replace($"(min-width:{oldSize}px)", $"(min-width:{item.Value})");
                    css.Replace($"(max-width:{oldSize - 1}px)", $"(max-width:{item.Value}-1)");
                    // Kept so the second pass knows each code's new size after all the
                    // placeholders are in place.
                    pendingSizes.Add((item.Value, newSize));
                }
            }

            // This second pass only acts on tokens written by the pass above, so it has to
            // run after that pass has finished for every breakpoint.
            foreach (var (code, newSize) in pendingSizes)
            {
                css.Replace($"(min-width: {code})", $"(min-width: {newSize}px)");
                // The one-pixel offset is restored against the new size; for example, a new size
                // of 992 gives "(max-width: 991px)".
                css.Replace($"(max-width: {code}-1)", $"(max-width: {newSize - 1}px)");
                css.Replace($"(min-width:{code})", $"(min-width:{newSize}px)");
                css.Replace($"(max-width:{code}-1)", $"(max-width:{newSize - 1}px)");
            }
        }

        // The live response has no banner. Only the cached copy below gets one, so a response
        // served from the cache can be told apart from a fresh one.
        var response = Content(css.ToString(), GetContentType(".css"));

        var cachedResponse = this.Content(css.ToString().Insert(0, "/* CACHED GENERATED CSS */\r\n\r\n"), GetContentType(".css"));

        // The factory only hands back the result built above; InsertCacheItem is not given
        // cacheDuration.
        if (useMetadataCache) StateService.RuntimeCache.InsertCacheItem(CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "application.css"), () => (cachedResponse));

        return response;
    }

    /// <summary>
    /// Reads the source map from disk and returns it unchanged, using the same cache flow as
    /// GetCss. No breakpoints are rewritten and no banner is added, so the cached copy is the same
    /// text as the fresh one.
    /// </summary>
    [HttpGet("application.css.map")]
    public async Task<IActionResult> GetCssMap()
    {
        var home = StateService.Home;
        var cacheDuration = StateService.Settings.SafeValue("metaDataCacheSeconds", 0);
        var useMetadataCache = cacheDuration > 0 && StateService.ShouldCacheContent();

        if (useMetadataCache)
        {
            if (CacheHelpers.ItemExists(StateService.RuntimeCache, CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "application.css.map")))
            {
                return CacheHelpers.SafeGetCacheItem<ContentResult>(StateService.RuntimeCache, CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "application.css.map"), new ContentResult());
            }
        }

        // A missing file gives an empty body, which is returned and cached like a real map.
        var mapPath = Storage.MapPath("/assets/stylesheets/application.css.map", StateService.WebHostEnvironment);
        var map = new StringBuilder();

        if (System.IO.File.Exists(mapPath ?? string.Empty))
        {
            map.Append(await System.IO.File.ReadAllTextAsync(mapPath ?? string.Empty));
        }

        // GetContentType turns ".css.map" into "sample.css.map", so the provider looks up the .map
        // extension. If it has no entry for it, GetContentType throws.
        var response = Content(map.ToString(), GetContentType(".css.map"));

        var cachedResponse = this.Content(map.ToString(), GetContentType(".css.map"));

        if (useMetadataCache) StateService.RuntimeCache.InsertCacheItem(CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "application.css.map"), () => (cachedResponse));

        return response;
    }

    /// <summary>
    /// Builds the color theme entirely from CMS data and reads no file. Each Color child of the
    /// Colors node adds declarations to a light palette and a dark palette, and the active page
    /// color set adds page-level variables. These pieces are placed into :root, a
    /// prefers-color-scheme dark block for [auto-theme] and a [dark-theme] block. Inside the two
    /// dark blocks, a [light-theme] descendant restores the light palette.
    /// </summary>
    [HttpGet("color-theme.css")]
    public IActionResult GetColorCss()
    {
        var home = StateService.Home;
        var cacheDuration = StateService.Settings.SafeValue("metaDataCacheSeconds", 0);
        var useMetadataCache = cacheDuration > 0 && StateService.ShouldCacheContent();

        if (useMetadataCache)
        {
            if (CacheHelpers.ItemExists(StateService.RuntimeCache, CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "color-theme.css")))
            {
                return CacheHelpers.SafeGetCacheItem<ContentResult>(StateService.RuntimeCache, CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "color-theme.css"), new ContentResult());
            }
        }

        var lightPalette = new StringBuilder();
        var darkPalette = new StringBuilder();

        var pageColor = string.Empty;

        // A null Colors node yields an empty sequence, so neither palette gets any entries.
        foreach (var child in StateService.Colors?.Children() ?? Array.Empty<IPublishedContent>())
        {
            // Children of other content types are ignored.
            if (child is Color color)
            {
                var colorName = color.Name ?? string.Empty;

                // Colors with no name are skipped, so every declaration has a property name.
                if (colorName.HasValue())
                {
                    // Three declarations per color. The first is the light value, under
                    // GetColorName's result with --sf-color- swapped for --color-; it falls back
                    // to inherit when ColorValue is empty. The second is the dark-mode variable,
                    // whose value falls back to the light value and then to inherit. The third
                    // makes the GetColorName alias point at the light variable.
                    lightPalette.Append(@$"
{ColorSetHelpers.GetColorName(colorName).Replace("--sf-color-", "--color-")}: {(color.ColorValue?.HasValue() ?? false ? color.ColorValue : "inherit").NormalizeColor()};
{ColorSetHelpers.GetDarkModeColorName(colorName)}: {(!(color.DarkModeColorValue?.HasValue() ?? false) ? color.ColorValue ?? "inherit" : color.DarkModeColorValue).NormalizeColor()};
{ColorSetHelpers.GetColorName(colorName)}: var({ColorSetHelpers.GetColorName(colorName).Replace("--sf-color-", "--color-")});
");

                    // The dark palette only re-points the same alias at the dark-mode variable. A
                    // selector that includes it switches every color that goes through the alias.
                    darkPalette.Append(@$"
{ColorSetHelpers.GetColorName(colorName)}: var({ColorSetHelpers.GetDarkModeColorName(colorName)});
");

                }
            }
        }

        // Without a ColorSet, pageColor stays empty and the page-level variables such as
        // --background-color are never declared by this stylesheet.
        if (StateService.Theme?.PageColorSet is ColorSet activePageColorSet)
        {
            // The ?? alternatives, such as var(--color) for the bold color or var(--button-color)
            // for the outline, apply only when ColorSetHelpers.ColorValue returns null.
            pageColor = @$"/**
 * Set Default Color Values
 */

--background-color: {ColorSetHelpers.ColorValue(activePageColorSet.BackgroundColorValue, "inherit") ?? "inherit"};
--color: {ColorSetHelpers.ColorValue(activePageColorSet.ForegroundColorValue, "inherit") ?? "inherit"};
--bold-color: {ColorSetHelpers.ColorValue(activePageColorSet.BoldColorValue, "inherit") ?? "var(--color)"};
--anchor-color: {ColorSetHelpers.ColorValue(activePageColorSet.AnchorColorValue, "inherit") ?? "inherit"};
--anchor-hover-color: {ColorSetHelpers.ColorValue(activePageColorSet.AnchorHoverColorValue, "inherit") ?? "inherit"};
--heading-color: {ColorSetHelpers.ColorValue(activePageColorSet.HeadingColorValue, "inherit") ?? "inherit"};
--accent-color: {ColorSetHelpers.ColorValue(activePageColorSet.AccentColorValue, "inherit") ?? "inherit"};

--button-color: {ColorSetHelpers.ColorValue(activePageColorSet.ButtonColorValue, "inherit") ?? "inherit"};
--button-text-color: {ColorSetHelpers.ColorValue(activePageColorSet.ButtonTextColorValue, "inherit") ?? "inherit"};
--button-outline-color: {ColorSetHelpers.ColorValue(activePageColorSet.ButtonOutlineColorValue, "inherit") ?? "var(--button-color)"};
--button-hover-color: {ColorSetHelpers.ColorValue(activePageColorSet.ButtonHoverColorValue, "inherit") ?? "var(--button-color)"};
--button-hover-text-color: {ColorSetHelpers.ColorValue(activePageColorSet.ButtonHoverTextColorValue, "inherit") ?? "var(--button-text-color)"};
--button-hover-outline-color: {ColorSetHelpers.ColorValue(activePageColorSet.ButtonHoverOutlineColorValue, "inherit") ?? "var(--button-outline-color)"};";
        }

        // Strings.Indent is applied to each inserted block to match the nesting depth of where it
        // lands. In the media query, the [auto-theme] dark palette is emitted only when
        // Theme.DetectDarkMode is true; otherwise that block is empty. The [dark-theme] block
        // always receives the dark palette.
        var css = @$"/**
 * COLOR PALETTE AND THEME HANDLING
 */

:root {{

    /**
     * Establish Color Properties
     */

    {Strings.Indent(lightPalette.ToString(), "    ")}

    {Strings.Indent(pageColor, "    ")}
}}

/**
 * Establish Default Colors
 */

body {{
    background-color: var(--background-color);
    color: var(--color);
}}

strong, b {{
    color: var(--bold-color);
}}

h1, h2, h3, h4, h5, h6 {{
    --anchor-color: var(--heading-color);
    color: var(--heading-color);
}}

a:not([role=""button""]) {{
    color: var(--anchor-color);
}}

a:not([role=""button""]):hover {{
    color: var(--anchor-hover-color);
}}

button, a[role=""button""], [sf-button], input[type=""button""], input[type=""submit""], input[type=""cancel""] {{
    background-color: var(--button-color);
    border-color: var(--button-outline-color);
    color: var(--button-text-color);
}}

button:hover, a[role=""button""]:hover, [sf-button]:hover, input[type=""button""]:hover, input[type=""submit""]:hover, input[type=""cancel""]:hover {{
    background-color: var(--button-hover-color);
    border-color: var(--button-hover-outline-color);
    color: var(--button-hover-text-color);
}}

/**
 * Detect dark mode change event and switch color palette
 */

@media (prefers-color-scheme: dark) {{

    [auto-theme] {{

        {(StateService.Theme?.DetectDarkMode ?? false ? Strings.Indent(darkPalette.ToString(), "        ") : string.Empty)}

    }}

    [auto-theme] [light-theme] {{

        {Strings.Indent(lightPalette.ToString(), "        ")}

        {Strings.Indent(pageColor, "        ")}

        color: var(--color);

    }}

    /**
     * Establish Default Colors
     */

    [auto-theme] [light-theme] strong,
    [auto-theme] [light-theme] b {{
        color: var(--bold-color);
    }}

    [auto-theme] [light-theme] h1, 
    [auto-theme] [light-theme] h2, 
    [auto-theme] [light-theme] h3, 
    [auto-theme] [light-theme] h4, 
    [auto-theme] [light-theme] h5, 
    [auto-theme] [light-theme] h6 {{
        color: var(--heading-color);
    }}

    [auto-theme] [light-theme] a:not([role=""button""]) {{
        color: var(--anchor-color);
    }}

    [auto-theme] [light-theme] a:not([role=""button""]):hover {{
        color: var(--anchor-hover-color);
    }}

    [auto-theme] [light-theme] button, 
    [auto-theme] [light-theme] a[role=""button""], 
    [auto-theme] [light-theme] [sf-button], 
    [auto-theme] [light-theme] input[type=""button""], 
    [auto-theme] [light-theme] input[type=""submit""], 
    [auto-theme] [light-theme] input[type=""cancel""] {{
        background-color: var(--button-color);
        border-color: var(--button-outline-color);
        color: var(--button-text-color);
    }}

    [auto-theme] [light-theme] button:hover, 
    [auto-theme] [light-theme] a[role=""button""]:hover, 
    [auto-theme] [light-theme] [sf-button]:hover, 
    [auto-theme] [light-theme] input[type=""button""]:hover, 
    [auto-theme] [light-theme] input[type=""submit""]:hover, 
    [auto-theme] [light-theme] input[type=""cancel""]:hover {{
        background-color: var(--button-hover-color);
        border-color: var(--button-hover-outline-color);
        color: var(--button-hover-text-color);
    }}

}}

[dark-theme] {{

    {Strings.Indent(darkPalette.ToString(), "    ")}

}}

[dark-theme] [light-theme] {{

    {Strings.Indent(lightPalette.ToString(), "    ")}

    {Strings.Indent(pageColor, "    ")}

    color: var(--color);

}}

/**
 * Establish Default Colors
 */

[dark-theme] [light-theme] strong,
[dark-theme] [light-theme] b {{
    color: var(--bold-color);
}}

[dark-theme] [light-theme] h1, 
[dark-theme] [light-theme] h2, 
[dark-theme] [light-theme] h3, 
[dark-theme] [light-theme] h4, 
[dark-theme] [light-theme] h5, 
[dark-theme] [light-theme] h6 {{
    color: var(--heading-color);
}}

[dark-theme] [light-theme] a:not([role=""button""]) {{
    color: var(--anchor-color);
}}

[dark-theme] [light-theme] a:not([role=""button""]):hover {{
    color: var(--anchor-hover-color);
}}

[dark-theme] [light-theme] button, 
[dark-theme] [light-theme] a[role=""button""], 
[dark-theme] [light-theme] [sf-button], 
[dark-theme] [light-theme] input[type=""button""], 
[dark-theme] [light-theme] input[type=""submit""], 
[dark-theme] [light-theme] input[type=""cancel""] {{
    background-color: var(--button-color);
    border-color: var(--button-outline-color);
    color: var(--button-text-color);
}}

[dark-theme] [light-theme] button:hover, 
[dark-theme] [light-theme] a[role=""button""]:hover, 
[dark-theme] [light-theme] [sf-button]:hover, 
[dark-theme] [light-theme] input[type=""button""]:hover, 
[dark-theme] [light-theme] input[type=""submit""]:hover, 
[dark-theme] [light-theme] input[type=""cancel""]:hover {{
    background-color: var(--button-hover-color);
    border-color: var(--button-hover-outline-color);
    color: var(--button-hover-text-color);
}}
";

        var response = Content(css, GetContentType(".css"));
        // string.Insert returns a new string, so css itself stays without the banner and the live
        // response above has none.
        var cachedResponse = this.Content(css.Insert(0, "/* CACHED GENERATED CSS */\r\n\r\n"), GetContentType(".css"));

        if (useMetadataCache) StateService.RuntimeCache.InsertCacheItem(CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "color-theme.css"), () => (cachedResponse));

        return response;
    }

    /// <summary>
    /// Emits the base typography stylesheet. It contains CMS font imports and a :root block of
    /// breakpoint, font-scale and elastic-width variables. Font and heading variables come from the
    /// theme's default style set, followed by fixed page rules that read those variables. Headings
    /// h1 to h6 are then mapped onto their own variables.
    /// </summary>
    [HttpGet("base-styles.css")]
    public IActionResult GetBaseCss()
    {
        var home = StateService.Home;
        var cacheDuration = StateService.Settings.SafeValue("metaDataCacheSeconds", 0);
        var useMetadataCache = cacheDuration > 0 && StateService.ShouldCacheContent();

        if (useMetadataCache)
        {
            if (CacheHelpers.ItemExists(StateService.RuntimeCache, CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "base-styles.css")))
            {
                return CacheHelpers.SafeGetCacheItem<ContentResult>(StateService.RuntimeCache, CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "base-styles.css"), new ContentResult());
            }
        }

        // The builder is borrowed from a shared pool and returned after both result strings exist;
        // nothing may use css after that return.
        var css = StateService.StringBuilderPool.Get();

        // Each breakpoint uses the theme value when it is above zero and otherwise the default
        // from GetCssBreakpoint. For example, a TabpBreakPoint of 0 emits the default tabp size in
        // px. Font scales are written only when positive: they are in vw, except elas, whose scale
        // is divided by 100 and multiplied by the elas breakpoint in calc(). Each elastic width
        // defaults to the one for the breakpoint below it, so all resolve to 100% unless something
        // overrides a step.
        css.Append(@$"/**
 * Font Imports
 */

{(string.IsNullOrEmpty(StateService.Fonts?.Imports ?? string.Empty) ? "/* No font imports in CMS */" : StateService.Fonts?.Imports)}

:root {{

    /**
     * Font/UI Scales
     */

    --zero-breakpoint: 0px;
    --phab-breakpoint: {((StateService.Theme?.PhabBreakPoint ?? 0) > 0 ? StateService.Theme?.PhabBreakPoint : int.Parse(ScssHelpers.GetCssBreakpoint(StateService, "phab").Trim("px")))}px;
    --tabp-breakpoint: {((StateService.Theme?.TabpBreakPoint ?? 0) > 0 ? StateService.Theme?.TabpBreakPoint : int.Parse(ScssHelpers.GetCssBreakpoint(StateService, "tabp").Trim("px")))}px;
    --tabl-breakpoint: {((StateService.Theme?.TablBreakPoint ?? 0) > 0 ? StateService.Theme?.TablBreakPoint : int.Parse(ScssHelpers.GetCssBreakpoint(StateService, "tabl").Trim("px")))}px;
    --note-breakpoint: {((StateService.Theme?.NoteBreakPoint ?? 0) > 0 ? StateService.Theme?.NoteBreakPoint : int.Parse(ScssHelpers.GetCssBreakpoint(StateService, "note").Trim("px")))}px;
    --desk-breakpoint: {((StateService.Theme?.DeskBreakPoint ?? 0) > 0 ? StateService.Theme?.DeskBreakPoint : int.Parse(ScssHelpers.GetCssBreakpoint(StateService, "desk").Trim("px")))}px;
    --elas-breakpoint: {((StateService.Theme?.ElasBreakPoint ?? 0) > 0 ? StateService.Theme?.ElasBreakPoint : int.Parse(ScssHelpers.GetCssBreakpoint(StateService, "elas").Trim("px")))}px;

    {((StateService.Theme?.ZeroFontScale ?? 0) > 0 ? "--sf-zero-font-size: " + StateService.Theme?.ZeroFontScale.ToCssString("G") + "vw;" : "" )}
    {((StateService.Theme?.PhabFontScale ?? 0) > 0 ? "--sf-phab-font-size: " + StateService.Theme?.PhabFontScale.ToCssString("G") + "vw;" : "" )}
    {((StateService.Theme?.TabpFontScale ?? 0) > 0 ? "--sf-tabp-font-size: " + StateService.Theme?.TabpFontScale.ToCssString("G") + "vw;" : "" )}
    {((StateService.Theme?.TablFontScale ?? 0) > 0 ? "--sf-tabl-font-size: " + StateService.Theme?.TablFontScale.ToCssString("G") + "vw;" : "" )}
    {((StateService.Theme?.NoteFontScale ?? 0) > 0 ? "--sf-note-font-size: " + StateService.Theme?.NoteFontScale.ToCssString("G") + "vw;" : "" )}
    {((StateService.Theme?.DeskFontScale ?? 0) > 0 ? "--sf-desk-font-size: " + StateService.Theme?.DeskFontScale.ToCssString("G") + "vw;" : "" )}
    {((StateService.Theme?.ElasFontScale ?? 0) > 0 ? "--sf-elas-font-size: calc(var(--elas-breakpoint) * " + ((StateService.Theme?.ElasFontScale ?? 0) / 100).ToCssString("G") + ");" : "" )}

    --zero-elastic-width: 100%;
    --phab-elastic-width: var(--zero-elastic-width);
    --tabp-elastic-width: var(--phab-elastic-width);
    --tabl-elastic-width: var(--tabp-elastic-width);
    --note-elastic-width: var(--tabl-elastic-width);
    --desk-elastic-width: var(--note-elastic-width);
    --elas-elastic-width: var(--desk-elastic-width);
    --elastic-width: var(--zero-elastic-width);
");

        // Without a default style set, none of the font, anchor, button or heading variables are
        // declared. That includes the fallback heading block, which is inside this branch.
        if (StateService.Theme?.DefaultStyleSet is StyleSet défault)
        {
            css.Append($@"
    /**
     * Font Assignments
     */

    --font-family-body: {défault.BodyFontStack.SafeValue("sans-serif")};
    --font-family-mono: {défault.MonoFontStack.SafeValue("monospace")};
    --font-family-forms: {défault.FormFontStack.SafeValue("sans-serif")};

    /**
     * Establish Base Font Styles
     */

    --font-size: {(défault.FontSize > 0 ? $"{défault.FontSize.ToCssString("G")}rem" : "inherit")};
    --line-height: {(défault.LineHeight > 0 ? $"{défault.LineHeight.ToCssString("G")}" : "inherit")};
    --font-weight: {défault.FontWeight.SafeValue("normal")};
    --paragraph-spacing: {(défault.ParagraphSpacing > 0 ? $"{défault.ParagraphSpacing.ToCssString("G")}rem" : "inherit")};

    /**
     * Establish Anchor Styles
     */

    --anchor-font-weight: {défault.AnchorFontWeight.SafeValue("normal")};
    --anchor-underline: {(défault.AnchorUnderline ? "underline" : "none")};
    --anchor-hover-underline: {(défault.AnchorHoverUnderline ? "underline" : "none")};

    /**
     * Establish Button Styles
     */

    --button-font-weight: {défault.ButtonFontWeight.SafeValue("normal")};

    /**
     * Establish Heading Styles
     */
");

            // Heading levels configured in the CMS; the levels not listed here get fallback values
            // below.
            var headingsSet = new List<int>();

            if (défault.HeadingStyles?.Any() ?? false)
            {
                foreach (var heading in défault.HeadingStyles)
                {
                    if (heading.Content is HeadingStyle headingStyle)
                    {
                        // The type defaults to "H1" and is cut to its first two characters and
                        // lowercased; for example, "H3" becomes "h3". The digit after the h is
                        // parsed to 3 on the next line. A type shorter than two characters makes
                        // Substring throw, and a non-digit second character makes int.Parse throw.
                        var headingType = headingStyle.HeadingType.SafeValue("H1").Substring(0, 2).ToLower();

                        // If the same level appears twice, both sets of declarations are appended,
                        // and the later one wins in :root.
                        headingsSet.Add(int.Parse(headingType.Substring(1, headingType.Length - 1)));

                        // Margins use PropAvailable to test whether the property exists. If it
                        // does not, margin-top and margin-bottom become inherit and
                        // margin-top-first becomes 0.
                        css.Append($@"
    --{headingType}-font-size: {(headingStyle.FontSize > 0 ? $"{headingStyle.FontSize.ToCssString("G")}rem" : "inherit")};
    --{headingType}-line-height: {(headingStyle.LineHeight > 0 ? $"{headingStyle.LineHeight.ToCssString("G")}" : "inherit")};
    --{headingType}-font-weight: {headingStyle.FontWeight.SafeValue("normal")};
    --{headingType}-margin-top: {(headingStyle.PropAvailable("marginTop") ? $"{headingStyle.MarginTop.ToCssString("G")}rem" : "inherit")};
    --{headingType}-margin-top-first: {(headingStyle.PropAvailable("marginTopFirst") ? $"{headingStyle.MarginTopFirst.ToCssString("G")}rem" : "0")};
    --{headingType}-margin-bottom: {(headingStyle.PropAvailable("marginBottom") ? $"{headingStyle.MarginBottom.ToCssString("G")}rem" : "inherit")};
    --{headingType}-font-family: {headingStyle.FontStack.SafeValue("inherit")};
");
                    }
                }
            }

            // Fills levels 1 to 6 that no heading style covered with initial values, so the
            // per-heading rules below never reference an undeclared variable.
            for (var i = 1; i < 7; i++)
            {
                if (!headingsSet.Contains(i))
                {
                    css.Append($@"
            --h{i}-font-size: initial;
            --h{i}-line-height: initial;
            --h{i}-font-weight: initial;
            --h{i}-margin-top: initial;
            --h{i}-margin-top-first: 0;
            --h{i}-margin-bottom: initial;
            --h{i}-font-family: initial;
        ");
                }
            }
        }

        // Closes the :root block opened in the first append; the default-style-set branch adds its
        // variables into that open block.
        css.Append($@"
}}

/**
 * Establish Default Page Styles
 */

html, body {{

    font-family: var(--font-family-body);
    font-weight: var(--font-weight); 
    line-height: 1;
}}

body {{

    font-size: var(--font-size);
}}

html pre, html code {{

    font-family: var(--font-family-mono);
}}

[sf-form] [sf-metric] label, 
[sf-form] [sf-label] label, 
[sf-form] [sf-textbox] label, 
[sf-form] [sf-listbox] label, 
[sf-form] [sf-filebox] label, 
[sf-form] [sf-radios] label, 
[sf-form] [sf-checkboxes] label, 
[sf-form] [sf-validation-message], 
[sf-form] [sf-metric] > [sf-wrapper] > *, 
[sf-form] [sf-label] > [sf-wrapper] > *, 
[sf-form] [sf-textbox] > [sf-wrapper] input, 
[sf-form] [sf-textbox] > [sf-wrapper] textarea,
[sf-form] [sf-listbox] > [sf-wrapper] input, 
[sf-form] [sf-listbox] > [sf-wrapper] textarea,
[sf-form] [sf-filebox] > [sf-wrapper] input, 
[sf-form] [sf-filebox] > [sf-wrapper] textarea, 
[sf-form] [sf-listbox] > [sf-wrapper] select,
[sf-form] [sf-listbox] > [sf-wrapper] select option,
[sf-form] [sf-listbox] > [sf-wrapper] select optgroup,
[sf-form] [sf-toggle] label, 
[sf-form] [sf-toggle] [sf-toggle-label], 
[sf-form] [sf-toggle] [sf-checkbox-label],
[sf-form] [sf-checkbox] label, 
[sf-form] [sf-checkbox] [sf-toggle-label], 
[sf-form] [sf-checkbox] [sf-checkbox-label] {{

    font-family: var(--font-family-forms);
}}

html p {{

    margin-bottom: var(--paragraph-spacing); 
}}

html p:last-child {{

    margin-bottom: 0;
}}

html p, html a:not([role=""button""]), li {{

    line-height: var(--line-height);
}}

html a:not([role=""button""]) {{

    font-weight: var(--anchor-font-weight);
    text-decoration: var(--anchor-underline);
}}

html a:not([role=""button""]):hover {{

    text-decoration: var(--anchor-hover-underline);
}}

html strong a:not([role=""button""]) {{

    font-weight: bold;
}}
");

        // Inside each heading, the general variables --font-size, --line-height,
        // --font-family-body and --anchor-font-weight are redefined. Anchors and other content in
        // the heading therefore take the heading's own values through the shared rules above.
        for (var i = 1; i < 7; i++)
        {
            css.Append($@"
html h{i} {{

    --font-size: var(--h{i}-font-size);
    --line-height: var(--h{i}-line-height);
    --font-family-body: var(--h{i}-font-family);
    --anchor-font-weight: var(--h{i}-font-weight);

    font-family: var(--font-family-body);
    font-size: var(--font-size);
    line-height: var(--line-height);
    font-weight: var(--h{i}-font-weight);
    margin-top: var(--h{i}-margin-top);
    margin-bottom: var(--h{i}-margin-bottom);
}}

html h{i}:first-child {{

    margin-top: var(--h{i}-margin-top-first);
}}

html h{i}:last-child {{

    margin-bottom: 0;
}}
");
        }

        // The response string must be taken before Insert, which changes the pooled builder in
        // place; the cached copy is taken after it, with the banner at the front.
        var response = Content(css.ToString(), GetContentType(".css"));
        var cachedResponse = this.Content(css.Insert(0, "/* CACHED GENERATED CSS */\r\n\r\n").ToString(), GetContentType(".css"));

        // Both strings are already captured in the results, so returning the builder here does not
        // affect them.
        StateService.StringBuilderPool.Return(css);

        if (useMetadataCache) StateService.RuntimeCache.InsertCacheItem(CacheHelpers.MakeSiteCacheKey(home?.Key ?? Guid.Empty, "base-styles.css"), () => (cachedResponse));

        return response;
    }

    /// <summary>
    /// Builds a file name that FileExtensionContentTypeProvider can look up. A leading dot gets
    /// "sample" in front, so ".css" becomes "sample.css". A bare extension gets "sample." in front,
    /// so "css" also becomes "sample.css". A name that already contains a dot is used as it is.
    /// Empty input and an empty provider result both give application/octet-stream. An extension
    /// the provider does not know throws ArgumentOutOfRangeException.
    /// </summary>
    private string GetContentType(string filename)
    {
        if (filename.IsEmpty())
            return "application/octet-stream";

        var pretendFileName = filename;

        if (filename.StartsWith('.'))
        {
            pretendFileName = "sample" + filename;
        }
        else if (filename.Contains('.'))
        {
            pretendFileName = filename;
        }
        else
        {
            pretendFileName = "sample." + filename;
        }

        if (!FileProvider.TryGetContentType(pretendFileName, out var type))
            throw new ArgumentOutOfRangeException("No matching content type found for file " + pretendFileName + ".");

        if (type.IsEmpty())
            return "application/octet-stream";

        return type;
    }
}
