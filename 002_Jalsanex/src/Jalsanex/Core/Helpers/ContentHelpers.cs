/*
 * Extension helpers over the Umbraco back-office content API, working on editable IContent rather
 * than published content. They build names made unique by the content key and load the version
 * treated as current. They read property values with a default on failure, including edited values
 * that are not yet published. They also read and write media picker values as JSON, creating or
 * reusing an Image media item; the last two helpers work together because the writer reads the
 * existing picker value first.
 */
using System;
using System.IO;
using System.Linq;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;

namespace Jalsanex.Core.Helpers {
	public static class ContentHelpers {
		/// <summary>
		/// desiredName wins over content.Name, and with neither the bare key GUID is returned. The
		/// text is cut to 128 characters, trimmed and suffixed, e.g. "Spring Sale" becomes "Spring
		/// Sale - &lt;key&gt;". Cutting before the suffix keeps the GUID whole.
		/// </summary>
		public static string MakeUniqueUmbracoName(this IContent content, string desiredName) {
			string returnVal = content.Key.ToString();
			if(content.Name.HasValue()) {
				returnVal = content.Name ?? string.Empty;
				if(returnVal.Length > 128) {
					returnVal = returnVal.Left(128) ?? string.Empty;
				}
				returnVal = returnVal.Trim();
				returnVal = returnVal + " - " + content.Key.ToString();
			}
			if(desiredName.HasValue()) {
				returnVal = desiredName;
				if(returnVal.Length > 128) {
					returnVal = returnVal.Left(128) ?? string.Empty;
				}
				returnVal = returnVal.Trim();
				returnVal = returnVal + " - " + content.Key.ToString();
			}
			return returnVal;
		}

		/// <summary>
		/// Loads the node, then takes the first id from GetVersionIds with a limit of one. If that
		/// id differs from the loaded VersionId, the node is reloaded as that version. First()
		/// throws if no version id comes back.
		/// </summary>
		public static IContent GetCurrentById(this IContentService contentService, int documentId) {
			IContent content = contentService.GetById(documentId);
			int versionId = contentService.GetVersionIds(content.Id, 1).First();
			if(versionId != content.VersionId) {
				return contentService.GetVersion(versionId);
			} else {
				return content;
			}
		}
		public static IContent GetCurrentById(this IContentService contentService, Guid key) {
			IContent content = contentService.GetById(key);
			int versionId = contentService.GetVersionIds(content.Id, 1).First();
			if(versionId != content.VersionId) {
				return contentService.GetVersion(versionId);
			} else {
				return content;
			}
		}

		/// <summary>
		/// Never throws: a null node, a missing alias, a null value or any exception from GetValue
		/// all give defaultValue. The value is read twice, once to test it for null and once to
		/// return it.
		/// </summary>
		public static T SafeValue<T>(this IContent contentNode, string propertyAlias, T defaultValue = default, string? culture = null, string? segment = null, bool published = true) {
			try {
				if(contentNode != null) {
					if(contentNode.HasProperty(propertyAlias)) {
						if(contentNode.GetValue<T>(propertyAlias, culture, segment, published) != null) {
							return contentNode.GetValue<T>(propertyAlias, culture, segment, published);
						} else {
							return defaultValue;
						}
					} else {
						return defaultValue;
					}
				} else {
					return defaultValue;
				}
			} catch {
				return defaultValue;
			}
		}
		public static string SafeValue(this IContent contentNode, string propertyAlias, string defaultValue = "", string? culture = null, string? segment = null, bool published = true) {
			// The `??` covers a null defaultValue passed through the generic overload.
			return SafeValue<string>(contentNode, propertyAlias, defaultValue, culture, segment, published) ?? defaultValue;
		}

		/// <summary>
		/// Walks every stored value of the property (across culture and segment entries), so the
		/// last non-null EditedValue wins. Strings go through ToString, GuidUdi is parsed from the
		/// text as a Uri, and any other T uses Convert.ChangeType, which throws for unconvertible
		/// values.
		/// </summary>
		public static T GetEditedValue<T>(this IContent content, string propertyName, T defaultValue = default) {
			T returnValue = defaultValue;
			if(content != null) {
				if(propertyName.HasValue()) {
					if(content.Properties[propertyName] != null) {
						if(content.Properties[propertyName].Values != null) {
							foreach(Umbraco.Cms.Core.Models.IPropertyValue value in content.Properties[propertyName].Values) {
								if(value != null) {
									if(value.EditedValue != null) {
										if(typeof(T) == typeof(string)) {
											returnValue = (T)Convert.ChangeType(value.EditedValue.ToString(), typeof(T));
										} else if(typeof(T) == typeof(Umbraco.Cms.Core.GuidUdi)) {
											returnValue = (T)(object)new Umbraco.Cms.Core.GuidUdi(new Uri(value.EditedValue.ToString() ?? string.Empty));
										} else {
											returnValue = (T)Convert.ChangeType(value.EditedValue, typeof(T));
										}
									}
								}
							}
						}
					}
				}
			}
			return returnValue;
		}

		public static IMedia? GetMediaPickerItem(this IContent content, IStateService stateService, string alias) {
			IMedia? returnValue = default;
			string? mediaVal = content?.GetValue<string>(alias, published: false);
			if(mediaVal != null && mediaVal.HasValue() && !mediaVal.StartsWith("umb://")) {
				var jsonSettings = new Newtonsoft.Json.JsonSerializerSettings {
					NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
				};
				var mediaModel = Newtonsoft.Json.JsonConvert.DeserializeObject<J2N.Collections.Generic.List<J2N.Collections.Generic.Dictionary<string, object>>>(mediaVal, jsonSettings);
				if(mediaModel != null && mediaModel.Any()) {
					// Only the first picker entry is used. Its "mediaKey" must be present and be a
					// valid GUID, or the lookup throws.
					returnValue = stateService.MediaService.GetById(Guid.Parse(mediaModel.First()["mediaKey"].ToString() ?? string.Empty));

				}
			}
			return returnValue;
		}

		/// <summary>
		/// Any failure is swallowed, and by then the picker value may already be cleared. The
		/// content itself is not saved here, so callers must save it for the new picker value to
		/// persist.
		/// </summary>
		public static void AddUpdateMediaPickerImage(this IContent content, IStateService stateService, string alias, byte[] bytes, string fileExtension = ".jpg", int folderId = -1) {

			using(MemoryStream ms = new MemoryStream(bytes)) {
				if(content != null) {
					try {

						IMedia? existingImage = content.GetMediaPickerItem(stateService, alias);
						if(existingImage != null) {
							// An existing media item is reused: its file and the picker value are
							// cleared first, and the file is then replaced. Otherwise a new
							// "Image" media item named after the content is created under
							// folderId.
							existingImage.SetValue("umbracoFile", null);
							content.SetValue(alias, null);
						} else {
							existingImage = stateService.MediaService.CreateMediaWithIdentity(content.Name, folderId, "Image");
						}

						// The file name is "<content key>-<slugged alias>.<ext>", and TrimStart
						// lets both ".jpg" and "jpg" give one dot.
						existingImage.SetValue(stateService.MediaFileManager, stateService.MediaUrlGeneratorCollection, stateService.ShortStringHelper, stateService.ContentTypeBaseServiceProvider, "umbracoFile", content.Key.ToString() + "-" + alias.MakeSlug("") + "." + fileExtension.TrimStart('.'), ms);
						stateService.MediaService.Save(existingImage);

						J2N.Collections.Generic.List<J2N.Collections.Generic.Dictionary<string, string>> mediaPickerVal = new J2N.Collections.Generic.List<J2N.Collections.Generic.Dictionary<string, string>>();
						// Writes a one-entry picker list with a fresh entry key, the media key,
						// and null crops and focal point, the same shape GetMediaPickerItem reads
						// back.
						mediaPickerVal.Add(new J2N.Collections.Generic.Dictionary<string, string>() {
							{"key", Guid.NewGuid().ToString() },
							{"mediaKey", existingImage.Key.ToString() },
							{"crops", null! },
							{"focalPoint", null! },
						});

						string mediaValue = Newtonsoft.Json.JsonConvert.SerializeObject(mediaPickerVal);
						content.SetValue(alias, mediaValue);

						return;
					} catch {
						return;
					}
				}
			}
		}
	}
}
