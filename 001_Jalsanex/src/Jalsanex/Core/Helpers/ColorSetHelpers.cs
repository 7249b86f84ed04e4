/*
 * Turns colors picked in the CMS into CSS values. Picked color items are usually referenced
 * through CSS custom property names built from the item's name, so markup gets var(--sf-color-...)
 * instead of the literal color. The ColorValue and DarkModeColorValue overloads on a property
 * instead read the literal value stored on the picked item. For color sets, a property points to a
 * set item, and each named property on that set picks one color. GenerateColorSetVariables turns a
 * set into a string of inline CSS declarations. The defaults differ: variable references fall back
 * to "inherit", literal values fall back to "transparent".
 */
using Jalsanex.Core.Halide;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;

namespace Jalsanex.Core.Helpers
{
    public static class ColorSetHelpers
    {
        /// <summary>
        /// Prefixes the slug of the name produced by Strings.MakeSlug, so a name whose slug is
        /// "primary" becomes "--sf-color-primary". The other helpers use this to build var(...)
        /// references.
        /// </summary>
        public static string GetColorName(this string colorName)
        {
            return "--sf-color-" + Strings.MakeSlug(colorName);
        }

        /// <summary>
        /// Appends "-dark" to the variable name built by GetColorName, giving for example
        /// "--sf-color-primary-dark".
        /// </summary>
        public static string GetDarkModeColorName(this string colorName)
        {
            return colorName.GetColorName() + "-dark";
        }

        /// <summary>
        /// Returns "inherit" when the property is null or reports no value. It also returns
        /// "inherit" when the value does not resolve to a content item. Otherwise it returns a
        /// var() reference to the variable named after the picked item.
        /// </summary>
        public static string ColorPickerValue(this IPublishedProperty? property)
        {
            var colorValue = "inherit";
            if (property is not { HasValue: true })
                return colorValue;

            var colorContent = property.Value<IPublishedContent?>();
            if (colorContent is not null)
                colorValue = $"var({colorContent.Name.GetColorName()})";
            return colorValue;
        }

        /// <summary>
        /// A null content item gives a null property, and the property overload turns that into
        /// "inherit".
        /// </summary>
        public static string ColorPickerValue(this IPublishedContent? content, string propName = "") =>
            (content?.GetProperty(propName)).ColorPickerValue();
        public static string ColorPickerValue(this IPublishedElement? content, string propName = "") =>
            (content?.GetProperty(propName)).ColorPickerValue();

        /// <summary>
        /// Both a non-empty property name and PropAvailable are required. The content argument is
        /// not null-checked here.
        /// </summary>
        public static bool HasColorPickerValue(this IPublishedContent content, string propName = "") =>
            propName.HasValue() && content.PropAvailable(propName);
        public static bool HasColorPickerValue(this IPublishedElement content, string propName = "") =>
            propName.HasValue() && content.PropAvailable(propName);

        /// <summary>
        /// Follows propName to the picked set item, then reads colorPropName on it as a color pick.
        /// defaultValue is used only when content is null or the property is unavailable. If the
        /// property is available but resolves to no item, the result is "inherit", whatever the
        /// default.
        /// </summary>
        public static string ColorSetPickerValue(this IPublishedElement? content, string propName = "", string colorPropName = "", string defaultValue = "inherit")
        {
            if (content is not null && content.PropAvailable(propName))
            {
                return content.Value<IPublishedContent>(propName).ColorPickerValue(colorPropName);
            }

            return defaultValue;
        }

        /// <summary>
        /// Only an item of the generated Color model yields a var() reference. Any other content
        /// type, or null, returns defaultValue.
        /// </summary>
        public static string ColorValue(this IPublishedContent content, string defaultValue = "inherit")
        {
            var colorValue = defaultValue;
            if (content is Umbraco.Cms.Web.Common.PublishedModels.Color colorContent)
                colorValue = $"var({colorContent.Name.GetColorName()})";

            return colorValue;
        }

        /// <summary>
        /// Returns true only when three things hold: the property is available, it resolves to a
        /// set item, and that item has a value for colorPropName.
        /// </summary>
        public static bool HasColorSetPickerValue(this IPublishedElement? content, string propName = "", string colorPropName = "")
        {
            if (content is not null && content.PropAvailable(propName))
            {
                var contentSetContainer = content.Value<IPublishedContent>(propName);
                if (contentSetContainer is null)
                    return false;

                return contentSetContainer.HasValue(colorPropName);
            }

            return false;
        }

        /// <summary>
        /// Emits one declaration per role that is set, always in the same fixed order, each ending
        /// in "; ". With prefix "hero", the background role becomes "--hero-background-color:
        /// var(--sf-color-x); ". With no prefix it becomes "--background-color: ...". Returns an
        /// empty string for null content or a set with no roles.
        /// </summary>
        public static string GenerateColorSetVariables(this IPublishedElement? content, string propName, string variablePrefix)
        {
            var colorValues = string.Empty;
            if (content is null)
                return colorValues;

            variablePrefix = variablePrefix.HasValue() ? variablePrefix + "-" : string.Empty;
            // Each role is checked with HasColorSetPickerValue before being read. This leaves
            // unset roles out of the output instead of writing them as "inherit".
            if (content.HasColorSetPickerValue(propName, "backgroundColorValue"))
                colorValues += $"--{variablePrefix}background-color: {content.ColorSetPickerValue(propName, "backgroundColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "foregroundColorValue"))
                colorValues += $"--{variablePrefix}color: {content.ColorSetPickerValue(propName, "foregroundColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "boldColorValue"))
                colorValues += $"--{variablePrefix}bold-color: {content.ColorSetPickerValue(propName, "boldColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "anchorColorValue"))
                colorValues += $"--{variablePrefix}anchor-color: {content.ColorSetPickerValue(propName, "anchorColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "anchorHoverColorValue"))
                colorValues += $"--{variablePrefix}anchor-hover-color: {content.ColorSetPickerValue(propName, "anchorHoverColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "headingColorValue"))
                colorValues += $"--{variablePrefix}heading-color: {content.ColorSetPickerValue(propName, "headingColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "accentColorValue"))
                colorValues += $"--{variablePrefix}accent-color: {content.ColorSetPickerValue(propName, "accentColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "buttonColorValue"))
                colorValues += $"--{variablePrefix}button-color: {content.ColorSetPickerValue(propName, "buttonColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "buttonTextColorValue"))
                colorValues += $"--{variablePrefix}button-text-color: {content.ColorSetPickerValue(propName, "buttonTextColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "buttonOutlineColorValue"))
                colorValues += $"--{variablePrefix}button-outline-color: {content.ColorSetPickerValue(propName, "buttonOutlineColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "buttonHoverColorValue"))
                colorValues += $"--{variablePrefix}button-hover-color: {content.ColorSetPickerValue(propName, "buttonHoverColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "buttonHoverTextColorValue"))
                colorValues += $"--{variablePrefix}button-hover-text-color: {content.ColorSetPickerValue(propName, "buttonHoverTextColorValue")}; ";
            if (content.HasColorSetPickerValue(propName, "buttonHoverOutlineColorValue"))
                colorValues += $"--{variablePrefix}button-hover-outline-color: {content.ColorSetPickerValue(propName, "buttonHoverOutlineColorValue")}; ";

            return colorValues;
        }

        /// <summary>
        /// Typed counterpart of the overload above, with the same roles, order and prefix rule. A
        /// role is skipped only when its value is null. A value that is not a Color item is written
        /// as "inherit".
        /// </summary>
        public static string GenerateColorSetVariables(this ColorSet? colorSet, string variablePrefix)
        {
            string colorValues = string.Empty;
            if (colorSet is null)
                return colorValues;

            variablePrefix = variablePrefix.HasValue() ? variablePrefix + "-" : string.Empty;
            if (colorSet.BackgroundColorValue is not null)
                colorValues += $"--{variablePrefix}background-color: " + colorSet.BackgroundColorValue.ColorValue("inherit") + "; ";
            if (colorSet.ForegroundColorValue is not null)
                colorValues += $"--{variablePrefix}color: " + colorSet.ForegroundColorValue.ColorValue("inherit") + "; ";
            if (colorSet.BoldColorValue is not null)
                colorValues += $"--{variablePrefix}bold-color: " + colorSet.BoldColorValue.ColorValue("inherit") + "; ";
            if (colorSet.AnchorColorValue is not null)
                colorValues += $"--{variablePrefix}anchor-color: " + colorSet.AnchorColorValue.ColorValue("inherit") + "; ";
            if (colorSet.AnchorHoverColorValue is not null)
                colorValues += $"--{variablePrefix}anchor-hover-color: " + colorSet.AnchorHoverColorValue.ColorValue("inherit") + "; ";
            if (colorSet.HeadingColorValue is not null)
                colorValues += $"--{variablePrefix}heading-color: " + colorSet.HeadingColorValue.ColorValue("inherit") + "; ";
            if (colorSet.AccentColorValue is not null)
                colorValues += $"--{variablePrefix}accent-color: " + colorSet.AccentColorValue.ColorValue("inherit") + "; ";
            if (colorSet.ButtonColorValue is not null)
                colorValues += $"--{variablePrefix}button-color: " + colorSet.ButtonColorValue.ColorValue("inherit") + "; ";
            if (colorSet.ButtonTextColorValue is not null)
                colorValues += $"--{variablePrefix}button-text-color: " + colorSet.ButtonTextColorValue.ColorValue("inherit") + "; ";
            if (colorSet.ButtonOutlineColorValue is not null)
                colorValues += $"--{variablePrefix}button-outline-color: " + colorSet.ButtonOutlineColorValue.ColorValue("inherit") + "; ";
            if (colorSet.ButtonHoverColorValue is not null)
                colorValues += $"--{variablePrefix}button-hover-color: " + colorSet.ButtonHoverColorValue.ColorValue("inherit") + "; ";
            if (colorSet.ButtonHoverTextColorValue is not null)
                colorValues += $"--{variablePrefix}button-hover-text-color: " + colorSet.ButtonHoverTextColorValue.ColorValue("inherit") + "; ";
            if (colorSet.ButtonHoverOutlineColorValue is not null)
                colorValues += $"--{variablePrefix}button-hover-outline-color: " + colorSet.ButtonHoverOutlineColorValue.ColorValue("inherit") + "; ";

            return colorValues;
        }

        /// <summary>
        /// Returns the raw "colorValue" string of the picked item, not a variable reference. It
        /// returns "transparent" when there is no property, value or item. It returns an empty
        /// string when the item has no colorValue.
        /// </summary>
        public static string ColorValue(this IPublishedProperty? property)
        {
            var colorValue = "transparent";
            if (property is not { HasValue: true })
                return colorValue;

            var colorContent = property.Value<IPublishedContent?>();
            if (colorContent is null)
                return colorValue;

            colorValue = colorContent.Value<string>("colorValue");
            return colorValue ?? string.Empty;
        }

        /// <summary>
        /// Same lookup as ColorValue, but it prefers "darkModeColorValue". It falls back to
        /// "colorValue" when IsEmpty reports the dark value as empty, and returns an empty string
        /// if both are missing.
        /// </summary>
        public static string DarkModeColorValue(this IPublishedProperty? property)
        {
            var colorValue = "transparent";
            if (property is not { HasValue: true })
                return colorValue;

            var colorContent = property.Value<IPublishedContent?>();
            if (colorContent is null)
                return colorValue;

            colorValue = colorContent.Value<string>("darkModeColorValue");
            if (colorValue.IsEmpty())
            {
                colorValue = colorContent.Value<string>("colorValue");
            }

            return colorValue ?? string.Empty;
        }
    }
}
