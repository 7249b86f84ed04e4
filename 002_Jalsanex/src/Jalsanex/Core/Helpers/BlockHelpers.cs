/*
 * Turns Umbraco block list items into page HTML. GetBlockMarkup renders one block through a
 * partial view named after its content type alias and caches the result under a key built from the
 * parent page, the block and three query parameters, in a cache region tied to the home node.
 * GetBlockMarkupOpen and GetBlockMarkupClose produce the wrapper divs that go around a block. The
 * opening tag carries an inline style made of CSS custom properties, read from the block's
 * settings: its style set, colour set, background image and picked layout items. The breakpoint
 * helpers turn a block list of per-device items into one custom property per device size, and
 * GetInjectableCode gathers code snippets for a page location and the current hosting environment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.Hosting;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;

namespace Jalsanex.Core.Helpers
{
    public static class BlockHelpers
    {
        /// <summary>
        /// Builds "parentKey|blockKey", followed by the non-empty values of query parameters t, p
        /// and s, so the same block on the same page is cached separately for each combination of
        /// those parameters. Returns an empty string when either argument is null, and
        /// GetBlockMarkup then skips caching.
        /// </summary>
        public static string GetBlockCacheKey(this IStateService stateService, IPublishedElement block, IPublishedContent parentPage)
        {
            var queryStrings = string.Empty;
            if (block is null || parentPage is null)
            {
                return string.Empty;
            }

            // If there are query strings, include them in the cache key
            if (stateService.HttpContextAccessor.HttpContext is not null && stateService.HttpContextAccessor.HttpContext.Request.Query.Count > 0)
            {
                // Each of the three parameters keeps its position in the list even when absent, so
                // the joined string always has exactly two separators before trimming.
                var queriesToInclude = new List<string>
                {
                    stateService.HttpContextAccessor.HttpContext.Request.Query["t"].ToString() ?? string.Empty,
                    stateService.HttpContextAccessor.HttpContext.Request.Query["p"].ToString() ?? string.Empty,
                    stateService.HttpContextAccessor.HttpContext.Request.Query["s"].ToString() ?? string.Empty
                };

                // Example: t="a", p absent, s="c" gives "a||c", and trimming strips only the outer
                // separators, so the empty middle position stays. If the request has only other
                // parameters, the result is empty and no suffix is added.
                queryStrings = $"{queriesToInclude[0]}|{queriesToInclude[1]}|{queriesToInclude[2]}".Trim('|');
                if (queryStrings.HasValue())
                {
                    // The leading separator joins the suffix to the block key, giving for example
                    // "{page}|{block}|a||c".
                    queryStrings = $"|{queryStrings}";
                }
            }

            return $"{parentPage.Key}|{block.Key}{queryStrings}";
        }

        /// <summary>
        /// Converts the content type alias from camel case to hyphenated lower case by replacing
        /// each uppercase letter with '-' plus its lowercase form, so "imageGallery" becomes
        /// "image-gallery". A null block or null content gives an empty string, leaving just
        /// "content-block " in the class attribute.
        /// </summary>
        public static string GetBlockCssClass(BlockListItem block)
        {
            var blockCssClass = string.Empty;
            if (block?.Content is not null)
            {
                var cssClass = block.Content.ContentType.Alias.Select(x => char.IsUpper(x) ? '-' + char.ToLower(x).ToString() : x.ToString());
                blockCssClass = string.Join(string.Empty, cssClass);
            }

            return blockCssClass;
        }

        /// <summary>
        /// Builds the opening of a block wrapper: four nested divs, the outer one taking jsSelector
        /// as its id, the class from GetBlockCssClass and an inline style built from the block's
        /// settings. With no settings, only injectedStyles reaches the style. Margin and elastic
        /// width values need both isRootBlock and includeBlockLayout, while grid, colour, font and
        /// background values apply to any block. The returned markup must be closed with
        /// GetBlockMarkupClose.
        /// </summary>
        public static string GetBlockMarkupOpen(this IStateService stateService, BlockListItem block, string jsSelector, string injectedStyles = "", bool isRootBlock = false, bool includeBlockLayout = true)
        {
            var settings = block?.Settings;
            // The builder comes from a shared pool and goes back at the end, so its text is copied
            // out with ToString before Return is called.
            var markup = stateService.StringBuilderPool.Get();
            // Each style group is collected in its own string so the final concatenation fixes
            // their order; in an inline style, a later declaration of the same custom property
            // overrides an earlier one.
            var elasticStyles = string.Empty;
            var sideMargins = string.Empty;
            var topMargin = string.Empty;
            var bottomMargin = string.Empty;
            var styles = string.Empty;
            var colorStyles = string.Empty;
            var backgroundStyles = string.Empty;
            var gridStyles = string.Empty;
            if (settings is not null)
            {
                // The style set is a picked content node whose font, spacing and heading values
                // become custom properties. Each value is written only when PropAvailable reports
                // it, except for the two underline flags.
                if (settings.HasProperty("styleSet") && settings.HasValue("styleSet"))
                {
                    var styleSet = settings.Value<IPublishedContent>("styleSet");
                    var headingStyles = styleSet.Value<IEnumerable<BlockListItem>>("headingStyles");
                    if (styleSet.PropAvailable("bodyFontStack"))
                    {
                        // Double quotes in a font stack become single quotes because the whole
                        // style sits inside a double-quoted HTML attribute, where a double quote
                        // would end the attribute.
                        styles += $"--sf-font-family-body: {styleSet.SafeValue("bodyFontStack", "").Replace("\"", "'" )}; ";
                    }

                    if (styleSet.PropAvailable("monoFontStack"))
                    {
                        styles += $"--sf-font-family-mono: {styleSet.SafeValue("monoFontStack", "").Replace("\"", "'")}; ";
                    }

                    if (styleSet.PropAvailable("headingFontStack"))
                    {
                        styles += $"--sf-font-family-heading: {styleSet.SafeValue("headingFontStack", "").Replace("\"", "'")}; ";
                    }

                    if (styleSet.PropAvailable("formFontStack"))
                    {
                        styles += $"--sf-font-family-forms: {styleSet.SafeValue("formFontStack", "").Replace("\"", "'")}; ";
                    }

                    if (styleSet.PropAvailable("fontSize"))
                    {
                        // Font size and paragraph spacing get a rem unit, while line height is
                        // written unitless and font weights are written as raw text.
                        styles += $"--font-size: {styleSet.Value<decimal>("fontSize")}rem; ";
                    }

                    if (styleSet.PropAvailable("lineHeight"))
                    {
                        styles += $"--line-height: {styleSet.Value<decimal>("lineHeight")}; ";
                    }

                    if (styleSet.PropAvailable("fontWeight"))
                    {
                        styles += $"--font-weight: {styleSet.SafeValue("fontWeight","")}; ";
                    }

                    if (styleSet.PropAvailable("paragraphSpacing"))
                    {
                        styles += $"--paragraph-spacing: {styleSet.Value<decimal>("paragraphSpacing")}rem; ";
                    }

                    if (styleSet.PropAvailable("anchorFontWeight"))
                    {
                        styles += $"--anchor-font-weight: {styleSet.SafeValue("anchorFontWeight", "")}; ";
                    }

                    // Both underline flags are always written; a flag that is not set reads as
                    // false and gives "none".
                    styles += $"--anchor-underline: {(styleSet.Value<bool>("anchorUnderline") ? "underline" : "none")}; ";
                    styles += $"--anchor-hover-underline: {(styleSet.Value<bool>("anchorHoverUnderline") ? "underline" : "none")}; ";

                    if (styleSet.PropAvailable("buttonFontWeight"))
                    {
                        styles += $"--button-font-weight: {styleSet.SafeValue("buttonFontWeight", "")}; ";
                    }

                    if (headingStyles is not null)
                    {
                        foreach (var headingStyle in headingStyles)
                        {
                            var headingStyleContent = headingStyle.Content;
                            if (headingStyleContent is not null)
                            {
                                // The first two characters of headingType, lowercased, prefix each
                                // heading property, so "H2" gives "--h2-font-size: …". A heading
                                // item without a headingType defaults to "H1" and sets the h1
                                // properties.
                                var headingType = headingStyleContent.SafeValue("headingType", "H1").Substring(0, 2).ToLower();
                                if (headingStyleContent.PropAvailable("fontSize"))
                                {
                                    styles += $"--{headingType}-font-size: {headingStyleContent.Value<decimal>("fontSize")}rem; ";
                                }

                                if (headingStyleContent.PropAvailable("lineHeight"))
                                {
                                    styles += $"--{headingType}-line-height: {headingStyleContent.Value<decimal>("lineHeight")}; ";
                                }

                                if (headingStyleContent.PropAvailable("fontWeight"))
                                {
                                    styles += $"--{headingType}-font-weight: {headingStyleContent.SafeValue("fontWeight", "")}; ";
                                }

                                if (headingStyleContent.PropAvailable("marginTop"))
                                {
                                    styles += $"--{headingType}-margin-top: {headingStyleContent.Value<decimal>("marginTop")}rem; ";
                                }

                                if (headingStyleContent.PropAvailable("marginTopFirst"))
                                {
                                    styles += $"--{headingType}-margin-top-first: {headingStyleContent.Value<decimal>("marginTopFirst")}rem; ";
                                }

                                if (headingStyleContent.PropAvailable("marginBottom"))
                                {
                                    styles += $"--{headingType}-margin-bottom: {headingStyleContent.Value<decimal>("marginBottom")}rem; ";
                                }
                            }
                        }
                    }
                }

                // The background colour is always written and falls back to "transparent". Every
                // other colour is written only when the picked set has that value, so an unset
                // colour keeps the custom property inherited from an enclosing element.
                if (settings.HasValue("colorSet"))
                {
                    colorStyles += $"--background-color: {settings.ColorSetPickerValue("colorSet", "backgroundColorValue", "transparent")}; ";
                    if (settings.HasColorSetPickerValue("colorSet", "foregroundColorValue"))
                    {
                        colorStyles += $"--color: {settings.ColorSetPickerValue("colorSet", "foregroundColorValue", "inherit")}; ";
                    }

                    if (settings.HasColorSetPickerValue("colorSet", "boldColorValue"))
                    {
                        colorStyles += $"--bold-color: {settings.ColorSetPickerValue("colorSet", "boldColorValue", "inherit")}; ";
                    }

                    if (settings.HasColorSetPickerValue("colorSet", "anchorColorValue"))
                    {
                        colorStyles += $"--anchor-color: {settings.ColorSetPickerValue("colorSet", "anchorColorValue", "inherit")}; ";
                    }

                    if (settings.HasColorSetPickerValue("colorSet", "anchorHoverColorValue"))
                    {
                        colorStyles += $"--anchor-hover-color: {settings.ColorSetPickerValue("colorSet", "anchorHoverColorValue", "inherit")}; ";
                    }

                    if (settings.HasColorSetPickerValue("colorSet", "headingColorValue"))
                    {
                        colorStyles += $"--heading-color: {settings.ColorSetPickerValue("colorSet", "headingColorValue", "inherit")}; ";
                    }

                    if (settings.HasColorSetPickerValue("colorSet", "accentColorValue"))
                    {
                        colorStyles += $"--accent-color: {settings.ColorSetPickerValue("colorSet", "accentColorValue", "inherit")}; ";
                    }

                    if (settings.HasColorSetPickerValue("colorSet", "buttonColorValue"))
                    {
                        colorStyles += $"--button-color: {settings.ColorSetPickerValue("colorSet", "buttonColorValue", "inherit")}; ";
                    }

                    if (settings.HasColorSetPickerValue("colorSet", "buttonOutlineColorValue"))
                    {
                        colorStyles += $"--button-outline-color: {settings.ColorSetPickerValue("colorSet", "buttonOutlineColorValue", "var(--button-color)")}; ";
                    }

                    if (settings.HasColorSetPickerValue("colorSet", "buttonTextColorValue"))
                    {
                        colorStyles += $"--button-text-color: {settings.ColorSetPickerValue("colorSet", "buttonTextColorValue", "inherit")}; ";
                    }

                    if (settings.HasColorSetPickerValue("colorSet", "buttonHoverColorValue"))
                    {
                        colorStyles += $"--button-hover-color: {settings.ColorSetPickerValue("colorSet", "buttonHoverColorValue", "inherit")}; ";
                    }

                    if (settings.HasColorSetPickerValue("colorSet", "buttonHoverOutlineColorValue"))
                    {
                        colorStyles += $"--button-hover-outline-color: {settings.ColorSetPickerValue("colorSet", "buttonHoverOutlineColorValue", "var(--button-hover-color)")}; ";
                    }

                    if (settings.HasColorSetPickerValue("colorSet", "buttonHoverTextColorValue"))
                    {
                        colorStyles += $"--button-hover-text-color: {settings.ColorSetPickerValue("colorSet", "buttonHoverTextColorValue", "inherit")}; ";
                    }
                }

                else
                {
                    // Without a colour set, the background is still written explicitly as
                    // transparent, so it does not inherit the value of an enclosing block.
                    colorStyles += "--background-color: transparent; ";
                }

                // These defaults apply when the settings leave them empty: the image is requested
                // 1920 wide at quality 90, and the side and corner fits size it at 100%.
                var backgroundImageWidth = 1920;
                var backgroundImageQuality = 90;
                var backgroundImageSize = "100%";
                var backgroundOverlayColor = "transparent";
                if (settings.HasValue("backgroundImageWidth"))
                {
                    backgroundImageWidth = settings.Value<int>("backgroundImageWidth");
                }

                if (settings.HasValue("backgroundImageQuality"))
                {
                    backgroundImageQuality = settings.Value<int>("backgroundImageQuality");
                }

                if (settings.HasValue("backgroundImageSize"))
                {
                    // The size is stored as a whole number and turned into a percentage, so 60
                    // becomes "60%". Only the left/right and corner fits use it.
                    backgroundImageSize = settings.Value<int>("backgroundImageSize").ToString() + "%";
                }

                if (settings.HasValue("backgroundImage"))
                {
                    var backgroundImageSrc = settings.GetMediaImageSrc("backgroundImage", "");
                    // The dark mode source falls back to the main source, so both properties name
                    // the same image unless a separate dark mode image is set. The width and
                    // quality query is added only to a non-empty source.
                    var darkModeImageSrc = settings.GetMediaDarkModeImageSrc("backgroundImage", "darkModeImage", "");
                    if (darkModeImageSrc.IsEmpty()) darkModeImageSrc = backgroundImageSrc;

                    // With the defaults, this yields "--background-image:
                    // url(src?width=1920&quality=90); ".
                    backgroundStyles += "--background-image: url(" + backgroundImageSrc + $"?width={backgroundImageWidth}&quality={backgroundImageQuality}" + "); ";
                    backgroundStyles += "--dark-mode-background-image: url(" + (darkModeImageSrc.HasValue() ? darkModeImageSrc + $"?width={backgroundImageWidth}&quality={backgroundImageQuality}" : string.Empty ) + "); ";
                    // Maps the fit option to a position and size pair. An unknown or empty option
                    // falls back to the same centre/cover pair as "Center Fit".
                    backgroundStyles +=
                        settings.SafeValue("backgroundImageFit", "") switch
                        {
                            "Stretch" => "--background-position: center; --background-size: 100% 100%; ",
                            "Center Fit" => "--background-position: center; --background-size: cover; ",
                            "Top Fit" => "--background-position: top; --background-size: cover; ",
                            "Bottom Fit" => "--background-position: bottom; --background-size: cover; ",
                            "Left Fit" => $"--background-position: top left; --background-size: {backgroundImageSize} auto; ",
                            "Right Fit" => $"--background-position: top right; --background-size: {backgroundImageSize} auto; ",
                            "Top Left Fit" => $"--background-position: top left; --background-size: auto {backgroundImageSize}; ",
                            "Top Right Fit" => $"--background-position: top right; --background-size: auto {backgroundImageSize}; ",
                            "Bottom Left Fit" => $"--background-position: bottom left; --background-size: auto {backgroundImageSize}; ",
                            "Bottom Right Fit" => $"--background-position: bottom right; --background-size: auto {backgroundImageSize}; ",
                            "Top Fill Crop" => "--background-position: top left; --background-size: 100%; ",
                            "Center Full Height" => "--background-position: top center; --background-size: auto 100%; ",
                            _ => "--background-position: center; --background-size: cover; "
                        };
                }
                else
                {
                    backgroundStyles += "--background-image: none; ";
                }

                if (settings.HasValue("imageColorMask"))
                {
                    backgroundOverlayColor = settings.ColorPickerValue("imageColorMask");
                }

                // The overlay colour is always written and stays "transparent" unless
                // imageColorMask is set.
                backgroundStyles += $"--overlay-color: {backgroundOverlayColor}; ";

                if (includeBlockLayout)
                {
                    // The theme's default block layout is applied first. A root block's own
                    // blockLayout, when set and resolvable, then replaces all four groups it
                    // produced.
                    if (isRootBlock && stateService.Theme.HasProperty("defaultBlockLayout") && stateService.Theme.HasValue("defaultBlockLayout"))
                    {
                        var blockLayout = stateService.Theme.PickerValue("defaultBlockLayout");
                        if (blockLayout is not null)
                        {
                            sideMargins = blockLayout.GetBreakpointDecimalVariableStyles("blockLayouts", "leftRightMargins", "side-margins");
                            topMargin = blockLayout.GetBreakpointDecimalVariableStyles("blockLayouts", "topMargin", "top-margin");
                            bottomMargin = blockLayout.GetBreakpointDecimalVariableStyles("blockLayouts", "bottomMargin", "bottom-margin");
                            elasticStyles = blockLayout.GetBreakpointDecimalVariableStyles("blockLayouts", "elasticWidth", "elastic-width");
                        }
                    }

                    if (isRootBlock && settings.HasProperty("blockLayout") && settings.HasValue("blockLayout"))
                    {
                        var blockLayout = settings.PickerValue("blockLayout");
                        if (blockLayout is not null)
                        {
                            sideMargins = blockLayout.GetBreakpointDecimalVariableStyles("blockLayouts", "leftRightMargins", "side-margins");
                            topMargin = blockLayout.GetBreakpointDecimalVariableStyles("blockLayouts", "topMargin", "top-margin");
                            bottomMargin = blockLayout.GetBreakpointDecimalVariableStyles("blockLayouts", "bottomMargin", "bottom-margin");
                            elasticStyles = blockLayout.GetBreakpointDecimalVariableStyles("blockLayouts", "elasticWidth", "elastic-width");
                        }
                    }
                }

                // Grid values come from a picked grid layout for any block, root or not. Each
                // helper adds one property for each device item in that layout's gridLayouts list.
                if (settings.HasProperty("gridLayout") && settings.HasValue("gridLayout"))
                {
                    var gridLayout = settings.PickerValue("gridLayout");
                    if (gridLayout is not null)
                    {
                        gridStyles += gridLayout.GetBreakpointDecimalVariableStyles("gridLayouts", "columnGap", "grid-col-gap") +
                                     gridLayout.GetBreakpointDecimalVariableStyles("gridLayouts", "rowGap", "grid-row-gap") +
                                     gridLayout.GetBreakpointDecimalVariableStyles("gridLayouts", "childSpacing", "grid-child-gap") +
                                     gridLayout.GetBreakpointTextVariableStyles("gridLayouts", "columnWidths", "grid-cols") +
                                     gridLayout.GetBreakpointBoolVariableStyles("gridLayouts", "alignCenter", "grid-align", "center", "initial") +
                                     gridLayout.GetBreakpointBoolVariableStyles("gridLayouts", "verticalCentering", "grid-valign", "center", "initial") +
                                     gridLayout.GetBreakpointDecimalVariableStyles("gridLayouts", "gridCellSidePadding", "grid-cell-side-padding") +
                                     gridLayout.GetBreakpointDecimalVariableStyles("gridLayouts", "gridCellVerticalPadding", "grid-cell-vertical-padding") +
                                     gridLayout.GetBreakpointBoolVariableStyles("gridLayouts", "gridCellEqualHeights", "grid-cell-height", "100%", "auto");
                    }
                }

                // The three "no margin" flags zero their group for every breakpoint code listed,
                // replacing whatever the layouts produced. They run after the layout step, so they
                // take precedence.
                if (includeBlockLayout && isRootBlock && settings.HasProperty("noSideMargins") && settings.Value<bool>("noSideMargins"))
                {
                    sideMargins = "--zero-side-margins: 0; --phab-side-margins: 0; --tabp-side-margins: 0; --tabl-side-margins: 0; --note-side-margins: 0; --desk-side-margins: 0; --elas-side-margins: 0; ";
                }

                if (includeBlockLayout && isRootBlock && settings.HasProperty("noTopMargin") && settings.Value<bool>("noTopMargin"))
                {
                    topMargin = "--zero-top-margin: 0; --phab-top-margin: 0; --tabp-top-margin: 0; --tabl-top-margin: 0; --note-top-margin: 0; --desk-top-margin: 0; --elas-top-margin: 0; ";
                }

                if (includeBlockLayout && isRootBlock && settings.HasProperty("noBottomMargin") && settings.Value<bool>("noBottomMargin"))
                {
                    bottomMargin = "--zero-bottom-margin: 0; --phab-bottom-margin: 0; --tabp-bottom-margin: 0; --tabl-bottom-margin: 0; --note-bottom-margin: 0; --desk-bottom-margin: 0; --elas-bottom-margin: 0; ";
                }

                if (includeBlockLayout && isRootBlock && settings.HasProperty("maxElasticWidth") && settings.HasValue("maxElasticWidth"))
                {
                    // A maximum elastic width replaces elasticStyles and also zeroes the side
                    // margins it lists. Because elasticStyles is placed after sideMargins in the
                    // final style, those zeros override side margins that a layout set for the
                    // same names.
                    elasticStyles = string.Format("--zero-elastic-width: {0}rem; --tabp-side-margins: 0; --tabl-side-margins: 0; --note-side-margins: 0; --desk-side-margins: 0; --elas-side-margins: 0; ", settings.Value<decimal>("maxElasticWidth"));
                }
            }

            // The final order is margins, fonts, colours, background, elastic width, grid, then
            // injected styles, so injectedStyles overrides any same-named property before it. Trim
            // removes the trailing space left by the last declaration.
            markup.Append(@"
<div id=""" + jsSelector + @""" class=""content-block " + GetBlockCssClass(block) + @""" style=""" + (sideMargins + topMargin + bottomMargin + styles + colorStyles + backgroundStyles + elasticStyles + gridStyles + injectedStyles).Trim() + @""">
    <div class=""cb-overlay"">
        <div class=""cb-elastic-wrapper"">
            <div class=""cb-margin-wrapper"">");
            var content = markup.ToString();
            stateService.StringBuilderPool.Return(markup);
            return content;
        }

        /// <summary>
        /// Closes the four divs opened by GetBlockMarkupOpen; the two calls must be emitted as a
        /// pair, with the block's own content between them.
        /// </summary>
        public static string GetBlockMarkupClose(this IStateService stateService)
        {
            return @"
            </div>
        </div>
    </div>
</div>
";
        }

        /// <summary>
        /// Renders one block to HTML. Returns an empty string when the block has no content
        /// reference, its settings mark it hidden, or viewData holds no IPublishedContent under
        /// "ParentPage". Otherwise it serves cached HTML when allowed, or renders the partial view
        /// named after the content type alias and stores the result for blockCacheSeconds.
        /// </summary>
        public static async Task<string> GetBlockMarkup(BlockListItem contentBlock, IWebHostEnvironment env, IStateService stateService, IHtmlHelper<object> htmlHelper, ViewDataDictionary viewData)
        {
            if (contentBlock?.ContentUdi == null)
            {
                return string.Empty;
            }

            var content = contentBlock.Content;
            var settings = contentBlock.Settings;
            var outputCacheBlock = false;
            // Cache reads need a production or staging host, or the CacheDevelopment flag. A
            // missing Settings object gives 0 seconds, which turns both reading and storing off.
            var isProductionOrStats = env.IsProduction() || stateService.CacheDevelopment;
            var isStagingOrStats = env.IsStaging() || stateService.CacheDevelopment;
            var blockCacheSeconds = stateService.Settings?.BlockCacheSeconds ?? 0;

            // The hidden check comes before any cache lookup, so a hidden block is never served
            // from the cache.
            if (settings is not null && settings.HasProperty("hidden") && settings.HasValue("hidden"))
            {
                if (settings.Value<bool>("hidden"))
                {
                    return string.Empty;
                }
            }

            if (viewData["ParentPage"] is not IPublishedContent parentPage)
            {
                return string.Empty;
            }

            // Before we select the view and collect the output, checked to see if the block has
            // no logic that would make caching the output risky
            var blockCacheKey = stateService.GetBlockCacheKey(content, parentPage);
            // The cache decision works like this: no settings means cache; cacheBlock present with
            // a value uses that value; cacheBlock present but empty means cache; settings without
            // a cacheBlock property leave caching off.
            if (settings is not null)
            {
                if (settings.HasProperty("cacheBlock") && settings.HasValue("cacheBlock"))
                {
                    outputCacheBlock = settings.Value<bool>("cacheBlock");
                }
                else if (settings.HasProperty("cacheBlock") && settings.HasValue("cacheBlock") is false)
                {
                    outputCacheBlock = true;
                }
            }
            else
            {
                outputCacheBlock = true;
            }

            // If caching output is on for the block markup, check if it's already been cached
            if ((isProductionOrStats || isStagingOrStats) && outputCacheBlock && blockCacheSeconds > 0 && blockCacheKey.HasValue())
            {
                // All cached blocks share a region named "content" plus the home node's key, so
                // each home node gets its own region; a null Home gives the plain "content"
                // region.
                var content1 = stateService.CacheService[$"content{stateService.Home?.Key}"];
                if (content1.Exists(blockCacheKey))
                {
                    var content2 = stateService.CacheService[$"content{stateService.Home?.Key}"];
                    // Cache hits are wrapped in HTML comments naming the content type alias, while
                    // freshly rendered output is returned without them.
                    return "\r\n<!-- Begin Cached Block / " + content.ContentType.Alias + " -->\r\n" + content2.Value<string>(blockCacheKey) + "\r\n<!-- End Cached Block / " + content.ContentType.Alias + " -->\r\n";
                }
            }

            // Render View
            var markup = await htmlHelper.PartialAsync("BlockList/Components/" + content.ContentType.Alias, contentBlock, viewData);

            // If this block should be cached, and it hasn't already been saved in the cache, cache it now
            var blockMarkup = markup.ToHtmlString();
            // The markup is stored with a lifetime of blockCacheSeconds. A later request for the
            // same page, block and t/p/s values reads it back until it expires.
            if (outputCacheBlock && blockCacheKey.HasValue() && blockCacheSeconds > 0)
            {
                var content3 = stateService.CacheService[$"content{stateService.Home?.Key}"];
                content3?.Add(blockCacheKey, blockMarkup, TimeSpan.FromSeconds(blockCacheSeconds));
            }

            return blockMarkup;
        }

        /// <summary>
        /// For each item with a content reference, looks up the breakpoint code from its lowercased
        /// deviceSize. It then writes "--{code}-{suffix}: {value}rem; " when the value exists and
        /// is above -1. Values use the invariant culture, so 1.5 stays "1.5rem". A null or empty
        /// list gives an empty string.
        /// </summary>
        public static string GetBreakpointDecimalVariableStyles(this BlockListModel blockList, string valuePropertyName, string variableSuffix)
        {
            var styles = string.Empty;
            if (blockList is not null && blockList.Any())
            {
                foreach (var block in blockList)
                {
                    if (block.ContentUdi is not null)
                    {
                        var content = block.Content;
                        var breakPointMenuCode = ScssHelpers.BreakpointMenuCodes[content.Value<string>("deviceSize").ToLower()];
                        // Values at or below -1 produce nothing, while 0 still yields "0rem".
                        if (content.HasValue(valuePropertyName) && content.Value<decimal>(valuePropertyName) > -1)
                        {
                            styles += string.Format(CultureInfo.InvariantCulture, "--{0}-{1}: {2}rem; ", breakPointMenuCode, variableSuffix, content.Value<decimal>(valuePropertyName));
                        }
                    }
                }
            }

            return styles;
        }

        /// <summary>
        /// Produces the same kind of output as the overload above, but first reads the block list
        /// from the element's blockListPropertyName. It returns an empty string when the element is
        /// null or that property has no value.
        /// </summary>
        public static string GetBreakpointDecimalVariableStyles(this IPublishedElement content, string blockListPropertyName, string valuePropertyName, string variableSuffix)
        {
            var styles = string.Empty;
            if (content is not null && content.HasValue(blockListPropertyName))
            {
                foreach (var block in content.Value<IEnumerable<BlockListItem>>(blockListPropertyName))
                {
                    if (block.ContentUdi is not null)
                    {
                        var blockContent = block.Content;
                        var breakPointMenuCode = ScssHelpers.BreakpointMenuCodes[blockContent.Value<string>("deviceSize").ToLower()];
                        if (blockContent.HasValue(valuePropertyName) && blockContent.Value<decimal>(valuePropertyName) > -1)
                        {
                            styles += string.Format("--{0}-{1}: {2}rem; ", breakPointMenuCode, variableSuffix, blockContent.Value<decimal>(valuePropertyName));
                        }
                    }
                }
            }

            return styles;
        }

        /// <summary>
        /// Writes the trimmed value as it stands, without a unit, and skips items whose value is
        /// empty after trimming. For example, "1fr 2fr" gives "--{code}-grid-cols: 1fr 2fr; ".
        /// </summary>
        public static string GetBreakpointTextVariableStyles(this IPublishedElement content, string blockListPropertyName, string valuePropertyName, string variableSuffix)
        {
            var styles = string.Empty;
            if (content is not null && content.HasValue(blockListPropertyName))
            {
                foreach (var block in content.Value<IEnumerable<BlockListItem>>(blockListPropertyName))
                {
                    if (block.ContentUdi is not null)
                    {
                        var blockContent = block.Content;
                        var breakPointMenuCode = ScssHelpers.BreakpointMenuCodes[blockContent.Value<string>("deviceSize").ToLower()];
                        var propValue = blockContent.SafeValue(valuePropertyName, "").Trim();
                        if (propValue.HasValue())
                        {
                            styles += "--" + breakPointMenuCode + "-" + variableSuffix + ": " + propValue + "; ";
                        }
                    }
                }
            }

            return styles;
        }

        /// <summary>
        /// Writes a property for every item with a content reference, choosing valueIfTrue or
        /// valueIfFalse. An unset flag therefore still emits the false value, such as "initial" for
        /// alignCenter.
        /// </summary>
        public static string GetBreakpointBoolVariableStyles(this IPublishedElement content, string blockListPropertyName, string valuePropertyName, string variableSuffix, string valueIfTrue, string valueIfFalse)
        {
            var styles = string.Empty;
            if (content is not null && content.HasValue(blockListPropertyName))
            {
                foreach (var block in content.Value<IEnumerable<BlockListItem>>(blockListPropertyName))
                {
                    if (block.ContentUdi is not null)
                    {
                        var blockContent = block.Content;
                        var breakPointMenuCode = ScssHelpers.BreakpointMenuCodes[blockContent.Value<string>("deviceSize").ToLower()];
                        var propValue = blockContent.Value<bool>(valuePropertyName, string.Empty);
                        styles += "--" + breakPointMenuCode + "-" + variableSuffix + ": " + (propValue ? valueIfTrue : valueIfFalse) + "; ";
                    }
                }
            }

            return styles;
        }

        /// <summary>
        /// Appends the argument unchanged to a fixed profile address, without encoding or checks,
        /// so an empty name gives the base address alone.
        /// </summary>
        public static string TwitterUrl(string userName)
        {
            return "https://twitter.com/" + userName;
        }

        /// <summary>
        /// Works like TwitterUrl: the page name is appended unchanged.
        /// </summary>
        public static string FacebookPageUrl(string pageName)
        {
            return "https://www.facebook.com/" + pageName;
        }

        /// <summary>
        /// Works like TwitterUrl: the company id is appended unchanged after the company path.
        /// </summary>
        public static string LinkedInUrl(string companyId)
        {
            return "https://www.linkedin.com/company/" + companyId;
        }

        /// <summary>
        /// Works like TwitterUrl: the user name is appended unchanged.
        /// </summary>
        public static string InstagramUrl(string userName)
        {
            return "https://www.instagram.com/" + userName;
        }

        /// <summary>
        /// Works like TwitterUrl: the channel id is appended unchanged after the channel path.
        /// </summary>
        public static string YouTubeUrl(string channelId)
        {
            return "https://www.youtube.com/channel/" + channelId;
        }

        /// <summary>
        /// Collects code snippets stored as block list items under propName. It keeps those whose
        /// location equals the argument and whose environment text matches the current host
        /// environment, and concatenates them in list order with no separator. A null content or a
        /// property without a value gives an empty string.
        /// </summary>
        public static string GetInjectableCode(this IPublishedContent content, string propName, string location, IWebHostEnvironment env, bool inheritable = false)
        {
            var snippet = string.Empty;
            if (content is not null)
            {
                var condition = content.HasValue(propName);
                if (inheritable)
                {
                    // With inheritable set, the property is looked up with ancestor fallback, so a
                    // page without its own value uses the nearest ancestor's items.
                    condition = content.HasValue(propName, fallback: Fallback.ToAncestors);
                }

                if (condition)
                {
                    var injectableSnippetItems = content.Value<IEnumerable<BlockListItem>>(propName);
                    if (inheritable)
                    {
                        // In the inheritable case, the ancestor-fallback value replaces the plain
                        // value read just above.
                        injectableSnippetItems = content.Value<IEnumerable<BlockListItem>>(propName, fallback: Fallback.ToAncestors);
                    }

                    foreach (var injectionSnippet in injectableSnippetItems)
                    {
                        if (injectionSnippet.ContentUdi is not null)
                        {
                            var injectionSnippetContent = injectionSnippet.Content;
                            if (injectionSnippetContent.SafeValue("location", "") == location)
                            {
                                // The environment comparison is exact and case-sensitive against
                                // three names only. A snippet with any other environment text is
                                // never included, and neither is any snippet when the host runs
                                // under a differently named environment.
                                if ((env.IsProduction() && injectionSnippetContent.SafeValue("environment", "") == "Production") ||
                                    (env.IsStaging() && injectionSnippetContent.SafeValue("environment", "") == "Staging") ||
                                    (env.IsDevelopment() && injectionSnippetContent.SafeValue("environment", "") == "Development"))
                                {
                                    snippet += injectionSnippetContent.SafeValue("code", "");
                                }
                            }
                        }
                    }
                }
            }

            return snippet;
        }
    }
}
