/*
 * Turns colour choices made in Umbraco content into CSS text: custom property names, `var(...)`
 * references and raw colour strings. Colour pickers store a reference to a colour node, and that
 * node's Name becomes a `--sf-color-` variable through GetColorName. A colour set is a node
 * holding several such pickers, and GenerateColorSetVariables reads one picker per slot to build a
 * run of inline `--name: value; ` declarations. Missing input falls back to "inherit" for variable
 * references and to "transparent" for raw colour values.
 */
using System.Text.Encodings;
using Jalsanex.Core.Halide;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;

namespace Jalsanex.Core.Helpers {
	public static class ColorSetHelpers {

		/// <summary>
		/// Puts "--sf-color-" in front of whatever MakeSlug returns for the name, so the name is
		/// slugged here and callers must pass the raw node name.
		/// </summary>
		public static string GetColorName(this string colorName) {
			return "--sf-color-" + colorName.MakeSlug("");
		}
		/// <summary>
		/// Adds "-dark" after the slugged variable name, e.g. "--sf-color-" + slug + "-dark".
		/// </summary>
		public static string GetDarkModeColorName(this string colorName) {
			return colorName.GetColorName() + "-dark";
		}

		/// <summary>
		/// Works safely when called on a null property: a null property, an empty property or a
		/// non-content value all give "inherit", and a picked node gives "var(--sf-color-" + slug
		/// of its Name + ")".
		/// </summary>
		public static string ColorPickerValue(this IPublishedProperty property) {
			string returnVal = "inherit";
			if(property != null && property.HasValue()) {
				IPublishedContent colorPickerContent = property.Value<IPublishedContent>(publishedValueFallback: null);
				if(colorPickerContent != null) {
					returnVal = "var(" + GetColorName(colorPickerContent.Name) + ")";
				}
			}
			return returnVal;
		}
		public static string ColorPickerValue(this IPublishedContent content, string propName = "") {
			// The `?.` passes a null property when content is null, and the property overload
			// turns that into "inherit".
			return (content?.GetProperty(propName)).ColorPickerValue();
		}
		public static string ColorPickerValue(this IPublishedElement content, string propName = "") {
			return (content?.GetProperty(propName)).ColorPickerValue();
		}
		public static bool HasColorPickerValue(this IPublishedContent content, string propName = "") {
			// A propName that is empty short-circuits to false before the content is queried.
			return propName.HasValue() && content.HasProperty(propName) && content.HasValue(propName);
		}
		public static bool HasColorPickerValue(this IPublishedElement content, string propName = "") {
			return propName.HasValue() && content.HasProperty(propName) && content.HasValue(propName);
		}


		/// <summary>
		/// Two steps: propName picks a colour set node on content, then colorPropName is read as a
		/// colour picker on that node. defaultValue is used only when the first picker is empty; if
		/// the picked node itself comes back null, the property overload still returns "inherit".
		/// </summary>
		public static string ColorSetPickerValue(this IPublishedElement content, string propName = "", string colorPropName = "", string defaultValue = "inherit") {
			if(content != null && content.HasProperty(propName) && content.HasValue(propName)) {
				IPublishedContent colorSetPickerContent = content.Value<IPublishedContent>(propName);
				return colorSetPickerContent.ColorPickerValue(colorPropName);
			}
			return defaultValue;
		}

		public static string ColorValue(this IPublishedContent content, string defaultValue = "inherit") {
			string returnVal = defaultValue;
			// Only nodes of the generated Color model type count; any other content, or null,
			// keeps defaultValue.
			Color colorContent = content as Color;
			if(colorContent != null) {
				returnVal = "var(" + GetColorName(colorContent.Name) + ")";
			}
			return returnVal;
		}
		/// <summary>
		/// Used as the guard before each ColorSetPickerValue call, so a slot with no colour is left
		/// out instead of being written as "inherit".
		/// </summary>
		public static bool HasColorSetPickerValue(this IPublishedElement content, string propName = "", string colorPropName = "") {
			if(content != null && content.HasProperty(propName) && content.HasValue(propName)) {
				IPublishedContent colorSetPickerContent = content.Value<IPublishedContent>(propName);
				return colorSetPickerContent != null && colorSetPickerContent.HasValue(colorPropName);
			}
			return false;
		}
		/// <summary>
		/// Builds inline CSS declarations in a fixed order: background, color, bold, anchor,
		/// anchor-hover, heading, accent. Each slot is added only when it has a value. With prefix
		/// "hero" and only a background set, the result is "--hero-background-color:
		/// var(--sf-color-…); ". With no prefix it is "--background-color: …". Null content or no
		/// set slots give an empty string.
		/// </summary>
		public static string GenerateColorSetVariables(this IPublishedElement content, string propName, string variablePrefix) {
			string returnVal = string.Empty;
			if(content != null) {
				// The dash is added only for a non-empty prefix, so an empty prefix leaves no
				// stray "-" after the leading "--".
				variablePrefix = variablePrefix.HasValue() ? variablePrefix + "-" : string.Empty;
				if(content.HasColorSetPickerValue(propName, "backgroundColorValue")) {
					returnVal += "--" + variablePrefix + "background-color: " + content.ColorSetPickerValue(propName, "backgroundColorValue", "inherit") + "; ";
				}
				if(content.HasColorSetPickerValue(propName, "foregroundColorValue")) {
					returnVal += "--" + variablePrefix + "color: " + content.ColorSetPickerValue(propName, "foregroundColorValue", "inherit") + "; ";
				}
				if(content.HasColorSetPickerValue(propName, "boldColorValue")) {
					returnVal += "--" + variablePrefix + "bold-color: " + content.ColorSetPickerValue(propName, "boldColorValue", "inherit") + "; ";
				}
				if(content.HasColorSetPickerValue(propName, "anchorColorValue")) {
					returnVal += "--" + variablePrefix + "anchor-color: " + content.ColorSetPickerValue(propName, "anchorColorValue", "inherit") + "; ";
				}
				if(content.HasColorSetPickerValue(propName, "anchorHoverColorValue")) {
					returnVal += "--" + variablePrefix + "anchor-hover-color: " + content.ColorSetPickerValue(propName, "anchorHoverColorValue", "inherit") + "; ";
				}
				if(content.HasColorSetPickerValue(propName, "headingColorValue")) {
					returnVal += "--" + variablePrefix + "heading-color: " + content.ColorSetPickerValue(propName, "headingColorValue", "inherit") + "; ";
				}
				if(content.HasColorSetPickerValue(propName, "accentColorValue")) {
					returnVal += "--" + variablePrefix + "accent-color: " + content.ColorSetPickerValue(propName, "accentColorValue", "inherit") + "; ";
				}
			}
			
			return returnVal;
		}
		/// <summary>
		/// Same output as the overload above, but the slots are read from the typed ColorSet model.
		/// A slot is skipped only when it is null; a non-Color node in a slot is written as
		/// "inherit".
		/// </summary>
		public static string GenerateColorSetVariables(this ColorSet colorSet, string variablePrefix) {
			string returnVal = string.Empty;
			if(colorSet != null) {
				variablePrefix = variablePrefix.HasValue() ? variablePrefix + "-" : string.Empty;
				if(colorSet.BackgroundColorValue != null) {
					returnVal += "--" + variablePrefix + "background-color: " + colorSet.BackgroundColorValue.ColorValue("inherit") + "; ";
				}
				if(colorSet.ForegroundColorValue != null) {
					returnVal += "--" + variablePrefix + "color: " + colorSet.ForegroundColorValue.ColorValue("inherit") + "; ";
				}
				if(colorSet.BoldColorValue != null) {
					returnVal += "--" + variablePrefix + "bold-color: " + colorSet.BoldColorValue.ColorValue("inherit") + "; ";
				}
				if(colorSet.AnchorColorValue != null) {
					returnVal += "--" + variablePrefix + "anchor-color: " + colorSet.AnchorColorValue.ColorValue("inherit") + "; ";
				}
				if(colorSet.AnchorHoverColorValue != null) {
					returnVal += "--" + variablePrefix + "anchor-hover-color: " + colorSet.AnchorHoverColorValue.ColorValue("inherit") + "; ";
				}
				if(colorSet.HeadingColorValue != null) {
					returnVal += "--" + variablePrefix + "heading-color: " + colorSet.HeadingColorValue.ColorValue("inherit") + "; ";
				}
				if(colorSet.AccentColorValue != null) {
					returnVal += "--" + variablePrefix + "accent-color: " + colorSet.AccentColorValue.ColorValue("inherit") + "; ";
				}
			}

			return returnVal;
		}

		/// <summary>
		/// Returns the raw "colorValue" string of the picked node rather than a CSS variable. It
		/// falls back to "transparent" only when nothing is picked, and may return whatever Value
		/// gives for a node without that property.
		/// </summary>
		public static string ColorValue(this IPublishedProperty property) {
			string returnVal = "transparent";
			if(property != null && property.HasValue()) {
				IPublishedContent bookColorContent = property.Value<IPublishedContent>(publishedValueFallback: null);
				if(bookColorContent != null) {
					returnVal = bookColorContent.Value<string>("colorValue");
				}
			}
			return returnVal;
		}
		public static string DarkModeColorValue(this IPublishedProperty property) {
			string returnVal = "transparent";
			if(property != null && property.HasValue()) {
				IPublishedContent bookColorContent = property.Value<IPublishedContent>(publishedValueFallback: null);
				if(bookColorContent != null) {
					// An empty dark-mode value falls back to the node's normal "colorValue", so
					// nodes without a dark variant still return a colour.
					returnVal = bookColorContent.Value<string>("darkModeColorValue");
					if(returnVal.IsEmpty()) {
						returnVal = bookColorContent.Value<string>("colorValue");
					}
				}
			}
			return returnVal;
		}
	}
}
