/*
 * Creates or updates four media picker data types through
 * UmbracoSchemaDataTypeHelpers.TryCreateMediaPickerDataType: a folder picker, a multiple-image
 * picker, a single-image picker and a social-sharing picker. Each is described by a
 * MediaPickerDataTypeConfig holding the key and name from Identifiers, an allowed-type filter,
 * focal point and crop settings, and the editor collection and serializer shared through
 * GlobalStateService. The calls are chained on one bool and stop at the first false, which is then
 * returned.
 */
using Jalsanex.Helpers.Schema.Configurations;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core.PropertyEditors;

namespace Jalsanex.Helpers.Schema;

/// <summary>
/// Creates the media picker data types. Filters name media type aliases, so the JalsanexThemedImage
/// types must keep those aliases.
/// </summary>
public static class UmbracoSchemaMediaPickers
{
    public static bool CreateUpdate(
        GlobalStateService globalStateService)
    {
        var result = true;

        // Folder picker: the filter admits plain Umbraco folders and themed image folders. Focal
        // points are off and no crops are defined, since folders hold no image of their own.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateMediaPickerDataType(globalStateService.DataTypeService, new MediaPickerDataTypeConfig
            {
                Key = Identifiers.MediaPickerFolder[0],
                EditorName = Identifiers.MediaPickerFolder.Name,
                Filter = "Folder,JalsanexThemedImageFolder",
                EnableLocalFocalPoint = false,
                IgnoreUserStartNodes = false,
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            });

        // Multiple picker: ValidationLimit with Min 0 and Max null sets no upper count and accepts
        // an empty selection. wideLogo at 960x480 is 2:1 and tallLogo at 480x960 is 1:2.
        // squareLogo is 512 square, the icon crops are squares of 16, 32 and 48, and touchIcon is
        // 180 square. The same crop list is repeated in the single picker, so a change must be
        // made in both.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateMediaPickerDataType(globalStateService.DataTypeService, new MediaPickerDataTypeConfig
            {
                Key = Identifiers.MediaPickerMultiple[0],
                EditorName = Identifiers.MediaPickerMultiple.Name,
                Filter = "JalsanexThemedImage,umbracoMediaVectorGraphics",
                Multiple = true,
                ValidationLimit = new MediaPicker3Configuration.NumberRange
                {
                    Min = 0,
                    Max = null,
                },
                EnableLocalFocalPoint = true,
                Crops =
                [
                    new MediaPicker3Configuration.CropConfiguration { Alias = "wideLogo", Width = 960, Height = 480 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "squareLogo", Width = 512, Height = 512 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "tallLogo", Width = 480, Height = 960 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "icon16", Width = 16, Height = 16 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "icon32", Width = 32, Height = 32 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "icon48", Width = 48, Height = 48 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "touchIcon", Width = 180, Height = 180 }
                ],
                IgnoreUserStartNodes = false,
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            });

        // Single picker: it uses the same filter and crops as the multiple picker, but Multiple
        // and ValidationLimit are not set, so both take whatever MediaPickerDataTypeConfig
        // defaults to.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateMediaPickerDataType(globalStateService.DataTypeService, new MediaPickerDataTypeConfig
            {
                Key = Identifiers.MediaPickerSingle[0],
                EditorName = Identifiers.MediaPickerSingle.Name,
                Filter = "JalsanexThemedImage,umbracoMediaVectorGraphics",
                EnableLocalFocalPoint = true,
                Crops =
                [
                    new MediaPicker3Configuration.CropConfiguration { Alias = "wideLogo", Width = 960, Height = 480 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "squareLogo", Width = 512, Height = 512 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "tallLogo", Width = 480, Height = 960 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "icon16", Width = 16, Height = 16 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "icon32", Width = 32, Height = 32 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "icon48", Width = 48, Height = 48 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "touchIcon", Width = 180, Height = 180 }
                ],
                IgnoreUserStartNodes = false,
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            });

        // Social sharing picker: the socialSharing crop is 1200x628, about 1.91:1, and the
        // thumbnail crop is 600x400, exactly 3:2. Only these two crops are offered, both with
        // local focal points enabled.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateMediaPickerDataType(globalStateService.DataTypeService, new MediaPickerDataTypeConfig
            {
                Key = Identifiers.MediaPickerSocialSharing[0],
                EditorName = Identifiers.MediaPickerSocialSharing.Name,
                Filter = "JalsanexThemedImage,umbracoMediaVectorGraphics",
                EnableLocalFocalPoint = true,
                Crops =
                [
                    new MediaPicker3Configuration.CropConfiguration { Alias = "socialSharing", Width = 1200, Height = 628 },
                    new MediaPicker3Configuration.CropConfiguration { Alias = "thumbnail", Width = 600, Height = 400 }
                ],
                IgnoreUserStartNodes = false,
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            });

        // False means one call failed. Pickers created before that call stay in place, and later
        // ones are not attempted.
        return result;
    }
}
