/*
 * Registers two numeric data types in sequence through
 * UmbracoSchemaDataTypeHelpers.TryCreateNumericDataType, each with a fixed key, name, range and
 * step. The second is attempted only if the first returns true. These configs take the service
 * provider from GlobalStateService rather than the property editor collection.
 */
using Jalsanex.Helpers.Schema.Configurations;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Runtime;
using Umbraco.Cms.Core.Semver;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Serialization;

namespace Jalsanex.Helpers.Schema;

public static class UmbracoSchemaNumerics
{
    public static bool CreateUpdate(GlobalStateService globalStateService)
    {
        var isSuccessful = true;

        #region Numeric: 1,6

        if (isSuccessful)
        {
            // A range of 1 to 6 in steps of 1 gives six whole values.
            isSuccessful = UmbracoSchemaDataTypeHelpers.TryCreateNumericDataType(
                globalStateService.DataTypeService,
                new NumericDataTypeConfig
                {
                    Key = Identifiers.Numeric16[0],
                    EditorName = Identifiers.Numeric16.Name,
                    ServiceProvider = globalStateService.ServiceProvider,
                    Minimum = 1,
                    Maximum = 6,
                    StepSize = 1,
                    ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
                }
            );
        }

        #endregion

        #region Numeric: 1,512000000 Step 1024

        if (isSuccessful)
        {
            // The upper bound of 512,000,000 is exactly 500,000 steps of 1024, and the minimum is
            // 1, not 0.
            isSuccessful = UmbracoSchemaDataTypeHelpers.TryCreateNumericDataType(
                globalStateService.DataTypeService,
                new NumericDataTypeConfig
                {
                    Key = Identifiers.NumericFileSizeBytes[0],
                    EditorName = Identifiers.NumericFileSizeBytes.Name,
                    ServiceProvider = globalStateService.ServiceProvider,
                    Minimum = 1,
                    Maximum = 512000000,
                    StepSize = 1024,
                    ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
                }
            );
        }

        #endregion

        // False if either call failed; a failed first call means the second was never attempted.
        return isSuccessful;
    }
}
