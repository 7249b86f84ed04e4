/*
 * Registers four label data types (long string, integer, big integer and decimal) through
 * UmbracoSchemaDataTypeHelpers.TryCreateLabelDataType. Each one takes its key and editor name from
 * an Identifiers entry and its value type from Umbraco's ValueTypes. The calls are chained on one
 * bool: each runs only while every earlier call has returned true, and the method returns that
 * bool. The themed image media type looks these data types up by the same identifiers for its
 * read-only metric fields.
 */
using Jalsanex.Helpers.Schema.Configurations;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core.PropertyEditors;

namespace Jalsanex.Helpers.Schema;

public static class UmbracoSchemaLabels
{
    public static bool CreateUpdate(
        GlobalStateService globalStateService)
    {
        // Starting at true means the first call always runs. Once any call returns false, the
        // remaining guards skip their calls and false is returned.
        var result = true;

        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateLabelDataType(globalStateService.DataTypeService, new LabelDataTypeConfig
            {
                Key = Identifiers.LabelLongString[0],
                EditorName = Identifiers.LabelLongString.Name,
                ValueType = ValueTypes.Text,
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            });

        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateLabelDataType(globalStateService.DataTypeService, new LabelDataTypeConfig
            {
                Key = Identifiers.LabelInteger[0],
                EditorName = Identifiers.LabelInteger.Name,
                ValueType = ValueTypes.Integer,
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            });

        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateLabelDataType(globalStateService.DataTypeService, new LabelDataTypeConfig
            {
                Key = Identifiers.LabelBigInteger[0],
                EditorName = Identifiers.LabelBigInteger.Name,
                ValueType = ValueTypes.Bigint,
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            });

        if (result)
            result = UmbracoSchemaDataTypeHelpers.TryCreateLabelDataType(globalStateService.DataTypeService, new LabelDataTypeConfig
            {
                Key = Identifiers.LabelDecimal[0],
                EditorName = Identifiers.LabelDecimal.Name,
                ValueType = ValueTypes.Decimal,
                PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            });

        // True only when all four calls succeeded. A false does not say which call failed, and
        // this method does not undo data types created by the calls before it.
        return result;
    }
}
