/*
 * Registers two boolean toggle data types, Enabled and Disabled, through
 * UmbracoSchemaDataTypeHelpers.TryCreateToggleDataType. They share labels and editor services and
 * differ only in key, name and default value. The second is attempted only if the first returns
 * true.
 */
using System;
using Jalsanex.Helpers.Schema.Configurations;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;

namespace Jalsanex.Helpers.Schema;

public static class UmbracoSchemaToggles
{
    public static bool CreateUpdate(GlobalStateService globalStateService)
    {
        var isSuccessful = true;
        #region Toggle: Boolean "Enabled?"

        // Default is true, and ShowLabels displays Enabled or Disabled next to the switch.
        if (isSuccessful)
        {
            // Create our custom boolean toggle data type
            isSuccessful = UmbracoSchemaDataTypeHelpers.TryCreateToggleDataType(
                globalStateService.DataTypeService,
                new ToggleDataTypeConfig
                {
                    Key = Identifiers.ToggleEnabled[0],
                    EditorName = Identifiers.ToggleEnabled.Name,
                    Default = true,
                    ShowLabels = true,
                    LabelOn = "Enabled",
                    LabelOff = "Disabled",
                    PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                    ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
                }
            );
        }

        #endregion

        #region Toggle: Boolean "Disabled?"

        // This uses the same labels as the toggle above but a Default of false, the only setting
        // other than key and name that differs.
        if (isSuccessful)
        {
            // Create our custom boolean toggle data type
            isSuccessful = UmbracoSchemaDataTypeHelpers.TryCreateToggleDataType(
                globalStateService.DataTypeService,
                new ToggleDataTypeConfig
                {
                    Key = Identifiers.ToggleDisabled[0],
                    EditorName = Identifiers.ToggleDisabled.Name,
                    Default = false,
                    ShowLabels = true,
                    LabelOn = "Enabled",
                    LabelOff = "Disabled",
                    PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                    ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
                }
            );
        }

        #endregion

        // False if either toggle call failed; a failed first call means the second was never
        // attempted.
        return isSuccessful;
    }
}
