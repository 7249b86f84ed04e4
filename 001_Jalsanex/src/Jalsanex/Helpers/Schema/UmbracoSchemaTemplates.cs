/*
 * Creates two templates in order, the Jalsanex page template and the XML sitemap page template,
 * through UmbracoSchemaTemplateHelpers.TryCreateTemplate, using aliases and names from
 * Identifiers.
 */
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;

namespace Jalsanex.Helpers.Schema;
public static class UmbracoSchemaTemplates
{
    public static bool CreateUpdate(GlobalStateService globalStateService)
    {
        var isSuccessful = true;

        if (isSuccessful)
        {
            isSuccessful = UmbracoSchemaTemplateHelpers.TryCreateTemplate(
                globalStateService,
                Identifiers.JalsanexPageTemplate.Alias,
                Identifiers.JalsanexPageTemplate.Name
            );
        }

        if (isSuccessful)
        {
            // Runs only if the first template call returned true, and this call's result is what
            // the method returns.
            isSuccessful = UmbracoSchemaTemplateHelpers.TryCreateTemplate(
                globalStateService,
                Identifiers.XmlSiteMapPageTemplate.Alias,
                Identifiers.XmlSiteMapPageTemplate.Name
            );
        }

        return isSuccessful;
    }
}
