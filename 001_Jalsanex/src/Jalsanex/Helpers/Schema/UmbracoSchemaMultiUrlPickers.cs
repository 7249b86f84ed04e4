/*
 * Registers one multi URL picker data type, keyed and named from
 * Identifiers.MultiUrlSingleExternal, through
 * UmbracoSchemaDataTypeHelpers.TryCreateMultiUrlPickerDataType. GlobalStateService supplies the
 * editor collection and serializer.
 */
using System;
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

public static class UmbracoSchemaMultiUrlPickers
{
    public static bool CreateUpdate(GlobalStateService globalStateService)
    {
        var isSuccessful = true;

        // Create Single Pick, External Multi URL Picker DataType
        if (isSuccessful)
        {
            // No picker settings beyond key, name and the editor services are set here. The
            // helper's boolean result is returned as is.
            isSuccessful = UmbracoSchemaDataTypeHelpers.TryCreateMultiUrlPickerDataType(
                globalStateService.DataTypeService,
                new MultiUrlPickerDataTypeConfig
                {
                    Key = Identifiers.MultiUrlSingleExternal[0],
                    EditorName = Identifiers.MultiUrlSingleExternal.Name,
                    PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                    ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
                }
            );
        }

        return isSuccessful;
    }
}
