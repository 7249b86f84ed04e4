/*
 * Turns Umbraco block list items and their settings elements into the HTML that wraps each
 * rendered block, expressing typography, colors, background images, margins, grid layout and
 * visibility as CSS custom properties in an inline style attribute. GetBlockMarkup is the entry
 * point for one block: it resolves page-template blocks, honours the hidden flag, and serves or
 * fills the runtime cache, keyed partly by a hash of the sorted query string; otherwise it renders
 * a partial view chosen by the block's content type. GetBlockMarkupOpen and GetBlockMarkupClose
 * must be used as a pair, since the opening string leaves four div elements open that only the
 * closing string ends. The breakpoint helpers turn nested per-device style blocks into prefixed
 * variables that the opening markup concatenates. The remaining helpers build social profile URLs,
 * read a consent cookie, and gather configured code snippets for a page location and hosting
 * environment.
 */
namespace Jalsanex.Core.Helpers
{
    using Jalsanex.Core.Halide;
    using System.Text;
    using System.Web;
    using Jalsanex.Core.Services;
    using Umbraco.Cms.Core.Models.Blocks;
    using Umbraco.Cms.Core.Models.PublishedContent;
    using Umbraco.Extensions;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.Extensions.Hosting;
    #pragma warning disable CS0168
    #pragma warning disable CS0219
	/// <summary>
	/// Holds no fields; every method works only from its arguments, the passed IStateService and
	/// the published content, so calls need no set order apart from pairing the open and close
	/// markup.
	/// </summary>
	public static class BlockHelpers
	{
        /// <summary>
        /// Produces a key fragment that separates cached block output by query string. Parameters
        /// are sorted by key before joining, so "?b=2&amp;a=1" and "?a=1&amp;b=2" both become
        /// "?a=1&amp;b=2" before hashing and share one cache entry. A request with no query string,
        /// or no current HttpContext, yields an empty string rather than a hash.
        /// </summary>
        public static string GetPageQueryStringHash(this IStateService stateService)
        {
            string currentQueryString = string.Empty;

            if (stateService.HttpContextAccessor.HttpContext?.Request?.Query is { } qsd && qsd.Count > 0)
            {
                // let's create a concatenated version of the query string
                // so we can verify if this is cached or not along with the
                // page
                StringBuilder sbQueryString = new("?");

                // Sorting is what makes the key independent of parameter order; iterating the raw
                // query would give different hashes for the same parameters written in a different
                // order.
                foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> kvp in stateService.HttpContextAccessor.HttpContext.Request.Query.OrderBy(q => q.Key))
                {
                    // The builder starts with "?", so a length of 1 means no pair has been
                    // appended yet and no separator is needed before the first one.
                    if (sbQueryString.Length > 1)
                    {
                        sbQueryString.Append('&');
                    }

                    // A key with several values is written through StringValues.ToString, which
                    // joins them with commas, so "?t=1&t=2" contributes "t=1,2".
                    sbQueryString.Append($"{kvp.Key}={kvp.Value}");
                }

                currentQueryString = sbQueryString.ToString().GenerateHash();
            }
            return currentQueryString;
        }
        /// <summary>
        /// Converts the block's content type alias into a hyphenated lower-case class name by
        /// replacing each upper-case letter with a hyphen plus its lower-case form. For example
        /// "heroBanner" becomes "hero-banner", while an alias starting with a capital, such as
        /// "HeroBanner", becomes "-hero-banner". A null block, or a block without content, gives an
        /// empty string.
        /// </summary>
        public static string GetBlockCssClass(BlockListItem? block)
        {
            string cssClass = string.Empty;
            if (block?.Content != null)
            {
                IEnumerable<string> parms = block.Content.ContentType.Alias.Select(x => (Char.IsUpper(x)) ? $"-{Char.ToLower(x)}" : x.ToString());
                cssClass = string.Join(string.Empty, parms);
            }
            return cssClass;
        }
        /// <summary>
        /// Builds the opening tags for a block: an outer div whose id is jsSelector, whose classes
        /// combine the visibility classes, "content-block" and the alias class, and whose style
        /// attribute carries every computed custom property, followed by the overlay, elastic and
        /// margin wrapper divs. Each style group is gathered in its own string and joined only at
        /// the end, in a fixed order. Without settings, only the wrapper structure, the alias
        /// class, injectedStyles and injectMarkup are emitted. The result must be closed with
        /// GetBlockMarkupClose.
        /// </summary>
        public static string GetBlockMarkupOpen(this IStateService stateService, BlockListItem? block, string jsSelector, string injectedStyles = "", bool isRootBlock = false, bool includeBlockLayout = true, string injectMarkup = "")
        {
            IPublishedElement? blockSettings = block?.Settings;
            // The builder comes from a shared pool and is handed back before the method returns,
            // so it must not be touched after Return.
            StringBuilder markupOpen = stateService.StringBuilderPool.Get();
            string markupMargins = string.Empty;
            string markupTopMargin = string.Empty;
            string markupBottomMargin = string.Empty;
            string markupTypeExtraStyles = string.Empty;
            string markupColorExtraStyles = string.Empty;
            string markupBackgroundImage = string.Empty;
            string markupElasticWidth = string.Empty;
            string markupGridLayout = string.Empty;
            string markupHideClasses = string.Empty;

            if (blockSettings != null )
            {
                // Typography variables come only from the referenced style set; when the settings
                // type has no styleSet property, no font, size or heading variables are written.
                if (blockSettings.PropAvailable("styleSet"))
                {
                    IPublishedContent? styleSet = blockSettings.Value<IPublishedContent>("styleSet");
                    IEnumerable<BlockListItem>? headingStyles = styleSet?.Value<IEnumerable<BlockListItem>>("headingStyles");

                    if (styleSet.PropAvailable("bodyFontStack"))
                    {
                        // Double quotes in a font stack are swapped for single quotes because the
                        // value ends up inside the double-quoted style attribute, where a double
                        // quote would end the attribute early.
                        markupTypeExtraStyles += $"--sf-font-family-body: {styleSet.SafeValue("bodyFontStack").Replace("\"", "'")}; ";
                    }
                    if (styleSet.PropAvailable("monoFontStack"))
                    {
                        markupTypeExtraStyles += $"--sf-font-family-mono: {styleSet.SafeValue("monoFontStack").Replace("\"", "'")}; ";
                    }
                    if (styleSet.PropAvailable("headingFontStack"))
                    {
                        markupTypeExtraStyles += $"--sf-font-family-heading: {styleSet.SafeValue("headingFontStack").Replace("\"", "'")}; ";
                    }
                    if (styleSet.PropAvailable("formFontStack"))
                    {
                        markupTypeExtraStyles += $"--sf-font-family-forms: {styleSet.SafeValue("formFontStack").Replace("\"", "'")}; ";
                    }
                    if (styleSet.PropAvailable("fontSize"))
                    {
                        // Numeric sizes are formatted with ToCssString("G") and given a rem unit;
                        // line height is the only one of these sizes written without a unit.
                        markupTypeExtraStyles += $"--font-size: {styleSet?.Value<decimal>("fontSize").ToCssString("G")}rem; ";
                    }
                    if (styleSet.PropAvailable("lineHeight"))
                    {
                        markupTypeExtraStyles += $"--line-height: {styleSet?.Value<decimal>("lineHeight").ToCssString("G")}; ";
                    }
                    if (styleSet.PropAvailable("fontWeight"))
                    {
                        markupTypeExtraStyles += $"--font-weight: {styleSet.SafeValue("fontWeight")}; ";
                    }
                    if (styleSet.PropAvailable("paragraphSpacing"))
                    {
                        markupTypeExtraStyles += $"--paragraph-spacing: {styleSet?.Value<decimal>("paragraphSpacing").ToCssString("G")}rem; ";
                    }
                    if (styleSet.PropAvailable("anchorFontWeight"))
                    {
                        markupTypeExtraStyles += $"--anchor-font-weight: {styleSet.SafeValue("anchorFontWeight")}; ";
                    }
                    // Unlike the other typography settings, the two underline variables are
                    // written whenever a style set property exists, with none as the value when
                    // the flag is not set.
                    markupTypeExtraStyles += $"--anchor-underline: {(styleSet.IsTrue("anchorUnderline") ? "underline" : "none")}; ";
                    markupTypeExtraStyles += $"--anchor-hover-underline: {(styleSet.IsTrue("anchorHoverUnderline") ? "underline" : "none")}; ";
                    if (styleSet.PropAvailable("buttonFontWeight"))
                    {
                        markupTypeExtraStyles += $"--button-font-weight: {styleSet.SafeValue("buttonFontWeight")}; ";
                    }
                    if (headingStyles != null)
                    {
                        // Each heading style block writes variables prefixed with its tag, so a
                        // block whose heading type begins "H3" produces names like --h3-font-size.
                        // The tag is the first two characters of headingType lower-cased, falling
                        // back to "H1", so the value must hold at least two characters. If two
                        // blocks share a tag, both sets are appended and the later declaration
                        // takes effect in the style attribute.
                        foreach (BlockListItem styleBlock in headingStyles)
                        {
                            IPublishedElement styleContent = styleBlock.Content;
                            string tag = styleContent.SafeValue("headingType", "H1")[..2].ToLower();

                            if (styleContent.PropAvailable("fontSize"))
                            {
                                markupTypeExtraStyles += $"--{tag}-font-size: {styleContent.Value<decimal>("fontSize").ToCssString("G")}rem; ";
                            }
                            if (styleContent.PropAvailable("lineHeight"))
                            {
                                markupTypeExtraStyles += $"--{tag}-line-height: {styleContent.Value<decimal>("lineHeight").ToCssString("G")}; ";
                            }
                            if (styleContent.PropAvailable("fontWeight"))
                            {
                                markupTypeExtraStyles += $"--{tag}-font-weight: {styleContent.SafeValue("fontWeight")}; ";
                            }
                            if (styleContent.PropAvailable("marginTop"))
                            {
                                markupTypeExtraStyles += $"--{tag}-margin-top: {styleContent.Value<decimal>("marginTop").ToCssString("G")}rem; ";
                            }
                            if (styleContent.PropAvailable("marginTopFirst"))
                            {
                                markupTypeExtraStyles += $"--{tag}-margin-top-first: {styleContent.Value<decimal>("marginTopFirst").ToCssString("G")}rem; ";
                            }
                            if (styleContent.PropAvailable("marginBottom"))
                            {
                                markupTypeExtraStyles += $"--{tag}-margin-bottom: {styleContent.Value<decimal>("marginBottom").ToCssString("G")}rem; ";
                            }
                        }
                    }
                }

                    // Color variables are read from the colorSet picker; the background is always
                    // written, defaulting to transparent, while every other color is written only
                    // when the set provides it, so unset colors keep whatever value the variable
                    // inherits from the enclosing element.
                    if (blockSettings.HasValue("colorSet"))
                    {
                        markupColorExtraStyles += $"--background-color: {blockSettings.ColorSetPickerValue("colorSet", "backgroundColorValue", "transparent")}; ";
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "foregroundColorValue") )
                        {
                            markupColorExtraStyles += $"--color: {blockSettings.ColorSetPickerValue("colorSet", "foregroundColorValue", "inherit")}; ";
                        }
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "boldColorValue") )
                        {
                            markupColorExtraStyles += $"--bold-color: {blockSettings.ColorSetPickerValue("colorSet", "boldColorValue", "inherit")}; ";
                        }
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "anchorColorValue") )
                        {
                            markupColorExtraStyles += $"--anchor-color: {blockSettings.ColorSetPickerValue("colorSet", "anchorColorValue", "inherit")}; ";
                        }
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "anchorHoverColorValue") )
                        {
                            markupColorExtraStyles += $"--anchor-hover-color: {blockSettings.ColorSetPickerValue("colorSet", "anchorHoverColorValue", "inherit")}; ";
                        }
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "headingColorValue") )
                        {
                            markupColorExtraStyles += $"--heading-color: {blockSettings.ColorSetPickerValue("colorSet", "headingColorValue", "inherit")}; ";
                        }
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "accentColorValue") )
                        {
                            markupColorExtraStyles += $"--accent-color: {blockSettings.ColorSetPickerValue("colorSet", "accentColorValue", "inherit")}; ";
                        }
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "buttonColorValue") )
                        {
                            markupColorExtraStyles += $"--button-color: {blockSettings.ColorSetPickerValue("colorSet", "buttonColorValue", "inherit")}; ";
                        }
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "buttonOutlineColorValue") )
                        {
                            markupColorExtraStyles += $"--button-outline-color: {blockSettings.ColorSetPickerValue("colorSet", "buttonOutlineColorValue", "var(--button-color)")}; ";
                        }
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "buttonTextColorValue") )
                        {
                            markupColorExtraStyles += $"--button-text-color: {blockSettings.ColorSetPickerValue("colorSet", "buttonTextColorValue", "inherit")}; ";
                        }
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "buttonHoverColorValue") )
                        {
                            markupColorExtraStyles += $"--button-hover-color: {blockSettings.ColorSetPickerValue("colorSet", "buttonHoverColorValue", "inherit")}; ";
                        }
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "buttonHoverOutlineColorValue") )
                        {
                            markupColorExtraStyles += $"--button-hover-outline-color: {blockSettings.ColorSetPickerValue("colorSet", "buttonHoverOutlineColorValue", "var(--button-hover-color)")}; ";
                        }
                        if ( blockSettings.HasColorSetPickerValue("colorSet", "buttonHoverTextColorValue") )
                        {
                            markupColorExtraStyles += $"--button-hover-text-color: {blockSettings.ColorSetPickerValue("colorSet", "buttonHoverTextColorValue", "inherit")}; ";
                        }
                    }
                    else
                    {
                        // Writing transparent explicitly when no color set is chosen stops a
                        // nested block from picking up its parent's background variable through
                        // CSS inheritance.
                        markupColorExtraStyles += "--background-color: transparent; ";
                    }
                // The overlay color defaults to transparent and is replaced below only when
                // imageColorMask has a value; it is written whether or not there is a background
                // image.
                string stringOverlayColor = "transparent";

                if (blockSettings.HasValue("backgroundImage"))
                {
                    MediaWithCrops<Umbraco.Cms.Web.Common.PublishedModels.Image>? mediaImage = blockSettings.Value<MediaWithCrops<Umbraco.Cms.Web.Common.PublishedModels.Image>>("backgroundImage");
                    // Starts from a 1920 pixel target width passed through GetSafeImagePixelWidth
                    // with the image's aspect ratio, using 1 when the media or its content is
                    // missing; a backgroundImageWidth setting replaces the 1920 target below.
                    int imageWidth = ImageHelpers.GetSafeImagePixelWidth(mediaImage?.Content.AspectRatio ?? 1m, 1920);
                    int imageQuality = 80;
                    string backgroundSize = "100%";

                    // The source URL is split into its path and its existing query string, so
                    // width and quality can be set on that query string while other parameters are
                    // kept, and the same query string is then reused for both the light and dark
                    // image URLs.
                    string imageFile = ImageHelpers.GetMediaImageSrc(blockSettings, "backgroundImage");
                    string imageQueryString = imageFile.QueryString(false);
                    imageFile = imageFile.Left('?');
                    string imageFileDM = ImageHelpers.GetMediaDarkModeImageSrc(blockSettings, "backgroundImage", "darkModeImage").Left('?');

                    // Without a dark mode image, both variables point at the same file, so the
                    // dark mode variable still names an image.
                    if (imageFileDM.IsEmpty())
                    {
                        imageFileDM = imageFile;
                    }

                    if (blockSettings.HasValue("backgroundImageWidth"))
                    {
                        imageWidth = ImageHelpers.GetSafeImagePixelWidth(mediaImage?.Content.AspectRatio ?? 1m, blockSettings.Value<int>("backgroundImageWidth"));
                    }

                    if (blockSettings.HasValue("backgroundImageQuality"))
                    {
                        imageQuality = blockSettings.Value<int>("backgroundImageQuality");
                    }

                    if (blockSettings.HasValue("backgroundImageSize"))
                    {
                        // The size setting is a whole-number percentage; 60 becomes "60%", which
                        // the edge-aligned fit options below use, so "Left Fit" gives
                        // "--background-size: 60% auto". The cover, stretch and full-width options
                        // ignore it.
                        backgroundSize = blockSettings.Value<int>("backgroundImageSize").ToString() + "%";
                    }

                    // Setting both parameters on the kept query string means width and quality
                    // always reflect the computed values, for example width 1920 and quality 80
                    // when no settings are given, before the leading "?" is put back.
                    imageQueryString = imageQueryString.SetUrlParameterValue("width", imageWidth.ToString()).SetUrlParameterValue("quality", imageQuality.ToString());
                    imageQueryString = $"?{imageQueryString}";
                    markupBackgroundImage = $"--background-image: url({imageFile}{imageQueryString}); ";
                    markupBackgroundImage += $"--dark-mode-background-image: url({imageFileDM}{imageQueryString}); ";

                    // background position and sizing options
                    //  Stretch = background stretched to 100% of block height and width
                    //  Center Fit = background centered, covering the block
                    //  Top Fit = background aligned to top of block, covering the block
                    //  Bottom Fit = background aligned to bottom of block, covering the block
                    //  Left Fit = background sized to the size setting in width, aligned at top left of block
                    //  Right Fit = background sized to the size setting in width, aligned at top right of block
                    //  Top Left Fit = background sized to the size setting in height, aligned at top left of block
                    //  Top Right Fit = background sized to the size setting in height, aligned at top right of block
                    //  Bottom Left Fit = background sized to the size setting in height, aligned at bottom left of block
                    //  Bottom Right Fit = background sized to the size setting in height, aligned at bottom right of block
                    //  Top Fill Crop = background at full block width, aligned at top left of block
                    //  Center Full Height = background at full block height, aligned at top center of block
                    string fitSetting = blockSettings.SafeValue("backgroundImageFit");
                    // Any value not listed, including an empty setting, falls back to a centred
                    // cover, the same result as "Center Fit".
                    markupBackgroundImage += fitSetting switch
                        {
                            "Stretch" => "--background-position: center; --background-size: 100% 100%; ",
                            "Center Fit" => "--background-position: center; --background-size: cover; ",
                            "Top Fit" => "--background-position: top; --background-size: cover; ",
                            "Bottom Fit" => "--background-position: bottom; --background-size: cover; ",
                            "Left Fit" => $"--background-position: top left; --background-size: {backgroundSize} auto; ",
                            "Right Fit" => $"--background-position: top right; --background-size: {backgroundSize} auto; ",
                            "Top Left Fit" => $"--background-position: top left; --background-size: auto {backgroundSize}; ",
                            "Top Right Fit" => $"--background-position: top right; --background-size: auto {backgroundSize}; ",
                            "Bottom Left Fit" => $"--background-position: bottom left; --background-size: auto {backgroundSize}; ",
                            "Bottom Right Fit" => $"--background-position: bottom right; --background-size: auto {backgroundSize}; ",
                            "Top Fill Crop" => "--background-position: top left; --background-size: 100%; ",
                            "Center Full Height" => "--background-position: top center; --background-size: auto 100%; ",
                            _ => "--background-position: center; --background-size: cover; "
                        };
                }
                else
                {
                    // An explicit none stops a nested block from showing its parent's background
                    // image variable.
                    markupBackgroundImage = "--background-image: none; ";
                }

                if (blockSettings.HasValue("imageColorMask"))
                {
                    stringOverlayColor = blockSettings.ColorPickerValue("imageColorMask");
                }

                markupBackgroundImage += $"--overlay-color: {stringOverlayColor}; ";

                // Layout margins and elastic width are produced only when both flags are set, so a
                // nested block, or a call with includeBlockLayout false, emits no margin or
                // elastic width variables. Precedence runs theme default, then the block's own
                // layout, then the no-margin and maximum width overrides, each replacing the
                // previous string rather than adding to it.
                if ((includeBlockLayout) && (isRootBlock))
                {
                    // Default block layout from Metrics -- i.e. theme;
                    if ((stateService.Theme.PropAvailable("defaultBlockLayout")) && (!blockSettings.PropAvailable("blockLayout")))
                    {
                        // Reached only when the settings type has no blockLayout property at all;
                        // if the property exists but its picker is empty, neither the theme
                        // default nor a layout is applied and the margin variables stay empty.
                        IPublishedContent? dbl = stateService.Theme.PickerValue("defaultBlockLayout");

                        if (dbl!= null )
                        {
                            // Each call walks the blockLayouts breakpoint list of the layout node
                            // and yields one rem variable per breakpoint that sets the named
                            // value, such as a prefixed side-margins variable for
                            // leftRightMargins.
                            markupMargins = dbl.GetBreakpointDecimalVariableStyles("blockLayouts", "leftRightMargins", "side-margins");
                            markupTopMargin = dbl.GetBreakpointDecimalVariableStyles("blockLayouts", "topMargin", "top-margin");
                            markupBottomMargin = dbl.GetBreakpointDecimalVariableStyles("blockLayouts", "bottomMargin", "bottom-margin");
                            markupElasticWidth = dbl.GetBreakpointDecimalVariableStyles("blockLayouts", "elasticWidth", "elastic-width");
                        }
                    }

                    if (blockSettings.PropAvailable("blockLayout"))
                    {
                        IPublishedContent? bl = blockSettings.PickerValue("blockLayout");

                        if (bl != null)
                        {
                            markupMargins = bl.GetBreakpointDecimalVariableStyles("blockLayouts", "leftRightMargins", "side-margins");
                            markupTopMargin = bl.GetBreakpointDecimalVariableStyles("blockLayouts", "topMargin", "top-margin");
                            markupBottomMargin = bl.GetBreakpointDecimalVariableStyles("blockLayouts", "bottomMargin", "bottom-margin");
                            markupElasticWidth = bl.GetBreakpointDecimalVariableStyles("blockLayouts", "elasticWidth", "elastic-width");
                        }
                    }

                    // Overrides
                    if (blockSettings.IsTrue("noSideMargins", false))
                    {
                        // Each override writes a zero for every breakpoint prefix and discards
                        // whatever the layout produced for that margin.
                        markupMargins = "--zero-side-margins: 0; --phab-side-margins: 0; --tabp-side-margins: 0; --tabl-side-margins: 0; --note-side-margins: 0; --desk-side-margins: 0; --elas-side-margins: 0; ";
                    }
                    if (blockSettings.IsTrue("noTopMargin", false))
                    {
                        markupTopMargin = "--zero-top-margin: 0; --phab-top-margin: 0; --tabp-top-margin: 0; --tabl-top-margin: 0; --note-top-margin: 0; --desk-top-margin: 0; --elas-top-margin: 0; ";
                    }
                    if (blockSettings.IsTrue("noBottomMargin", false))
                    {
                        markupBottomMargin = "--zero-bottom-margin: 0; --phab-bottom-margin: 0; --tabp-bottom-margin: 0; --tabl-bottom-margin: 0; --note-bottom-margin: 0; --desk-bottom-margin: 0; --elas-bottom-margin: 0; ";
                    }
                    if (blockSettings.PropAvailable("maxElasticWidth"))
                    {
                        // The maximum elastic width replaces all breakpoint-specific elastic
                        // widths with the single --zero-elastic-width variable.
                        markupElasticWidth = $"--zero-elastic-width: {blockSettings.Value<decimal>("maxElasticWidth").ToCssString("G")}rem; ";
                    }
                }

                // Each hide flag adds one class with a trailing space, so the list can sit
                // directly before "content-block" in the class attribute; the flags are
                // independent, so a block can be hidden at several breakpoints at once.
                if (blockSettings.IsTrue("hideOnMobile", false))
                {
                    markupHideClasses += "sf-hide-at-zero ";
                }
                if (blockSettings.IsTrue("hideOnPhablet", false))
                {
                    markupHideClasses += "sf-hide-at-phab ";
                }
                if (blockSettings.IsTrue("hideOnTabletPortrait", false))
                {
                    markupHideClasses += "sf-hide-at-tabp ";
                }
                if (blockSettings.IsTrue("hideOnTabletLandscape", false))
                {
                    markupHideClasses += "sf-hide-at-tabl ";
                }
                if (blockSettings.IsTrue("hideOnNotebooks", false))
                {
                    markupHideClasses += "sf-hide-at-note ";
                }
                if (blockSettings.IsTrue("hideOnDesktop", false))
                {
                    markupHideClasses += "sf-hide-at-desk ";
                }
                if (blockSettings.IsTrue("hideOnWideDisplays", false))
                {
                    markupHideClasses += "sf-hide-at-elas ";
                }

                // grid layout
                if (blockSettings.PropAvailable("gridLayout"))
                {
                    IPublishedContent? gl = blockSettings.PickerValue("gridLayout");

                    if (gl != null)
                    {
                        // Grid variables combine decimal gaps and paddings in rem, the raw column
                        // width text, and three flags mapped to CSS values: alignCenter and
                        // verticalCentering become center or initial, and gridCellEqualHeights
                        // becomes 100% or auto.
                        markupGridLayout += gl.GetBreakpointDecimalVariableStyles("gridLayouts", "columnGap", "grid-col-gap") +
                            gl.GetBreakpointDecimalVariableStyles("gridLayouts", "rowGap", "grid-row-gap") +
                            gl.GetBreakpointDecimalVariableStyles("gridLayouts", "childSpacing", "grid-child-gap") +
                            gl.GetBreakpointTextVariableStyles("gridLayouts", "columnWidths", "grid-cols") +
                            gl.GetBreakpointBoolVariableStyles("gridLayouts", "alignCenter", "grid-align", "center", "initial") +
                            gl.GetBreakpointBoolVariableStyles("gridLayouts", "verticalCentering", "grid-valign", "center", "initial") +
                            gl.GetBreakpointDecimalVariableStyles("gridLayouts", "gridCellSidePadding", "grid-cell-side-padding") +
                            gl.GetBreakpointDecimalVariableStyles("gridLayouts", "gridCellVerticalPadding", "grid-cell-vertical-padding") +
                            gl.GetBreakpointBoolVariableStyles("gridLayouts", "gridCellEqualHeights", "grid-cell-height", "100%", "auto");
                    }
                }
            }

            // Order in the style attribute matters because a later declaration of the same
            // variable wins, so injectedStyles, added last, can override anything computed above.
            // The joined string is trimmed to drop the trailing space left by each "; " separator.
            markupOpen.Append($"\r\n<div id=\"{jsSelector}\" class=\"{markupHideClasses}content-block {GetBlockCssClass(block)}\" style=\"{(markupMargins + markupTopMargin + markupBottomMargin + markupTypeExtraStyles + markupColorExtraStyles + markupBackgroundImage + markupElasticWidth + markupGridLayout + injectedStyles).Trim()}\">");

            // Injected markup is placed inside the outer div but before the overlay wrapper, so it
            // sits outside the elastic and margin wrappers.
            if (injectMarkup.HasValue())
            {
                markupOpen.Append($"\r\n    {injectMarkup.Trim()}");
            }

            // block inner wrappers
            markupOpen.Append("\r\n    <div class=\"cb-overlay\">\r\n        <div class=\"cb-elastic-wrapper\">\r\n            <div class=\"cb-margin-wrapper\">");

            // The string is taken before the builder is returned, since the pool may clear or
            // reuse it afterwards.
            string returnValue = markupOpen.ToString();

            stateService.StringBuilderPool.Return(markupOpen);

            return returnValue;
        }

        /// <summary>
        /// Closes the margin, elastic and overlay wrappers and then the outer block div opened by
        /// GetBlockMarkupOpen, in that nesting order; it reads nothing from the state service and
        /// returns the same string every time.
        /// </summary>
        public static string GetBlockMarkupClose(this IStateService stateService)
        {
            string markupClose = "\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n";
            return markupClose;
        }

        /// <summary>
        /// Renders one block to an HTML string. It returns empty for a block without a content UDI,
        /// when the view data has no ParentPage content, for a hidden block, or for a page-template
        /// block that cannot be resolved. Otherwise it serves cached markup when caching applies
        /// and an entry exists, or renders the matching partial and caches that result.
        /// </summary>
        public static async Task<string> GetBlockMarkup(BlockListItem contentBlock, IWebHostEnvironment env, IStateService stateService, IHtmlHelper<object> htmlHelper, ViewDataDictionary viewData)
        {
            if (contentBlock?.ContentUdi == null)
            {
                return string.Empty;
            }

            // The parent page comes from view data, so callers must store it under "ParentPage"; a
            // missing entry gives null and the block renders nothing.
            IPublishedContent? contextPage = viewData["ParentPage"] as IPublishedContent;

            if (contextPage == null)
            {
                return string.Empty;
            }

            IPublishedElement content = contentBlock.Content;

            // If this is a page template block and the settings are not this page, look for a matching template block
            // on this page and use it if found.
            if (stateService.IsPageTemplateBlock(content))
            {
                // A template block is resolved only when settings exist and the settings node is
                // neither the page nor one of its ancestors. Then the page's own contentBlocks
                // list is searched for the first block of the same content type, and that block is
                // used instead; a page without such a block renders nothing.
                if ((stateService.Settings != null) && ((contextPage.AncestorsOrSelf().FirstOrDefault(c => c.Key == stateService.Settings.Key) == null)))
                {
                    BlockListItem? templateBlock = contextPage.SafeValue<IEnumerable<BlockListItem>>("contentBlocks", new List<BlockListItem>())?.FirstOrDefault(b => b.Content.ContentType == contentBlock.Content.ContentType);

                    if (templateBlock == null)
                    {
                        return string.Empty;
                    }

                    contentBlock = templateBlock;
                }
                else
                {
                    // Page Settings are the page
                    return string.Empty;
                }
            }

            // Settings are read from the possibly swapped block, while content still refers to the
            // original element, so the cache key and partial name use the original block's key and
            // alias, and the partial receives the swapped block as its model.
            IPublishedElement blockSettings = contentBlock.Settings;

            if (blockSettings.IsTrue("hidden", false))
            {
                return string.Empty;
            }

            // A missing settings node or a zero value turns block caching off, since both the
            // cache read and the cache write below require a positive duration.
            int cacheSeconds = stateService.Settings?.BlockCacheSeconds ?? 0;
            bool blockCachingActive = false;
            string blockCacheKey = string.Empty;

            if (stateService.ShouldCacheContent())
            {
                // Per-block caching defaults to on through cacheBlock's true default and is turned
                // off for content the state service marks as never cached.
                blockCachingActive = !stateService.ShouldNeverCache(content) && blockSettings.IsTrue("cacheBlock", true);

                // The key combines the home node, page, block content and query string hash, so
                // the same block on different pages or with different query strings is cached
                // separately; without a query string the hash part is empty.
                blockCacheKey = CacheHelpers.MakeContentCacheKey(stateService.Home?.Key, contextPage.Key, content.Key, stateService.GetPageQueryStringHash());

                if (((stateService.ShouldCacheContent()) && (blockCachingActive)) && (cacheSeconds > 0) && (blockCacheKey.HasValue()) && (CacheHelpers.ItemExists(stateService.RuntimeCache, blockCacheKey)))
                {
                    // grab the entry for the page and return it
                    string? cachedBlockMarkup = CacheHelpers.SafeGetCacheItem<string>(stateService.RuntimeCache, blockCacheKey, string.Empty);

                    // A cached entry that is empty or only whitespace yields an empty result
                    // instead of the comment-wrapped markup.
                    if (string.IsNullOrEmpty(cachedBlockMarkup.Trim()))
                    {
                        return string.Empty;
                    }

                    // Cached output is framed by HTML comments naming the alias and key, so cached
                    // blocks can be told apart in the page source; freshly rendered output carries
                    // no such markers.
                    return $"\r\n<!-- Begin Cached Block / {content.ContentType.Alias} {blockCacheKey} -->\r\n" + cachedBlockMarkup + "\r\n<!-- End Cached Block / " + content.ContentType.Alias + " -->\r\n";
                }
            }

            // The partial is looked up under BlockList/Components using the alias passed through
            // ToPascalCase, so each block type needs a matching partial in that folder.
            IHtmlContent blockContent = await htmlHelper.PartialAsync("BlockList/Components/" + content.ContentType.Alias.ToPascalCase(), contentBlock, viewData);
            string html = blockContent.ToHtmlString();

            // The write uses the same conditions as the read, except that no existing entry is
            // required; the stored entry expires after cacheSeconds.
            if ((stateService.ShouldCacheContent()) && (stateService.ShouldCacheContent()) && (blockCachingActive) && (blockCacheKey.HasValue()) && (cacheSeconds > 0))
            {
                // This block gets generated once per page request regardless of cache settings, so it has to be cached here too
                stateService.RuntimeCache.InsertCacheItem(blockCacheKey, () => { return html; }, TimeSpan.FromSeconds(cacheSeconds));
            }

            return html;
        }

        //
        // Methods to work with variables for the element.scss file
        //
        public static string GetBreakpointDecimalVariableStyles(this BlockListModel? blockList, string valuePropertyName, string variableSuffix)
        {
            // For each item in the list, looks up the device prefix from its deviceSize and, when
            // the named value is set and greater than -1, appends one rem variable; a value of 1.5
            // with suffix top-margin gives "--prefix-top-margin: 1.5rem; " where prefix is the
            // looked-up code. A null or empty list gives an empty string.
            string markup = string.Empty;

            if ((blockList != null) && (blockList.Any()))
            {
                // iterate through the blocks and get the css from that
                foreach (BlockListItem styleBlock in blockList)
                {
                    IPublishedElement styleContent = styleBlock.Content;
                    // The lower-cased deviceSize, or an empty string when unset, is the key into
                    // BreakpointMenuCodes, so each style block needs a device size that the table
                    // maps.
                    string devicePrefix = ScssHelpers.BreakpointMenuCodes[styleContent.Value<string>("deviceSize")?.ToLower() ?? string.Empty];

                    if (styleContent.HasValue(valuePropertyName))
                    {
                        // variable value can never be negative, so if -1 don't show it
                        if (styleContent.Value<decimal>(valuePropertyName) > -1)
                        {
                            // Only values of -1 and below are skipped, so a value of 0 still
                            // writes a 0rem variable.
                            markup += $"--{devicePrefix}-{variableSuffix}: {styleContent.Value<decimal>(valuePropertyName).ToCssString("G")}rem; ";
                        }
                    }
                }
            }

            return markup;
        }

        /// <summary>
        /// Works like the list version but reads the breakpoint list from a property of a content
        /// element, so a node whose blockListPropertyName is empty or missing gives an empty
        /// string; GetBlockMarkupOpen uses it for margins, elastic width and grid gaps.
        /// </summary>
        public static string GetBreakpointDecimalVariableStyles(this IPublishedElement? content, string blockListPropertyName, string valuePropertyName, string variableSuffix)
        {
            string markup = string.Empty;

            if (content != null)
            {
                if (content.HasValue(blockListPropertyName))
                {
                    foreach (BlockListItem styleBlock in content.Value<IEnumerable<BlockListItem>>(blockListPropertyName) ?? Array.Empty<BlockListItem>())
                    {
                        IPublishedElement styleContent = styleBlock.Content;
                        string devicePrefix = ScssHelpers.BreakpointMenuCodes[styleContent.Value<string>("deviceSize")?.ToLower() ?? string.Empty];

                        if (styleContent.HasValue(valuePropertyName))
                        {
                            // variable value can never be negative, so if -1 don't show it
                            if (styleContent.Value<decimal>(valuePropertyName) > -1)
                            {
                                markup += $"--{devicePrefix}-{variableSuffix}: {styleContent.Value<decimal>(valuePropertyName).ToCssString("G")}rem; ";
                            }
                        }
                    }
                }
            }

            return markup;
        }

        /// <summary>
        /// Writes the trimmed text for each breakpoint that has one, with no unit added, so "1fr
        /// 2fr" becomes "--prefix-grid-cols: 1fr 2fr; "; blank values are skipped.
        /// </summary>
        public static string GetBreakpointTextVariableStyles(this IPublishedElement? content, string blockListPropertyName, string valuePropertyName, string variableSuffix)
        {
            string markup = string.Empty;

            if (content != null)
            {
                if (content.HasValue(blockListPropertyName))
                {
                    foreach (BlockListItem styleBlock in content.Value<IEnumerable<BlockListItem>>(blockListPropertyName) ?? Array.Empty<BlockListItem>())
                    {
                        IPublishedElement styleContent = styleBlock.Content;
                        string devicePrefix = ScssHelpers.BreakpointMenuCodes[styleContent.Value<string>("deviceSize")?.ToLower() ?? string.Empty];
                        string value = styleContent.SafeValue(valuePropertyName).Trim();

                        if ( value.HasValue())
                        {
                            markup += $"--{devicePrefix}-{variableSuffix}: {value}; ";
                        }
                    }
                }
            }

            return markup;
        }

        /// <summary>
        /// Unlike the decimal and text versions, this writes a variable for every breakpoint item,
        /// choosing valueIfTrue or valueIfFalse, so an unchecked flag sets the false value instead
        /// of leaving the variable out.
        /// </summary>
        public static string GetBreakpointBoolVariableStyles(this IPublishedElement? content, string blockListPropertyName, string valuePropertyName, string variableSuffix, string valueIfTrue, string valueIfFalse)
        {
            string markup = string.Empty;

            if (content != null)
            {
                if (content.HasValue(blockListPropertyName))
                {
                    foreach (BlockListItem styleBlock in content.Value<IEnumerable<BlockListItem>>(blockListPropertyName) ?? Array.Empty<BlockListItem>())
                    {
                        IPublishedElement styleContent = styleBlock.Content;
                        string devicePrefix = ScssHelpers.BreakpointMenuCodes[styleContent.Value<string>("deviceSize")?.ToLower() ?? string.Empty];
                        bool value = styleContent.IsTrue(valuePropertyName);

                        markup += $"--{devicePrefix}-{variableSuffix}: {(value ? valueIfTrue : valueIfFalse)}; ";
                    }
                }
            }

            return markup;
        }

        /// <summary>
        /// Each of these URL builders appends its argument as is to a fixed profile base, so the
        /// argument should be the bare identifier; an empty argument yields just the base address.
        /// </summary>
        public static string TwitterUrl(string userName)
        {
            //returns a valid twitter url for the give user name.
            return "https://twitter.com/" + userName;
        }

        public static string FacebookPageUrl(string pageName)
        {
            //returns a valid facebook page url for the given page name.
            return "https://www.facebook.com/" + pageName;
        }

        public static string LinkedInUrl(string companyId)
        {
            //returns a valid linkedin url for the given company id.
            return "https://www.linkedin.com/company/" + companyId;
        }

        public static string InstagramUrl(string userName)
        {
            //returns a valid instagram url for the given user name.
            return "https://www.instagram.com/" + userName;
        }

        /// <summary>
        /// The path uses /channel/, so this expects a channel id rather than a handle or user name.
        /// </summary>
        public static string YouTubeUrl(string channelId)
        {
            //returns a valid youtube url for the given channel id
            return "https://www.youtube.com/channel/" + channelId;
        }

        /// <summary>
        /// Consent counts only when the cookie-consent cookie equals "all", ignoring case; a
        /// missing cookie or any other value returns false.
        /// </summary>
        public static bool HasCookieConsent(HttpContext context)
        {
            string cookieConsent = context.Request.Cookies["cookie-consent"] ?? string.Empty;

            return cookieConsent.Equals("all", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Collects code snippets from a block list property whose location matches and whose
        /// environment applies, concatenating them in list order with no separator. With
        /// inheritable set, both the presence check and the value read fall back to ancestors, so a
        /// page without its own list uses the nearest ancestor's. A null content or an unset
        /// property returns an empty string.
        /// </summary>
        public static string GetInjectableCode(this IPublishedContent? content, string propName, string location, IWebHostEnvironment env, HttpContext context, bool inheritable = false)
        {
            string code = string.Empty;
            bool check;

            if (content == null)
            {
                return code;
            }

            check = content.HasValue(propName);

            if (inheritable)
            {
                check = content.HasValue(propName, fallback: Fallback.ToAncestors);
            }

            if (!check)
            {
                return code;
            }

            IEnumerable<BlockListItem> items = content.Value<IEnumerable<BlockListItem>>(propName);

            if (inheritable)
            {
                items = content.Value<IEnumerable<BlockListItem>>(propName, fallback: Fallback.ToAncestors);
            }

            foreach (BlockListItem analytic in items ?? Array.Empty<BlockListItem>())
            {
                IPublishedElement cbl = analytic.Content;

                // Snippets for another location are skipped, as are those that need visitor
                // agreement when HasCookieConsent is false for the current request.
                if (cbl.SafeValue("location") != location || 
                    (cbl.IsTrue("requiresVisitorAgreement", false) && !HasCookieConsent(context)))
                {
                    continue;
                }

                // "All" matches every environment; otherwise the snippet's environment must equal
                // the current host environment name, and any other value never matches. The last
                // pair has no outer parentheses, but && binds tighter than ||, so it behaves like
                // the others.
                if ((cbl.SafeValue("environment") == "All") ||
                    ((env.IsProduction()) && (cbl.SafeValue("environment") == "Production")) ||
                    ((env.IsEnvironment("QA")) && (cbl.SafeValue("environment") == "QA")) ||
                    ((env.IsStaging()) && (cbl.SafeValue("environment") == "Staging")) ||
                    (env.IsDevelopment()) && (cbl.SafeValue("environment") == "Development"))
                {
                    // Snippet code is appended exactly as stored, so whatever markup or script it
                    // holds is emitted verbatim into the page.
                    code += cbl.SafeValue("code");
                }
            }

            return code;
        }
    }
}
