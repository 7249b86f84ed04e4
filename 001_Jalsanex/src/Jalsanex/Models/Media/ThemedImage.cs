/*
 * Wraps one Umbraco image and turns it into URLs and <img> markup for light and dark site themes.
 * The image can come from a media item, a media-with-crops property value, a published media node
 * or an Examine permalink lookup. Each constructor stores the context and GlobalStateService, sets
 * at most one of Media, MediaWithCrops or PublishedMediaContent, and then stores the result of
 * ImportProperties in Initialized. ImportProperties copies the main file's URL and size data into
 * the inherited ThemedImageBase fields, and the optional dark variant into DarkModeImage. The
 * instance URL and markup methods read those fields and return an empty string while the object is
 * uninitialized. Pixel widths pass through GetSafeImagePixelWidth, which clamps them to 16–1920.
 */
using System;
using System.Globalization;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Cms.Core.Strings;
using Umbraco.Cms.Core.Web;
using Umbraco.Extensions;
using Umbraco.Cms.Core.Cache;
using Umbraco.Cms.Core.Services;
using Jalsanex.Services;
using Examine;
using Examine.Search;
using System.Linq;
using System.Text;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Microsoft.Extensions.ObjectPool;

namespace Jalsanex.Models.Media
{
	public sealed class ThemedImage : ThemedImageBase
	{
		/// <summary>
		/// Set only in the constructors from ImportProperties; it stays false whenever a
		/// constructor returns early, and then every instance URL and markup method returns an
		/// empty string.
		/// </summary>
		public bool Initialized { get; } = false;
		/// <summary>
		/// Becomes true only once a non-empty dark source URL has been imported; when it is false,
		/// GetDarkImageUrl and the markup code fall back to the light image or its aspect ratio.
		/// </summary>
		public bool HasDarkImage { get; set; } = false;
		/// <summary>
		/// Media, MediaWithCrops and PublishedMediaContent are alternative sources; each
		/// constructor fills at most one, and ImportProperties reads whichever is set.
		/// </summary>
		public IMedia? Media { get; }
		public MediaWithCrops? MediaWithCrops { get; }
		public ImageCropperValue? ImageCropperValue { get; set; } = null;
		public IPublishedContent? PublishedMediaContent { get; set; } = null;
		public string Description { get; set; } = string.Empty;
		/// <summary>
		/// Holds the dark variant's URL and size data and is never null, so an image without a dark
		/// file keeps an empty OriginalSrcUrl here, which callers test to choose a fallback.
		/// </summary>
		public ThemedImageBase DarkModeImage { get; } = new ThemedImageBase();

		/// <summary>
		/// Loads the editable media item whose key matches the published node's key through the
		/// media service, so ImportProperties takes its IMedia branch.
		/// </summary>
		public ThemedImage(IUmbracoContext context, GlobalStateService globalStateService, IPublishedContent pubContent)
		{
			if (context == null || globalStateService == null)
				return;

			UmbracoContext = context;
			GlobalStateService = globalStateService;

			if (pubContent == null)
				return;
			Media = GlobalStateService.MediaService.GetById(pubContent.Key);
			Initialized = ImportProperties();
		}

		/// <summary>
		/// Reads a media picker property of a content node as MediaWithCrops; a null culture
		/// becomes the current thread culture name and a null segment an empty string before the
		/// lookup.
		/// </summary>
		public ThemedImage(IUmbracoContext context, GlobalStateService globalStateService, IPublishedContent pubContent, string propertyAlias, string? culture = null, string? segment = null, Fallback fallback = default)
		{
			if (context == null || globalStateService == null)
				return;

			UmbracoContext = context;
			GlobalStateService = globalStateService;

			if (pubContent == null || string.IsNullOrEmpty(propertyAlias) || !pubContent.HasProperty(propertyAlias))
				return;

			culture ??= System.Threading.Thread.CurrentThread.CurrentCulture.Name;
			segment ??= string.Empty;

			// An empty fallback, which the default parameter value gives, is replaced by
			// ToDefaultValue before the property is read.
			if (fallback.SequenceEqual([]))
				fallback = Fallback.ToDefaultValue;

			MediaWithCrops? mediaWithCrops = pubContent.Value<MediaWithCrops?>(propertyAlias, culture, segment, fallback);
			// A missing or empty picker value gives null and leaves the object uninitialized.
			if (mediaWithCrops == null)
				return;
			MediaWithCrops = mediaWithCrops;
			Initialized = ImportProperties();
		}

		/// <summary>
		/// Same as the content overload but reads from an element, and it passes no fallback to the
		/// value lookup.
		/// </summary>
		public ThemedImage(IUmbracoContext context, GlobalStateService globalStateService, IPublishedElement pubElement, string propertyAlias, string? culture = null, string? segment = null)
		{
			if (context == null || globalStateService == null)
				return;

			UmbracoContext = context;
			GlobalStateService = globalStateService;

			if (pubElement == null || string.IsNullOrEmpty(propertyAlias) || !pubElement.HasProperty(propertyAlias))
				return;

			culture ??= System.Threading.Thread.CurrentThread.CurrentCulture.Name;
			segment ??= string.Empty;

			MediaWithCrops? mediaWithCrops = pubElement.Value<MediaWithCrops?>(propertyAlias, culture, segment);
			if (mediaWithCrops == null)
				return;
			MediaWithCrops = mediaWithCrops;
			Initialized = ImportProperties();
		}

        /// <summary>
        /// Takes an already loaded IMedia, so ImportProperties reads raw property values and builds
        /// the URL with the media URL generators.
        /// </summary>
        public ThemedImage(IUmbracoContext context, GlobalStateService globalStateService, IMedia mediaItem)
		{
            if (context == null || globalStateService == null)
                return;

            UmbracoContext = context;
            GlobalStateService = globalStateService;

            if (mediaItem == null)
				return;
			Media = mediaItem;
			Initialized = ImportProperties();
		}

		public ThemedImage(IUmbracoContext context, GlobalStateService globalStateService, MediaWithCrops mediaWithCrops)
		{
            if (context == null || globalStateService == null)
                return;

            UmbracoContext = context;
            GlobalStateService = globalStateService;

            if (mediaWithCrops == null)
				return;
			MediaWithCrops = mediaWithCrops;
			Initialized = ImportProperties();
		}

		/// <summary>
		/// Finds media by its permalink field in the Examine index named ExternalIndex, restricted
		/// to the media category, and uses only the first hit.
		/// </summary>
		public ThemedImage(IUmbracoContext context, GlobalStateService globalStateService, string permalink)
		{
            if (context == null || globalStateService == null)
                return;

            UmbracoContext = context;
            GlobalStateService = globalStateService;

            if (string.IsNullOrEmpty(permalink))
				return;

			if (!GlobalStateService.ExamineManager.TryGetIndex("ExternalIndex", out IIndex? index))
				return;

			ISearchResults searchResults = index.Searcher
			.CreateQuery("media", BooleanOperation.And)
			.Field("permalink", permalink)
			.Execute();

			if (!searchResults.Any())
				return;

			// The hit id must parse as an integer node id, which is then resolved from the
			// published media cache; a node missing from that cache leaves the object
			// uninitialized.
			if (!int.TryParse(searchResults.FirstOrDefault()?.Id, out int pixId))
				return;

			PublishedMediaContent = UmbracoContext.Media?.GetById(pixId);
			if (PublishedMediaContent == null)
				return;
			Initialized = ImportProperties();
		}

		/// <summary>
		/// The sections run in the order PublishedMediaContent, MediaWithCrops, Media, so if
		/// several sources were set a later one would overwrite earlier values. The method returns
		/// false on any exception in either section and true otherwise, including when there is no
		/// dark image.
		/// </summary>
		private bool ImportProperties()
		{
			if (UmbracoContext == null || GlobalStateService == null || (Media == null && MediaWithCrops == null && PublishedMediaContent == null))
				return false;

			// Main image
			try
			{
				if (PublishedMediaContent != null)
				{
					// The file property may hold cropper JSON or a plain path, so the cropper Src
					// is tried first and the raw string value second.
					OriginalSrcUrl = PublishedMediaContent.Value<ImageCropperValue?>("umbracoFile")?.Src ?? string.Empty;
					if (string.IsNullOrEmpty(OriginalSrcUrl))
						OriginalSrcUrl = PublishedMediaContent.SafeValue<string?>("umbracoFile", "");
					OriginalSrcUrl = OriginalSrcUrl.ProcessUrlScheme(GlobalStateService);
					WidthPixels = PublishedMediaContent.SafeValue<int>("umbracoWidth", 0);
					HeightPixels = PublishedMediaContent.SafeValue<int>("umbracoHeight", 0);
					AspectRatio = PublishedMediaContent.SafeValue<decimal>("aspectRatio", 0m);
					SizeBytes = PublishedMediaContent.SafeValue<long>("umbracoBytes", 0L);
					FileExtension = PublishedMediaContent.SafeValue<string?>("umbracoExtension", "");
					Description = PublishedMediaContent.SafeValue<string?>("description", "");
				}

				if (MediaWithCrops != null)
				{
					// The URL comes from the local crops' Src, while size and description come
					// from the underlying media content.
					ImageCropperValue = MediaWithCrops.LocalCrops;
					OriginalSrcUrl = (ImageCropperValue.Src ?? string.Empty).ProcessUrlScheme(GlobalStateService);
					WidthPixels = MediaWithCrops.Content.SafeValue<int>("umbracoWidth", 0);
					HeightPixels = MediaWithCrops.Content.SafeValue<int>("umbracoHeight", 0);
					AspectRatio = MediaWithCrops.Content.SafeValue<decimal>("aspectRatio", 0m);
					SizeBytes = MediaWithCrops.Content.SafeValue<long>("umbracoBytes", 0L);
					FileExtension = MediaWithCrops.Content.SafeValue<string?>("umbracoExtension", "");
					Description = MediaWithCrops.Content.SafeValue<string?>("description", "");
				}

				if (Media != null)
				{
					OriginalSrcUrl = (Media.GetUrl("umbracoFile", GlobalStateService.MediaUrlGeneratorCollection) ?? string.Empty).ProcessUrlScheme(GlobalStateService);
					if (Media.Properties.TryGetValue("umbracoWidth", out IProperty? widthProp))
						WidthPixels = (int)(widthProp.GetValue() ?? 0);
					if (Media.Properties.TryGetValue("umbracoHeight", out IProperty? heightProp))
						HeightPixels = (int)(heightProp.GetValue() ?? 0);
					if (Media.Properties.TryGetValue("aspectRatio", out IProperty? aspectProp))
						AspectRatio = (decimal)(aspectProp.GetValue() ?? 1.0m);
					if (Media.Properties.TryGetValue("umbracoBytes", out IProperty? bytesProp))
					{
						// Parsing through ToString accepts the byte count whatever type it was
						// stored as; an unparsable value leaves SizeBytes unchanged.
						if (long.TryParse(bytesProp.GetValue()?.ToString(), out long bytes))
							SizeBytes = bytes;
					}
					if (Media.Properties.TryGetValue("umbracoExtension", out IProperty? fileExtProp))
						FileExtension = fileExtProp.GetValue()?.ToString() ?? string.Empty;
					if (Media.Properties.TryGetValue("description", out IProperty? descProp))
						Description = descProp.GetValue()?.ToString() ?? string.Empty;
				}
			}
			catch
			{
				return false; // Invalid media structure
			}

			// Dark mode image
			try
			{
				if (PublishedMediaContent != null)
				{
					DarkModeImage.OriginalSrcUrl = PublishedMediaContent.Value<ImageCropperValue?>("darkModeImage")?.Src ?? string.Empty;
					if (string.IsNullOrEmpty(DarkModeImage.OriginalSrcUrl))
						DarkModeImage.OriginalSrcUrl = PublishedMediaContent.SafeValue<string?>("darkModeImage", "");
					DarkModeImage.OriginalSrcUrl = DarkModeImage.OriginalSrcUrl.ProcessUrlScheme(GlobalStateService);
					// A missing dark file is not a failure, because the main image is already
					// complete; the method returns true and HasDarkImage stays false.
					if (string.IsNullOrEmpty(DarkModeImage.OriginalSrcUrl))
						return true;
					DarkModeImage.WidthPixels = PublishedMediaContent.SafeValue<int>("darkModeWidth", 0);
					DarkModeImage.HeightPixels = PublishedMediaContent.SafeValue<int>("darkModeHeight", 0);
					DarkModeImage.AspectRatio = PublishedMediaContent.SafeValue<decimal>("darkModeAspectRatio", 0m);
					DarkModeImage.SizeBytes = PublishedMediaContent.SafeValue<long>("darkModeSize", 0L);
					DarkModeImage.FileExtension = PublishedMediaContent.SafeValue<string?>("darkModeType", "");
					HasDarkImage = true;
				}

				if (MediaWithCrops != null)
				{
					// The dark image is stored as raw cropper JSON. If it is not cropper JSON, the
					// raw source text itself is used as the URL.
					string darkModeImageJson = MediaWithCrops.GetProperty("darkModeImage")?.GetSourceValue()?.ToString() ?? string.Empty;
					ImageCropperValue? darkModeImageCropperValue = darkModeImageJson.Deserialize<ImageCropperValue>();
					string darkSrc = (darkModeImageCropperValue?.Src ?? string.Empty)[..];
					darkSrc = (darkModeImageCropperValue == null ? darkModeImageJson.ToString() ?? string.Empty : darkSrc).ProcessUrlScheme(GlobalStateService);
					// As in the branch above, an empty dark URL ends the import successfully
					// without setting HasDarkImage.
					if (string.IsNullOrEmpty(darkSrc))
						return true;
					DarkModeImage.OriginalSrcUrl = darkSrc;
					DarkModeImage.WidthPixels = MediaWithCrops.Content.SafeValue<int>("darkModeWidth", 0);
					DarkModeImage.HeightPixels = MediaWithCrops.Content.SafeValue<int>("darkModeHeight", 0);
					DarkModeImage.AspectRatio = MediaWithCrops.Content.SafeValue<decimal>("darkModeAspectRatio", 0m);
					DarkModeImage.SizeBytes = MediaWithCrops.Content.SafeValue<long>("darkModeSize", 0L);
					DarkModeImage.FileExtension = MediaWithCrops.Content.SafeValue<string?>("darkModeType", "");
					HasDarkImage = true;
				}
				else
				{
					// Media is read for the dark image only when MediaWithCrops is null, and a
					// null URL from the generators becomes an empty string.
					if (Media != null)
					{
						DarkModeImage.OriginalSrcUrl = (Media.GetUrl("darkModeImage", GlobalStateService.MediaUrlGeneratorCollection) ?? string.Empty).ProcessUrlScheme(GlobalStateService);
						if (Media.Properties.TryGetValue("darkModeWidth", out IProperty? widthProp))
							DarkModeImage.WidthPixels = (int)(widthProp.GetValue() ?? 0);
						if (Media.Properties.TryGetValue("darkModeHeight", out IProperty? heightProp))
							DarkModeImage.HeightPixels = (int)(heightProp.GetValue() ?? 0);
						if (Media.Properties.TryGetValue("darkModeAspectRatio", out IProperty? aspectProp))
							DarkModeImage.AspectRatio = (decimal)(aspectProp.GetValue() ?? 1.0m);
						if (Media.Properties.TryGetValue("darkModeSize", out IProperty? bytesProp))
						{
							if (long.TryParse(bytesProp.GetValue()?.ToString(), out long bytes))
								DarkModeImage.SizeBytes = bytes;
						}
						if (Media.Properties.TryGetValue("darkModeType", out IProperty? fileExtProp))
							DarkModeImage.FileExtension = fileExtProp.GetValue()?.ToString() ?? string.Empty;
						// This branch does not return early, so the dark size fields are still
						// copied when the URL is empty, and HasDarkImage depends on the URL alone.
						HasDarkImage = !string.IsNullOrEmpty(DarkModeImage.OriginalSrcUrl);
					}
				}
			}
			catch
			{
				return false; // Invalid media structure
			}

			return true;
		}

		public string GetLightThemeImageMarkup(ThemedImageSettings imageSettings)
		{
			return GetThemedImageMarkup(imageSettings, ImageRenderMode.Light);
		}

		public string GetDarkThemeImageMarkup(ThemedImageSettings imageSettings)
		{
			return GetThemedImageMarkup(imageSettings, ImageRenderMode.Dark);
		}

		/// <summary>
		/// In Dynamic mode both a light and a dark &lt;img&gt; are written when their sources
		/// differ, marked with the jalsanex-themed-image and dark-mode-image classes; with equal
		/// sources only a single image without those classes is written.
		/// </summary>
		public string GetThemedImageMarkup(ThemedImageSettings imageSettings)
		{
			return GetThemedImageMarkup(imageSettings, ImageRenderMode.Dynamic);
		}

		private string GetThemedImageMarkup(ThemedImageSettings imageSettings, ImageRenderMode renderMode)
		{
			if (UmbracoContext == null || GlobalStateService == null || !Initialized || (Media == null && MediaWithCrops == null && PublishedMediaContent == null))
				return string.Empty;

			// All builders come from the shared pool and go back in the finally block, so the
			// result has to be turned into a string before it is returned.
			StringBuilder markup = GlobalStateService.StringBuilderPool.Get();
			StringBuilder markupImgLight = GlobalStateService.StringBuilderPool.Get();
			StringBuilder activeSrcLight = GlobalStateService.StringBuilderPool.Get();
			StringBuilder activeSrcDark = GlobalStateService.StringBuilderPool.Get();
			string markupBefore = string.Empty;
			string markupAfter = string.Empty;

			try
			{
				// Define image Id
				string imageId = Guid.NewGuid().GuidToId();

				// Define click script
				string clickScript = imageSettings.ClickScript.WithShortCodes(UmbracoContext, GlobalStateService).Trim().TrimEnd(';') + "; ";
				clickScript = clickScript.ForAttribute();
				// For example, the script "go();;" becomes "go(); " and an empty script becomes ";
				// ". This line drops the onclick attribute when nothing but semicolons remains.
				clickScript = (string.IsNullOrEmpty(clickScript.Trim().TrimEnd(';')) ? string.Empty : " onclick=\"" + clickScript + "\"");

				// Define image source URLs
				if (!OriginalSrcUrl.InvariantEndsWith(".svg"))
				{
					// Only non-SVG sources get width and quality queries here; SVG URLs are
					// handled unchanged in the else branch below.
					string propertyAlias, formatSuffix;
					bool animatedFormat;

					// Light mode
					if (renderMode != ImageRenderMode.Dark)
					{
						// Without a crop alias or crop data, the width comes from
						// GetSafeImagePixelWidth. For example, 800 pixels at aspect 0.5 with
						// quality 80 gives "?width=400&quality=80".
						if (string.IsNullOrEmpty(imageSettings.CropAlias) || MediaWithCrops == null)
						{
							propertyAlias = "?width=" + GetSafeImagePixelWidth(AspectRatio, imageSettings.ImageWidthPixels).ToString() + "&quality=" + imageSettings.ImageQualityPct.ToString();
							activeSrcLight.Append(OriginalSrcUrl);
							activeSrcLight.Append(propertyAlias);
						}
						else
						{
							activeSrcLight.Append(MediaWithCrops.GetCropUrl(imageSettings.CropAlias));
						}
					}

					// Dark mode
					if (renderMode != ImageRenderMode.Light)
					{
						// With no dark file, the dark source repeats the light source exactly,
						// which later makes hasSources false in Dynamic mode.
						if (string.IsNullOrEmpty(DarkModeImage.OriginalSrcUrl))
						{
							if (string.IsNullOrEmpty(imageSettings.CropAlias) || MediaWithCrops == null)
							{
								propertyAlias = "?width=" + GetSafeImagePixelWidth(AspectRatio, imageSettings.ImageWidthPixels).ToString() + "&quality=" + imageSettings.ImageQualityPct.ToString();
								activeSrcDark.Append(OriginalSrcUrl);
								activeSrcDark.Append(propertyAlias);
							}
							else
							{
								activeSrcDark.Append(MediaWithCrops.GetCropUrl(imageSettings.CropAlias));
							}
						}
						else
						{
							if (string.IsNullOrEmpty(imageSettings.CropAlias) || MediaWithCrops == null)
							{
								propertyAlias = "?width=" + GetSafeImagePixelWidth(HasDarkImage ? DarkModeImage.AspectRatio : AspectRatio, imageSettings.ImageWidthPixels).ToString() + "&quality=" + imageSettings.ImageQualityPct.ToString();
								activeSrcDark.Append(DarkModeImage.OriginalSrcUrl);
								activeSrcDark.Append(propertyAlias);
							}
							else
							{
								// No crop data is read for the dark file, so the query string of
								// the light crop URL is appended to the dark URL, and the same
								// crop parameters apply to both files.
								string lightModeUrl = MediaWithCrops?.GetCropUrl(imageSettings.CropAlias) ?? string.Empty;
								propertyAlias = lightModeUrl.Contains('?') ? lightModeUrl.QueryString() : string.Empty;
								activeSrcDark.Append(DarkModeImage.OriginalSrcUrl + propertyAlias);
							}
						}
					}

				}
				else
				{
					// SVG URLs are used as stored, and the dark one falls back to the light URL
					// when there is no dark file.
					if (renderMode != ImageRenderMode.Dark)
						activeSrcLight.Append(OriginalSrcUrl);
					if (renderMode != ImageRenderMode.Light)
						activeSrcDark.Append(string.IsNullOrEmpty(DarkModeImage.OriginalSrcUrl) ? OriginalSrcUrl : DarkModeImage.OriginalSrcUrl);
				}

				// Define surrounding <a></a> markup if they want it, otherwise define the onclick script markup
				if (!string.IsNullOrEmpty(imageSettings.LinkUrl))
				{
					// When there is a link, the onclick goes on the anchor instead of the image,
					// and the title is expanded for short codes and encoded for the attribute.
					string safeLinkTitle = string.Empty;
					if (!string.IsNullOrEmpty(imageSettings.LinkTitle))
						safeLinkTitle = imageSettings.LinkTitle.WithShortCodes(UmbracoContext, GlobalStateService).ForAttribute();
					markupBefore = $"<a href=\"{imageSettings.LinkUrl}\" raw-url=\"{imageSettings.LinkUrl}\" class=\"{imageSettings.LinkCssClass}\" title=\"{safeLinkTitle}\" target=\"{imageSettings.LinkTarget}\"{clickScript}>";
					markupAfter = @"</a>";
				}

				// Append Format to the light/dark source urls
				if (!string.IsNullOrEmpty(imageSettings.Format))
				{
					// Format is added as one more query parameter, joined with '&' when a query
					// already exists and '?' otherwise; a source left empty, as the unused side in
					// Light or Dark mode, stays empty.
					if (activeSrcLight.Length > 0)
						activeSrcLight.Append($"{(activeSrcLight.Contains('?') ? '&' : '?')}format={imageSettings.Format}");
					if (activeSrcDark.Length > 0)
						activeSrcDark.Append($"{(activeSrcDark.Contains('?') ? '&' : '?')}format={imageSettings.Format}");
				}

				// Define <img> markup
				bool hasSources = !activeSrcLight.Equals(activeSrcDark);
				// hasSources compares the two builders' contents. Only Dynamic mode with differing
				// sources adds the jalsanex-themed-image class, which the dark copy below
				// rewrites, and Dark mode writes the dark source into this same tag.
				markupImgLight.Append($"<img id=\"{imageId}\" class=\"{((((renderMode == ImageRenderMode.Dynamic) & hasSources) ? "jalsanex-themed-image " : string.Empty) + imageSettings.ImageCssClass).Trim()}\" src=\"{((renderMode == ImageRenderMode.Dark) ? activeSrcDark : activeSrcLight)}\" alt=\"{imageSettings.ImageDescription.WithShortCodes(UmbracoContext, GlobalStateService).ForAttribute()}\"");
				markupImgLight.Append(string.IsNullOrEmpty(imageSettings.LinkUrl) ? clickScript : string.Empty);
				// A style attribute is written only when a size bound leaves its neutral value
				// (min above 0, max below 9999), or when the onclick sits on the image itself,
				// which then also gets a pointer cursor.
				if ((imageSettings.MinWidthRems > 0d) || (imageSettings.MaxWidthRems < 9999d) || (imageSettings.MinHeightRems > 0d) || (imageSettings.MaxHeightRems < 9999d) || (string.IsNullOrEmpty(imageSettings.LinkUrl) && !string.IsNullOrEmpty(clickScript)))
				{
					markupImgLight.Append(" style=\"");
					// Invariant "F2" keeps a '.' decimal point in CSS whatever the site culture,
					// with no group separator, so 12.5 becomes "12.50rem" and 1000 "1000.00rem".
					markupImgLight.Append(imageSettings.MinWidthRems > 0d ? $"min-width: {imageSettings.MinWidthRems.ToString("F2", CultureInfo.InvariantCulture)}rem; " : string.Empty);
					markupImgLight.Append(imageSettings.MaxWidthRems < 9999d ? $"max-width: {imageSettings.MaxWidthRems.ToString("F2", CultureInfo.InvariantCulture)}rem; " : string.Empty);
					markupImgLight.Append(imageSettings.MinHeightRems > 0d ? $"min-height: {imageSettings.MinHeightRems.ToString("F2", CultureInfo.InvariantCulture)}rem; " : string.Empty);
					markupImgLight.Append(imageSettings.MaxHeightRems < 9999d ? $"max-height: {imageSettings.MaxHeightRems.ToString("F2", CultureInfo.InvariantCulture)}rem; " : string.Empty);
					markupImgLight.Append(string.IsNullOrEmpty(imageSettings.LinkUrl) && !string.IsNullOrEmpty(clickScript) ? " cursor: pointer;" : string.Empty);
					markupImgLight.Append('"');
				}
				markupImgLight.Append(" />");

				// Add all defined <img> markup to the output markup
				markup.Append(markupBefore);
				markup.Append(markupImgLight);
				// The dark tag is a text copy of the light tag with the dark-mode-image class
				// added and each occurrence of the light source replaced by the dark one, so both
				// tags share all other attributes.
				if (renderMode == ImageRenderMode.Dynamic & hasSources)
				{
					StringBuilder markupImgDark = GlobalStateService.StringBuilderPool.Get();

					markupImgDark.Append(markupImgLight);
					markupImgDark.Replace("jalsanex-themed-image", "jalsanex-themed-image dark-mode-image");
					markupImgDark.Replace(activeSrcLight.ToString(), activeSrcDark.ToString());
					markup.Append(markupImgDark);

					// This builder is taken only inside the branch, so it is returned here; the
					// other four go back in the finally block.
					GlobalStateService.StringBuilderPool.Return(markupImgDark);
				}
				markup.Append(markupAfter);
				return markup.ToString();
			}
			finally
			{
				GlobalStateService.StringBuilderPool.Return(markupImgLight);
				GlobalStateService.StringBuilderPool.Return(markup);
				GlobalStateService.StringBuilderPool.Return(activeSrcLight);
				GlobalStateService.StringBuilderPool.Return(activeSrcDark);
			}
		}

		/// <summary>
		/// The scheme is http unless the current request's scheme starts with https; the domain
		/// comes from the HttpContextAccessor extension, and the joined prefix passes through
		/// ProcessUrlScheme like the image URLs.
		/// </summary>
		private string GetAbsolutePrefix()
		{
			string? safeDomain = GlobalStateService?.HttpContextAccessor.GetDomain();
			Microsoft.AspNetCore.Http.HttpRequest? httpRequest = GlobalStateService?.HttpContextAccessor.HttpContext?.Request;
			string urlProtocol = "http://";
			if (GlobalStateService == null)
				return urlProtocol + safeDomain;
			if (httpRequest != null && httpRequest.Scheme.StartsWith("https", StringComparison.OrdinalIgnoreCase))
				urlProtocol = "https://";
			return (urlProtocol + safeDomain).ProcessUrlScheme(GlobalStateService);
		}

		/// <summary>
		/// Returns the main image URL rebuilt by GetSafeUrl, by default at most 1920 pixels wide at
		/// quality 90, and prefixed with scheme and domain when absolute is set.
		/// </summary>
		public string GetImageUrl(int maxPixelSize = 1920, int qualityPct = 90, bool absolute = false, string format = "")
		{
			if (UmbracoContext == null || GlobalStateService == null || !Initialized || (Media == null && MediaWithCrops == null && PublishedMediaContent == null))
				return string.Empty;
			string safeUrl = GetSafeUrl(OriginalSrcUrl, AspectRatio, maxPixelSize, qualityPct, format);
			if (string.IsNullOrEmpty(safeUrl))
				return string.Empty;

			return (absolute ? GetAbsolutePrefix() : string.Empty) + safeUrl;
		}

		public string GetDarkImageUrl(int maxPixelSize = 1920, int qualityPct = 90, bool absolute = false, string format = "")
		{
			if (UmbracoContext == null || GlobalStateService == null || !Initialized || (Media == null && MediaWithCrops == null && PublishedMediaContent == null))
				return string.Empty;

			// Without a dark image the light URL is returned instead.
			if (!HasDarkImage)
				return GetImageUrl(maxPixelSize, qualityPct, absolute, format);

			string safeUrl = GetSafeUrl(DarkModeImage.OriginalSrcUrl, DarkModeImage.AspectRatio, maxPixelSize, qualityPct, format);
			if (string.IsNullOrEmpty(safeUrl))
				return string.Empty;

			return (absolute ? GetAbsolutePrefix() : string.Empty) + safeUrl;
		}

		/// <summary>
		/// Needs crop data, so it returns an empty string for images loaded from IMedia or by
		/// permalink, since those constructors never set MediaWithCrops.
		/// </summary>
		public string GetCroppedUrl(string cropAlias, bool absolute = false, string format = "")
		{
			if (UmbracoContext == null || GlobalStateService == null || !Initialized || MediaWithCrops == null)
				return string.Empty;
			string lightModeUrl = MediaWithCrops.GetCropUrl(cropAlias, absolute ? UrlMode.Absolute : UrlMode.Relative) ?? string.Empty;
			// An empty crop URL or an empty format returns the crop URL unchanged; otherwise
			// format is appended with '&' or '?' depending on whether a query already exists.
			if (string.IsNullOrEmpty(lightModeUrl) || string.IsNullOrEmpty(format))
				return lightModeUrl;
			return lightModeUrl + $"{(lightModeUrl.Contains('?') ? '&' : '?')}format={format}";
		}

		public string GetDarkCroppedUrl(string cropAlias, bool absolute = false, string format = "")
		{
			if (UmbracoContext == null || GlobalStateService == null || !Initialized || MediaWithCrops == null)
				return string.Empty;
			// The light crop URL is taken without format, so the query string copied onto the dark
			// file below carries no format, and format is added once at the end.
			string lightModeUrl = GetCroppedUrl(cropAlias, absolute);
			if (string.IsNullOrEmpty(DarkModeImage.OriginalSrcUrl))
				return GetCroppedUrl(cropAlias, absolute, format);
			string propertyAlias = (lightModeUrl.Contains('?') ? lightModeUrl.QueryString() : string.Empty);
			string darkModeUrl = (absolute ? GetAbsolutePrefix() : string.Empty) + DarkModeImage.OriginalSrcUrl + propertyAlias;
			if (string.IsNullOrEmpty(darkModeUrl) || string.IsNullOrEmpty(format))
				return darkModeUrl;
			return darkModeUrl + $"{(darkModeUrl.Contains('?') ? '&' : '?')}format={format}";
		}

		/// <summary>
		/// Drops any existing width, quality and format parameters, keeps the others in order, and
		/// appends a fresh width, quality and optional format. For example,
		/// "/media/a.jpg?rmode=crop&amp;width=50" with aspect 1, width 800, quality 80 and format
		/// webp gives "/media/a.jpg?rmode=crop&amp;width=800&amp;quality=80&amp;format=webp".
		/// </summary>
		public static string GetSafeUrl(string imageUrl, decimal aspectRatio = 1.0M, int pixelWidth = 0, int qualityPct = 90, string format = "")
		{
			if (string.IsNullOrEmpty(imageUrl))
				return string.Empty;

			imageUrl = imageUrl.TrimEnd('?').TrimEnd('&');
			int separatorPos = imageUrl.IndexOf('?');
			// A URL that starts with '?' has no path and yields an empty string, and SVG paths are
			// returned with no new parameters.
			if (separatorPos == 0)
				return string.Empty;
			string imageUrlBase = separatorPos > 0 ? imageUrl.Substring(0, imageUrl.IndexOf('?')) : imageUrl;
			if (imageUrlBase.InvariantEndsWith(".svg"))
				return imageUrl;

			string? propertyString = separatorPos > 0 && separatorPos < imageUrl.Length - 1 ? imageUrl[(imageUrl.IndexOf('?')+1)..] : string.Empty;
			StringBuilder propertyStringSafe = new StringBuilder();
			if (!string.IsNullOrEmpty(propertyString))
			{
				string[] properties = propertyString.Split('&', StringSplitOptions.RemoveEmptyEntries);
				foreach (string property in properties)
				{
					// Matching is by prefix, so any parameter whose name begins with width,
					// quality or format is removed.
					if (property.InvariantStartsWith("width") || property.InvariantStartsWith("quality") || property.InvariantStartsWith("format"))
						continue;
					if (propertyStringSafe.Length > 0)
						propertyStringSafe.Append('&');
					propertyStringSafe.Append(property);
				}
			}
			if (propertyStringSafe.Length > 0)
				propertyStringSafe.Append('&');
			propertyStringSafe.Append("width=" + GetSafeImagePixelWidth(aspectRatio, pixelWidth).ToString() + "&quality=" + qualityPct.ToString());
			if (!string.IsNullOrEmpty(format))
			{
				if (propertyStringSafe.Length > 0)
					propertyStringSafe.Append('&');
				propertyStringSafe.Append("format=" + format);
			}

			return $"{imageUrlBase}?{propertyStringSafe}";
		}

		/// <summary>
		/// Clamps the requested width to 16–1920 pixels and, for aspect ratios below 1, scales it
		/// by that ratio and truncates; a ratio of 0 or less counts as 1. For example, 3000 at 2.0
		/// gives 1920, 10 at 1.0 gives 16, and 1000 at 0.75 gives 750.
		/// </summary>
		public static int GetSafeImagePixelWidth(decimal aspectRatio, int maxPixelLength)
		{
			if (aspectRatio <= 0.0M)
				aspectRatio = 1.0M;
			if (maxPixelLength > 1920)
				maxPixelLength = 1920;
			if (maxPixelLength < 16)
				maxPixelLength = 16;
			if (aspectRatio >= 1.0M)
				return maxPixelLength;
			else
				return (int)((decimal)maxPixelLength * aspectRatio);
		}

		/// <summary>
		/// Returns the published value of the named property for the given culture and segment as
		/// text, or an empty string when the property lookup or its value is null.
		/// </summary>
		public static string GetMediaDarkModeImageSrc(IMedia? media, string darkModeImagePropertyAlias, string? culture = null, string? segment = null)
		{
			string result = string.Empty;
			if (media?.Properties[darkModeImagePropertyAlias] == null)
				return result;

			object? propertyValue = media.Properties[darkModeImagePropertyAlias]?.GetValue(culture, segment, published: true);
			if (propertyValue == null)
				return result;

			return propertyValue.ToString() ?? string.Empty;
		}

		/// <summary>
		/// Selects which sources GetThemedImageMarkup builds: Light only the light one, Dark only
		/// the dark one, Dynamic both.
		/// </summary>
		private enum ImageRenderMode
		{
			Light = 0,
			Dark = 1,
			Dynamic = 2
		}
	}
}
