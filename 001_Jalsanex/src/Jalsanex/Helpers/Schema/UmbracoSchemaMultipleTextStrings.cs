using System.Linq;
using Jalsanex.Helpers.Schema.Configurations;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;

namespace Jalsanex.Helpers.Schema;

/// <summary>
/// Creates the categories repeatable text string data type.
/// </summary>
public static class UmbracoSchemaMultipleTextStrings
{
    public static bool CreateUpdate(GlobalStateService globalStateService)
    {
        var editor = globalStateService.PropertyEditorCollection
            .FirstOrDefault(p => p.Alias == "Umbraco.MultipleTextstring");

        // Without the core editor registered there is nothing to build the data type from, so the
        // method fails.
        if (editor is null)
        {
            return false;
        }

        try
        {
            // A later run, such as a retried install, reuses the data type it created before.
            if (globalStateService.DataTypeService.GetAsync(Identifiers.CategoriesMultipleTextStrings[0]).GetAwaiter().GetResult() != null)
            {
                return true;
            }

            // Parent id -1 places the data type at the root.
            var dataType = new DataType(editor, globalStateService.ConfigurationEditorJsonSerializer, -1)
            {
                Key = Identifiers.CategoriesMultipleTextStrings[0],
                Name = Identifiers.CategoriesMultipleTextStrings.Name
            };

            // The task is awaited, so a failure inside CreateAsync reaches this catch, and the
            // operation result decides the return value.
            return globalStateService.DataTypeService.CreateAsync(dataType, Umbraco.Cms.Core.Constants.Security.SuperUserKey)
                .GetAwaiter().GetResult().Success;
        }
        catch
        {
            return false;
        }
    }
}
