/*
 * Creates or updates eight list-view data types through
 * UmbracoSchemaDataTypeHelpers.TryCreateListViewDataType. Each is built from a
 * ListViewDataTypeConfig holding its key and name from Identifiers, a page size, the columns to
 * show, a sort field and a tab name. The calls are chained on a single bool, so each runs only if
 * all earlier ones succeeded, and the method returns that bool. Only the themed image folder view
 * is created for media. Its columns name the light-mode metric aliases of the ThemedImage media
 * type, whose folder type points its ListView at the key used here, so those aliases must be kept
 * in step.
 */
using Jalsanex.Helpers.Schema.Configurations;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Services;

namespace Jalsanex.Helpers.Schema;

public static class UmbracoSchemaListViews
{
    public static bool CreateUpdate(
        GlobalStateService globalStateService)
    {
        var result = true;

        // Form submissions show 100 rows per page, twice the 50 used by every other view here. The
        // completed column reads the property with that alias on the listed items, so IsSystem is
        // false. updateDate is flagged IsSystem, marking it as a built-in field rather than a
        // property of the item's type.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateListViewDataType(globalStateService.DataTypeService, new ListViewDataTypeConfig
            {
                Key = Identifiers.ListViewJalsanexForm[0],
                EditorName = Identifiers.ListViewJalsanexForm.Name,
                PageSize = 100,
                IncludeProperties =
                [
                    new ListViewProperty { Alias = "completed", Header = "Completed", IsSystem = false },
                    new ListViewProperty { Alias = "updateDate", Header = "Last Edited", IsSystem = true }
                ],
                OrderBy = "Name",
                TabName = "Submissions",
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            }, isMedia: false);

        // The forms view adds a submissionCount column, read from the property with that alias on
        // each listed form, beside the built-in last-edited date.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateListViewDataType(globalStateService.DataTypeService, new ListViewDataTypeConfig
            {
                Key = Identifiers.ListViewJalsanexForms[0],
                EditorName = Identifiers.ListViewJalsanexForms.Name,
                PageSize = 50,
                IncludeProperties =
                [
                    new ListViewProperty { Alias = "submissionCount", Header = "Submissions", IsSystem = false },
                    new ListViewProperty { Alias = "updateDate", Header = "Last Edited", IsSystem = true }
                ],
                OrderBy = "Name",
                TabName = "Forms",
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            }, isMedia: false);

        // Menus, shared blocks, short codes and both category views share one layout: only the
        // last-edited system column, 50 per page, sorted by name. They differ only in key, name
        // and tab name.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateListViewDataType(globalStateService.DataTypeService, new ListViewDataTypeConfig
            {
                Key = Identifiers.ListViewJalsanexMenus[0],
                EditorName = Identifiers.ListViewJalsanexMenus.Name,
                PageSize = 50,
                IncludeProperties =
                [
                    new ListViewProperty { Alias = "updateDate", Header = "Last Edited", IsSystem = true }
                ],
                OrderBy = "Name",
                TabName = "Menus",
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            }, isMedia: false);

        // Same layout as the menus view. A change to the common columns has to be repeated in each
        // of these copies.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateListViewDataType(globalStateService.DataTypeService, new ListViewDataTypeConfig
            {
                Key = Identifiers.ListViewJalsanexSharedBlocks[0],
                EditorName = Identifiers.ListViewJalsanexSharedBlocks.Name,
                PageSize = 50,
                IncludeProperties =
                [
                    new ListViewProperty { Alias = "updateDate", Header = "Last Edited", IsSystem = true }
                ],
                OrderBy = "Name",
                TabName = "Blocks",
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            }, isMedia: false);

        // The short code view keeps the shared layout. The themed image folder view that follows
        // differs in both its columns and its isMedia flag.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateListViewDataType(globalStateService.DataTypeService, new ListViewDataTypeConfig
            {
                Key = Identifiers.ListViewJalsanexShortCodes[0],
                EditorName = Identifiers.ListViewJalsanexShortCodes.Name,
                PageSize = 50,
                IncludeProperties =
                [
                    new ListViewProperty { Alias = "updateDate", Header = "Last Edited", IsSystem = true }
                ],
                OrderBy = "Name",
                TabName = "ShortCodes",
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            }, isMedia: false);

        // Unlike the other list views, this one is for media (the themed image folder), so isMedia is true.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateListViewDataType(globalStateService.DataTypeService, new ListViewDataTypeConfig
            {
                Key = Identifiers.ListViewJalsanexThemedImageFolder[0],
                EditorName = Identifiers.ListViewJalsanexThemedImageFolder.Name,
                PageSize = 50,
                IncludeProperties =
                [
                    new ListViewProperty { Alias = "umbracoExtension", Header = "Type", IsSystem = false },
                    new ListViewProperty { Alias = "umbracoWidth", Header = "Width", IsSystem = false },
                    new ListViewProperty { Alias = "umbracoHeight", Header = "Height", IsSystem = false },
                    new ListViewProperty { Alias = "aspectRatio", Header = "Aspect Ratio", IsSystem = false },
                    new ListViewProperty { Alias = "umbracoBytes", Header = "Size", IsSystem = false }
                ],
                OrderBy = "Name",
                TabName = "ThemedImages",
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            }, isMedia: true);

        // The categories view takes its key and name from Identifiers.ListViewJalsanexCategories
        // and its tab name from the literal passed here.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateListViewDataType(globalStateService.DataTypeService, new ListViewDataTypeConfig
            {
                Key = Identifiers.ListViewJalsanexCategories[0],
                EditorName = Identifiers.ListViewJalsanexCategories.Name,
                PageSize = 50,
                IncludeProperties =
                [
                    new ListViewProperty { Alias = "updateDate", Header = "Last Edited", IsSystem = true }
                ],
                OrderBy = "Name",
                TabName = "Groups",
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            }, isMedia: false);

        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateListViewDataType(globalStateService.DataTypeService, new ListViewDataTypeConfig
            {
                Key = Identifiers.ListViewJalsanexCategoryGroup[0],
                EditorName = Identifiers.ListViewJalsanexCategoryGroup.Name,
                PageSize = 50,
                IncludeProperties =
                [
                    new ListViewProperty { Alias = "updateDate", Header = "Last Edited", IsSystem = true }
                ],
                OrderBy = "Name",
                TabName = "Categories",
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            }, isMedia: false);

        // True only when all eight calls returned true. A failure part way through leaves the
        // earlier list views created and the later ones never attempted.
        return result;
    }
}
