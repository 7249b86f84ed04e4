/*
 * Creates one data type for a button that calls the utility controller's clear-caches endpoint. It
 * also sets a status URL for the same endpoint, and both URLs carry the configured API key.
 */
using Jalsanex.Helpers.Schema.Configurations;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Services;

namespace Jalsanex.Helpers.Schema;

public static class UmbracoSchemaMakeRestCall
{
    public static bool CreateUpdate(
        GlobalStateService globalStateService)
    {
        // Uri.EscapeDataString percent-encodes reserved characters, so an & or = in the key stays
        // inside the key= value instead of starting a new query parameter.
        var result = true;
        // The key is baked into the URLs, so it is the UtilityController's key when the schema is installed.
        var key = Uri.EscapeDataString(Controllers.UtilityController.ConfiguredApikey(globalStateService.Configuration));

        // The same escaped key ends both the action URL and the status URL. In the status URL, the
        // endpoint parameter names the clearcaches action.
        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateMakeRestCallDataType(globalStateService.DataTypeService, new MakeRestCallDataTypeConfig
            {
                Key = Identifiers.MakeRestCallClearCaches[0],
                EditorName = Identifiers.MakeRestCallClearCaches.Name,
                RestUrl = "/umbraco/api/utility/clearcaches/?key=" + key,
                StatusRestUrl = "/umbraco/api/utility/status/?endpoint=clearcaches&key=" + key,
                AbortRestUrl = "",
                ButtonText = "Clear Caches",
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            });

        return result;
    }
}
