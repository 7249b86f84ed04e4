/*
 * Registers three multi-node tree picker data types, for forms, shared blocks and menus, through
 * UmbracoSchemaDataTypeHelpers.TryCreateMntpDataType. Each block builds an MntpDataTypeConfig with
 * a key and name from Identifiers, a document type alias filter and a dynamic root. It also passes
 * the editor collection and JSON serializer held by GlobalStateService. The blocks run in order
 * and share one success flag, so a failure skips every block after it and CreateUpdate returns
 * false.
 */
using Jalsanex.Helpers.Schema.Configurations;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;
using Umbraco.Extensions;

namespace Jalsanex.Helpers.Schema;

public static class UmbracoSchemaMntps
{
    public static bool CreateUpdate(GlobalStateService globalStateService)
    {
        // Starts true so the first block runs, and each later block runs only if every earlier
        // helper call returned true. For example, if the Form picker fails, the Shared Block and
        // Menu pickers are never attempted.
        var isSuccessful = true;

        #region MNTP: Form

        if (isSuccessful)
        {
            var dataTypeService = globalStateService.DataTypeService;

            // The picker's start node is resolved from the site origin through two query steps:
            // first the nearest Settings node, then the nearest Forms node. Filter restricts
            // selectable items to the jalsanexForm alias.
            var mntpItemConfig = new MntpDataTypeConfig
            {
                Key = Identifiers.MntpForm[0],
                EditorName = Identifiers.MntpForm.Name,
                Filter = "jalsanexForm",
                TreeSource = new MultiNodePickerConfigurationTreeSource
                {
                    ObjectType = "content",
                    DynamicRoot = new DynamicRoot
                    {
                        OriginAlias = "Site",
                        QuerySteps =
                        [
                            new QueryStep
                            {
                                // Step order matters, because the second step searches from the
                                // Settings node found by the first step, not from the site.
                                Alias = "NearestDescendantOrSelf",
                                AnyOfDocTypeKeys = [Identifiers.Settings[0]]
                            },
                            new QueryStep
                            {
                                Alias = "NearestDescendantOrSelf",
                                AnyOfDocTypeKeys = [Identifiers.Forms[0]]
                            }
                        ]
                    }
                },
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            };

            // The helper's result replaces the flag, so a false here stops the two blocks below.
            isSuccessful = UmbracoSchemaDataTypeHelpers.TryCreateMntpDataType(
                dataTypeService,
                mntpItemConfig
            );
        }

        #endregion

        #region MNTP: Shared Block

        if (isSuccessful)
        {
            var dataTypeService = globalStateService.DataTypeService;

            // This has the same shape as the Form picker. Only the key, name, filter alias and the
            // document type of the final step differ.
            var mntpItemConfig = new MntpDataTypeConfig
            {
                Key = Identifiers.MntpSharedBlock[0],
                EditorName = Identifiers.MntpSharedBlock.Name,
                Filter = "jalsanexSharedBlockItem",
                TreeSource = new MultiNodePickerConfigurationTreeSource()
                {
                    ObjectType = "content",
                    DynamicRoot = new DynamicRoot
                    {
                        OriginAlias = "Site",
                        QuerySteps =
                        [
                            new QueryStep
                            {
                                Alias = "NearestDescendantOrSelf",
                                AnyOfDocTypeKeys = [Identifiers.Settings[0]]
                            },
                            new QueryStep
                            {
                                Alias = "NearestDescendantOrSelf",
                                AnyOfDocTypeKeys = [Identifiers.SharedBlocks[0]]
                            }
                        ]
                    }
                },
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            };

            // A false here skips the Menu block.
            isSuccessful = UmbracoSchemaDataTypeHelpers.TryCreateMntpDataType(
                dataTypeService,
                mntpItemConfig
            );
        }

        #endregion

        #region MNTP: Menu

        if (isSuccessful)
        {
            var dataTypeService = globalStateService.DataTypeService;

            // The Menu picker resolves its start through Settings and then Menus, and it allows
            // only jalsanexMenu items.
            var mntpItemConfig = new MntpDataTypeConfig
            {
                Key = Identifiers.MntpMenu[0],
                EditorName = Identifiers.MntpMenu.Name,
                Filter = "jalsanexMenu",
                TreeSource = new MultiNodePickerConfigurationTreeSource
                {
                    ObjectType = "content",
                    DynamicRoot = new DynamicRoot
                    {
                        OriginAlias = "Site",
                        QuerySteps =
                        [
                            new QueryStep
                            {
                                Alias = "NearestDescendantOrSelf",
                                AnyOfDocTypeKeys = [Identifiers.Settings[0]]
                            },
                            new QueryStep
                            {
                                Alias = "NearestDescendantOrSelf",
                                AnyOfDocTypeKeys = [Identifiers.Menus[0]]
                            }
                        ]
                    }
                },
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            };

            isSuccessful = UmbracoSchemaDataTypeHelpers.TryCreateMntpDataType(
                dataTypeService,
                mntpItemConfig
            );
        }

        #endregion

        // False if any helper call failed, in which case the blocks after that call were not
        // attempted.
        return isSuccessful;
    }
}
