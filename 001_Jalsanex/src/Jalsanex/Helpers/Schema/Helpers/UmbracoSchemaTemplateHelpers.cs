/*
 * Finds and creates Umbraco templates. GetTemplateAsync tries the key first, then the alias, and
 * swallows errors from either lookup, so it yields null rather than throwing. TryCreateTemplate
 * returns true when a template with the alias already exists. Otherwise it builds one from the
 * matching view file and saves it, logging and returning false on failure.
 */
using Serilog;
using Jalsanex.Extensions;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Helpers;

public static class UmbracoSchemaTemplateHelpers
{
    public static async Task<ITemplate> GetTemplateAsync(this ITemplateService templateService, string alias, Guid? key)
    {
        ITemplate result = null;

        try
        {
            if (key.HasValue)
            {
                if (key != Guid.Empty)
                {
                    result = await templateService.GetAsync(key.Value);
                }
            }
        }
        catch
        {
            // do nothing
        }

        // The alias is tried only when the key was missing, was empty, found nothing or threw.
        try
        {
            if (result is null)
            {
                if (!string.IsNullOrEmpty(alias))
                {
                    result = await templateService.GetAsync(alias);
                }
            }
        }
        catch
        {
            // do nothing
        }

        return result;
    }

    public static bool TryCreateTemplate(this GlobalStateService globalStateService, string alias, string name)
    {
        // This call blocks on the async lookup and sits outside the try, so an exception here
        // reaches the caller.
        ITemplate template = globalStateService.TemplateService.GetAsync(alias).Result;

        if (template is not null)
        {
            return true;
        }

        try
        {
            template = new Template(globalStateService.ShortStringHelper, name, alias);
            // The content is read from Views/{alias}.cshtml under the content root; for example,
            // alias "home" reads Views/home.cshtml. A missing file throws and ends in the catch
            // below.
            template.Content = System.IO.File.ReadAllText(Path.Combine(globalStateService.WebHostEnvironment.ContentRootPath, "Views", alias + ".cshtml"));
            var attempt = globalStateService.TemplateService.CreateAsync(template, Constants.Security.SuperUserKey).GetAwaiter().GetResult();
            if (!attempt.Success)
            {
                Log.Error($"Template {alias} could not be created: {attempt.Status}");
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            Log.Error(ex.Message);
            return false;
        }
    }
}
