/*
 * Brings the icons of known document types and media types in line with two alias-to-icon tables.
 * ApplyIconMappings looks up each alias through the content type and media type services held by
 * GlobalStateService. It writes the icon only where it differs and saves the type under the super
 * user key. A failed save logs an error and ends the run with false at once, while an alias with
 * no matching type only logs a warning. Because matching icons are skipped, running it again after
 * a full success makes no further saves.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Serilog;

namespace Jalsanex.Helpers.Schema.Icons;

/// <summary>
/// Several aliases share one icon, which is allowed because only the keys must differ. The
/// collection initializers call Add, so a repeated alias would throw when the class is first used.
/// </summary>
public static class IconMappings
{
    // Document Type Icon Mappings (DocType Alias -> Icon)
    private static readonly Dictionary<string, string> DocTypeIconMappings = new()
    {
        // Settings & Configuration
        { Identifiers.SiteAccessKey.Alias, "icon-key" },
        { Identifiers.InjectableCode.Alias, "icon-binarycode" },

        // Core Settings
        { Identifiers.BlockSettings.Alias, "icon-equalizer" },
        { Identifiers.SharedBlockBlock.Alias, "icon-shipping" },

        // Page Settings
        { Identifiers.PageAdvancedSettings.Alias, "icon-equalizer" },
        { Identifiers.PageProperties.Alias, "icon-document" },
        { Identifiers.PageSocialSharing.Alias, "icon-share" },

        // Special Pages
        { Identifiers.XmlSiteMap.Alias, "icon-code" },
        { Identifiers.PageNotFound.Alias, "icon-alert" },
        { Identifiers.HomePage.Alias, "icon-home" },

        // Forms
        { Identifiers.FormSelectItem.Alias, "icon-circle-dotted-active" },
        { Identifiers.FormCheckBoxField.Alias, "icon-checkbox" },
        { Identifiers.FormFileUploadField.Alias, "icon-page-up" },
        { Identifiers.FormHiddenField.Alias, "icon-checkbox-dotted" },
        { Identifiers.FormMemberNameField.Alias, "icon-vcard" },
        { Identifiers.FormRadioField.Alias, "icon-circle-dotted" },
        { Identifiers.FormSelectField.Alias, "icon-list" },
        { Identifiers.FormTextField.Alias, "icon-autofill" },
        { Identifiers.FormSubmission.Alias, "icon-notepad" },
        { Identifiers.Form.Alias, "icon-notepad" },

        // Menus
        { Identifiers.Menu.Alias, "icon-list" },
        { Identifiers.MenuItem.Alias, "icon-circle-dotted-active" },

        // Social
        { Identifiers.Email.Alias, "icon-inbox" },
        { Identifiers.MailingAddress.Alias, "icon-mailbox" },
        { Identifiers.SocialNetwork.Alias, "icon-share" },
        { Identifiers.Telephone.Alias, "icon-phone" },

        // Redirects
        { Identifiers.PathRedirect.Alias, "icon-forking" },
        { Identifiers.DomainRedirect.Alias, "icon-globe" },

        // Content Pickers
        { Identifiers.SharedBlock.Alias, "icon-shipping" },
        { Identifiers.Category.Alias, "icon-tag" },
        { Identifiers.CategoryGroup.Alias, "icon-tags" },
        { Identifiers.ShortCode.Alias, "icon-brackets" },

        // Containers
        { Identifiers.Forms.Alias, "icon-notepad" },
        { Identifiers.Menus.Alias, "icon-list" },
        { Identifiers.Organization.Alias, "icon-company" },
        { Identifiers.PlatformSettings.Alias, "icon-settings" },
        { Identifiers.SharedBlocks.Alias, "icon-box-alt" },
        { Identifiers.ShortCodes.Alias, "icon-book" },
        { Identifiers.Categories.Alias, "icon-tags" },
        { Identifiers.Settings.Alias, "icon-settings" }
    };

    // Media Type Icon Mappings (MediaType Alias -> Icon)
    public static readonly Dictionary<string, string> MediaIconMappings = new()
    {
        { Identifiers.ThemedImageFolder.Alias, "icon-folder" }
    };

    // Main method to apply both doctype and media type icon mappings
    public static async Task<bool> ApplyIconMappings(GlobalStateService globalStateService)
    {
        // Apply document type icon mappings
        foreach (var mapping in DocTypeIconMappings)
        {
            // Lookup is by alias. A null result means no such type exists, which goes to the
            // warning branch below rather than failing the run.
            var docType = globalStateService.ContentTypeService.Get(mapping.Key);
            // Skipping types whose icon already matches avoids a save for every type on every run.
            if (docType is not null && docType.Icon != mapping.Value)
            {
                docType.Icon = mapping.Value;
                // The change is saved under the built-in super user key rather than a current
                // user.
                var result = await globalStateService.ContentTypeService.UpdateAsync(docType, Umbraco.Cms.Core.Constants.Security.SuperUserKey);
                if (!result.Success)
                {
                    Log.Error("Failed to update icon for DocType {DocTypeAlias}: {ErrorMessage}", mapping.Key, result.Exception?.Message);
                    // Returning here leaves later mappings unapplied, including all media types,
                    // while icons saved earlier in this run stay saved.
                    return false;
                }
            }
            else if (docType is null)
            {
                Log.Warning("DocType {DocTypeAlias} not found", mapping.Key);
            }
        }

        // Apply media type icon mappings
        foreach (var mapping in MediaIconMappings)
        {
            // Media types follow the same check-then-save rule as document types and are reached
            // only if every document type save succeeded.
            var mediaType = globalStateService.MediaTypeService.Get(mapping.Key);
            if (mediaType is not null && mediaType.Icon != mapping.Value)
            {
                mediaType.Icon = mapping.Value;
                var result = await globalStateService.MediaTypeService.UpdateAsync(mediaType, Umbraco.Cms.Core.Constants.Security.SuperUserKey);
                if (!result.Success)
                {
                    Log.Error("Failed to update icon for MediaType {MediaTypeAlias}: {ErrorMessage}", mapping.Key, result.Exception?.Message);
                    return false;
                }
            }
            else if (mediaType is null)
            {
                Log.Warning("MediaType {MediaTypeAlias} not found", mapping.Key);
            }
        }

        // True means every attempted save succeeded; aliases that were not found do not make it
        // false.
        return true;
    }
}
