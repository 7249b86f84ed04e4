/*
 * Registers three radio button list data types, for code location, environment and redirect type.
 * Each has a fixed list of option strings and is passed to
 * UmbracoSchemaDataTypeHelpers.TryCreateRadioListDataType along with GlobalStateService's editor
 * collection and serializer. A shared success flag makes the calls run in order and stop at the
 * first false, which CreateUpdate then returns.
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

public static class UmbracoSchemaRadioButtonLists
{
    public static bool CreateUpdate(GlobalStateService globalStateService)
    {
        // Starts true so the first list is attempted, and each later list needs every earlier call
        // to have returned true.
        var isSuccessful = true;

        #region RadioButtonList: Code Location

        if (isSuccessful)
        {
            // Three placement options, given as literal text that includes the angle brackets and
            // spaces exactly as written.
            isSuccessful = UmbracoSchemaDataTypeHelpers.TryCreateRadioListDataType(
                globalStateService.DataTypeService,
                new RadioListDataTypeConfig
                {
                    Key = Identifiers.RadioListCodeLocation[0],
                    EditorName = Identifiers.RadioListCodeLocation.Name,
                    ValueList =
                    [
                        "Before </head>",
                        "After <body>",
                        "Before </body>"
                    ],
                    PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                    ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
                }
            );
        }

        #endregion

        #region RadioButtonList: Environment

        if (isSuccessful)
        {
            // Five options, with All listed before the named environments; the helper receives
            // them in this order.
            isSuccessful = UmbracoSchemaDataTypeHelpers.TryCreateRadioListDataType(
                globalStateService.DataTypeService,
                new RadioListDataTypeConfig
                {
                    Key = Identifiers.RadioListEnvironment[0],
                    EditorName = Identifiers.RadioListEnvironment.Name,
                    ValueList =
                    [
                        "All",
                        "Development",
                        "QA",
                        "Staging",
                        "Production"
                    ],
                    PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                    ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
                }
            );
        }

        #endregion

        #region RadioButtonList: Redirect Type

        if (isSuccessful)
        {
            // The two options are the HTTP redirect status codes 301 and 302, written as strings.
            isSuccessful = UmbracoSchemaDataTypeHelpers.TryCreateRadioListDataType(
                globalStateService.DataTypeService,
                new RadioListDataTypeConfig
                {
                    Key = Identifiers.RadioListRedirectType[0],
                    EditorName = Identifiers.RadioListRedirectType.Name,
                    ValueList =
                    [
                        "301",
                        "302"
                    ],
                    PropertyEditorCollection = globalStateService.PropertyEditorCollection,
                    ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
                }
            );
        }

        #endregion

        // False means a list failed and any lists after it were not attempted.
        return isSuccessful;
    }
}
