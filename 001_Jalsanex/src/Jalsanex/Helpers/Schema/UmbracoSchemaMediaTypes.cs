/*
 * Builds two media types through the MediaTypeBase wrapper. The first is a themed image holding a
 * required light-mode image and an optional dark-mode image, each with read-only metric labels.
 * The second is a folder type that can hold themed images and further folders of its own kind.
 * CreateUpdate builds the image type first and the folder only if that succeeded, and the folder's
 * allowed children name the image type's key and alias. Each builder returns false when the
 * wrapper reports IsValid false or when anything throws, because its catch swallows every
 * exception.
 */
using System;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Models.Schema;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema;

public static class UmbracoSchemaMediaTypes
{
    public static bool CreateUpdate(
        GlobalStateService globalStateService)
    {
        var result = true;

        if (result)
            result = TryCreateThemedImageMediaType(globalStateService.MediaTypeService, globalStateService.DataTypeService);

        // The folder is attempted only when the themed image type returned true.
        if (result)
            result = TryCreateThemedImageFolderMediaType(globalStateService.MediaTypeService);

        return result;
    }

    /// <summary>
    /// Extension method on IMediaTypeService, though CreateUpdate calls it in plain static form.
    /// Identifiers.ThemedImage[0] keys the type itself, and slots 1 to 14 key its fourteen
    /// properties.
    /// </summary>
    private static bool TryCreateThemedImageMediaType(
        this IMediaTypeService mediaTypeService,
        IDataTypeService dataTypeService)
    {
        try
        {
            var contentType = new MediaTypeBase(new MediaTypeDto
            {
                MediaTypeService = mediaTypeService,
                Key = Identifiers.ThemedImage[0],
                Name = Identifiers.ThemedImage.Name,
                Alias = Identifiers.ThemedImage.Alias,
                Description = "Image with dark mode support",
                Icon = "icon-picture"
            });

            // An invalid wrapper returns false before any tab or property is added and before
            // Save.
            if (!contentType.IsValid)
                return false;

            // The groups below name their tab by the part before the slash, so lightMode/image and
            // lightMode/metrics belong to this tab. For that reason the tab is added before the
            // properties that use it.
            contentType.AddContentTab("lightMode", "Light Mode");
            // umbracoFile is Umbraco's standard media file alias and the only Mandatory field
            // here, so a themed image needs a light-mode image to be saved. The cropper's data
            // type is resolved through dataTypeService.
            contentType.AddImageCropperPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[1],
                Mandatory = true,
                GroupAlias = "lightMode/image",
                GroupName = "Image",
                Alias = "umbracoFile",
                Name = "Image",
                Description = "Image used for normal or light themes"
            }, dataTypeService);

            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[2],
                PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                ValueStorageType = ValueStorageType.Nvarchar,
                GroupAlias = "lightMode/image",
                GroupName = "Image",
                Alias = "description",
                Name = "Description",
                Description = "Used for \"alt\" text, captions, and mouse hovers"
            });

            // Permalink uses slot 14 although it is the third property added, so each slot stays
            // tied to one property rather than to its position. The highest slot used in this
            // method is 14.
            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[14],
                PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                ValueStorageType = ValueStorageType.Nvarchar,
                GroupAlias = "lightMode/image",
                GroupName = "Image",
                Alias = "permalink",
                Name = "Permalink",
                Description = "Used to access the image with a permalink of \"/themedimage/{permalink}/light|dark\""
            });

            // Each metric field pairs the Umbraco.Label editor with a label data type fetched by
            // identifier and a matching storage type. The integer label uses Integer storage, the
            // decimal label uses Decimal and the long-string label uses Ntext.
            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[3],
                PropertyEditorAlias = "Umbraco.Label",
                DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.LabelInteger),
                ValueStorageType = ValueStorageType.Integer,
                GroupAlias = "lightMode/metrics",
                GroupName = "Metrics",
                Alias = "umbracoWidth",
                Name = "Width",
                Description = "in pixels"
            });

            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[4],
                PropertyEditorAlias = "Umbraco.Label",
                DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.LabelInteger),
                ValueStorageType = ValueStorageType.Integer,
                GroupAlias = "lightMode/metrics",
                GroupName = "Metrics",
                Alias = "umbracoHeight",
                Name = "Height",
                Description = "in pixels"
            });

            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[5],
                PropertyEditorAlias = "Umbraco.Label",
                DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.LabelDecimal),
                ValueStorageType = ValueStorageType.Decimal,
                GroupAlias = "lightMode/metrics",
                GroupName = "Metrics",
                Alias = "aspectRatio",
                Name = "Aspect Ratio",
                Description = ""
            });

            // Byte size uses the big-integer label with Integer storage, and so does darkModeSize
            // below.
            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[6],
                PropertyEditorAlias = "Umbraco.Label",
                DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.LabelBigInteger),
                ValueStorageType = ValueStorageType.Integer,
                GroupAlias = "lightMode/metrics",
                GroupName = "Metrics",
                Alias = "umbracoBytes",
                Name = "Size",
                Description = "in bytes"
            });

            // umbracoExtension, umbracoWidth, umbracoHeight, umbracoBytes and aspectRatio are the
            // aliases the themed image folder list view shows as columns. Renaming any of them
            // means changing that list view too.
            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[7],
                PropertyEditorAlias = "Umbraco.Label",
                DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.LabelLongString),
                ValueStorageType = ValueStorageType.Ntext,
                GroupAlias = "lightMode/metrics",
                GroupName = "Metrics",
                Alias = "umbracoExtension",
                Name = "Type",
                Description = ""
            });

            // The dark-mode tab mirrors the light-mode tab. Its fields use darkMode-prefixed
            // aliases instead of the umbraco ones, so each side's values sit in separate
            // properties.
            contentType.AddContentTab("darkMode", "Dark Mode");
            // Mandatory is not set, so the dark-mode image is optional while the light-mode image
            // is required.
            contentType.AddImageCropperPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[8],
                GroupAlias = "darkMode/image",
                GroupName = "Image",
                Alias = "darkModeImage",
                Name = "Dark Mode Image",
                Description = "Image used for dark themes"
            }, dataTypeService);

            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[9],
                PropertyEditorAlias = "Umbraco.Label",
                DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.LabelInteger),
                ValueStorageType = ValueStorageType.Integer,
                GroupAlias = "darkMode/metrics",
                GroupName = "Metrics",
                Alias = "darkModeWidth",
                Name = "Width",
                Description = "in pixels"
            });

            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[10],
                PropertyEditorAlias = "Umbraco.Label",
                DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.LabelInteger),
                ValueStorageType = ValueStorageType.Integer,
                GroupAlias = "darkMode/metrics",
                GroupName = "Metrics",
                Alias = "darkModeHeight",
                Name = "Height",
                Description = "in pixels"
            });

            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[11],
                PropertyEditorAlias = "Umbraco.Label",
                DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.LabelDecimal),
                ValueStorageType = ValueStorageType.Decimal,
                GroupAlias = "darkMode/metrics",
                GroupName = "Metrics",
                Alias = "darkModeAspectRatio",
                Name = "Aspect Ratio",
                Description = ""
            });

            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[12],
                PropertyEditorAlias = "Umbraco.Label",
                DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.LabelBigInteger),
                ValueStorageType = ValueStorageType.Integer,
                GroupAlias = "darkMode/metrics",
                GroupName = "Metrics",
                Alias = "darkModeSize",
                Name = "Size",
                Description = "in bytes"
            });

            contentType.AddPropertyType(new PropertyTypeDto
            {
                Key = Identifiers.ThemedImage[13],
                PropertyEditorAlias = "Umbraco.Label",
                DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.LabelLongString),
                ValueStorageType = ValueStorageType.Ntext,
                GroupAlias = "darkMode/metrics",
                GroupName = "Metrics",
                Alias = "darkModeType",
                Name = "Type",
                Description = ""
            });

            // Save is called once, after both tabs and all fourteen properties are added. An
            // exception from Save or from any earlier step lands in the catch, and the method
            // returns false.
            contentType.Save();

            return true;
        }
        catch
        {
            // ignored
        }

        // Reached only through the catch. The exception is discarded, and this false is the only
        // sign of failure.
        return false;
    }

    /// <summary>
    /// Creates the folder type in two saves: first without allowed children, then rebuilt under the
    /// same key with the allowed list.
    /// </summary>
    private static bool TryCreateThemedImageFolderMediaType(
        this IMediaTypeService mediaTypeService)
    {
        try
        {
            var contentType = new MediaTypeBase(new MediaTypeDto
            {
                MediaTypeService = mediaTypeService,
                Key = Identifiers.ThemedImageFolder[0],
                Name = Identifiers.ThemedImageFolder.Name,
                Alias = Identifiers.ThemedImageFolder.Alias,
                ListView = Identifiers.ListViewJalsanexThemedImageFolder[0],
                Description = "Media folder just for themed images",
                Icon = "icon-folder"
            });

            if (!contentType.IsValid)
                return false;

            // This first save stores the folder type with its list view but no allowed children.
            // If a later step throws, this saved type remains and the method still returns false.
            contentType.Save();

            // ContentTypeSort entries identify an allowed child by both alias and key. SortOrder 0
            // places themed images ahead of the folder type at 1.
            var themedImage = new ContentTypeSort
            {
                Alias = Identifiers.ThemedImage.Alias,
                SortOrder = 0,
                Key = Identifiers.ThemedImage[0]
            };
            // The folder allows itself as a child, so themed image folders can be nested. This
            // entry names the key saved just above.
            ContentTypeSort themedImageFolder = new()
            {
                Alias = Identifiers.ThemedImageFolder.Alias,
                SortOrder = 1,
                Key = Identifiers.ThemedImageFolder[0]
            };

            // The second wrapper repeats every field of the first and adds AllowedContentTypes.
            // Any later change to the first wrapper's fields has to be copied here too.
            contentType = new MediaTypeBase(new MediaTypeDto
            {
                MediaTypeService = mediaTypeService,
                Key = Identifiers.ThemedImageFolder[0],
                Name = Identifiers.ThemedImageFolder.Name,
                Alias = Identifiers.ThemedImageFolder.Alias,
                ListView = Identifiers.ListViewJalsanexThemedImageFolder[0],
                AllowedContentTypes =
                [
                    themedImage,
                    themedImageFolder
                ],
                Description = "Media folder just for themed images",
                Icon = "icon-folder"
            });
            contentType.Save();

            // True only after both saves have completed without an exception.
            return true;
        }
        catch
        {
            // ignored
        }

        return false;
    }
}
