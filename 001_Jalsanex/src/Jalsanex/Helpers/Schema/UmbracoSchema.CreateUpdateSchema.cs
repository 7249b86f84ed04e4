/*
 * Brings the Umbraco database schema for Jalsanex up to the version held in SchemaVersion, driven
 * by the build number stored in the first row of the jalsanex_settings table. On a fresh install
 * it seeds that row with -1. It then builds everything in dependency order: data types, media,
 * block lists, document types, list views, templates and root content nodes. On an older build it
 * runs a chain of version steps, each moving a local version counter forward so later steps can
 * run in the same pass. Every step runs only while the shared success flag is still true, so the
 * first failure skips all later steps. Only a fully successful run writes SchemaVersion back to
 * the settings row, so a failed run is retried from the same stored build next time.
 */
using Asp.Versioning;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using Jalsanex.Extensions;
using Jalsanex.Helpers.Schema.Icons;
using Jalsanex.Models.Schema;
using Jalsanex.Services;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Infrastructure.Scoping;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Cms.Core.Services.Navigation;
using Umbraco.Extensions;

namespace Jalsanex.Helpers.Schema;

public static partial class UmbracoSchema
{
    /// <summary>
    /// Creates or updates the Umbraco schema to the latest version.
    /// </summary>
    /// <param name="globalStateService">The global state service.</param>
    /// <param name="testing">Flag indicating if method is being used to test.</param>
    /// <returns>True if successful; otherwise, false.</returns>
    public static bool CreateUpdateSchema(GlobalStateService globalStateService, bool testing = false)
    {
        // Acts as a gate for every step below: each step runs only while this is true, and the
        // first false result turns every later step into a no-op.
        var success = true;
        // These defaults stand when testing is true, because the database read below is skipped:
        // the run is then treated as a fresh install with no upgrade.
        var isFirstTime = true;
        var showMessage = true;
        var isUpgrade = false;

        // In testing mode no connection check, settings read or settings write happens, and only
        // the in-memory schema steps run.
        if (!testing)
        {
            //-----------------------------------------------------------------------
            // Make sure we can connect to the database
            //-----------------------------------------------------------------------

            if (string.IsNullOrEmpty(globalStateService.Configuration.GetSection("ConnectionStrings").GetValue<string>("umbracoDbDSN")))
            {
                Serilog.Log.Error("Jalsanex => Could not get database connection string");
                // Returning here happens before any scope is opened, so no settings row is read or
                // created.
                return false;
            }

            //-----------------------------------------------------------------------
            // Find out the current schema version to see what we need to do
            //-----------------------------------------------------------------------

            using (var scope = globalStateService.ScopeProvider.CreateScope(autoComplete: false))
            {
                // This reads only the first row of jalsanex_settings. A missing or empty table
                // means the schema has never been installed.
                var jalsanexSettings = scope.Database.Fetch<JalsanexSettingsTable>("select * from jalsanex_settings");
                // The build comes from the first returned row; any further rows are ignored here
                // and when the build is written back at the end.
                if (jalsanexSettings != null && jalsanexSettings.Count > 0)
                    globalStateService.SchemaVersion = jalsanexSettings[0].Build;
                else
                {
                    // No schema; this is the first time installing, so setup for that
                    scope.Database.Insert(new JalsanexSettingsTable
                    {
                        Id = 0, // Default row is 0
                        Build = -1 // -1 will cause the method to run all steps
                    });

                    // The -1 build is the marker for "never installed". It drives showMessage
                    // below and so selects the full installation path.
                    globalStateService.SchemaVersion = -1;
                }

                // The scope commits now, so the seeded row survives even if a later step fails. A
                // failed first install leaves Build at -1, and the next start runs the full
                // installation again.
                scope.Complete();

                // Example: a stored build of -1 gives showMessage true, isFirstTime true and
                // isUpgrade false. A stored build of 16000 that is below SchemaVersion gives
                // showMessage false, isFirstTime true and isUpgrade true. A build equal to
                // SchemaVersion leaves both isFirstTime and isUpgrade false.
                showMessage = globalStateService.SchemaVersion == -1;
                isFirstTime = globalStateService.SchemaVersion < SchemaVersion;
                isUpgrade = !showMessage && globalStateService.SchemaVersion < SchemaVersion;
            }
        }

        // A stored build at or above SchemaVersion means there is nothing to do, and the method
        // reports success without touching the schema.
        if (!isUpgrade && !isFirstTime) return success;

        if (isFirstTime && showMessage)
            Serilog.Log.Information($"Jalsanex => First time installation...");

        // isFirstTime is also true for upgrades, because it only compares the stored build with
        // SchemaVersion. The upgrade log therefore needs both flags to be set.
        if (isFirstTime && isUpgrade)
            Serilog.Log.Information("Jalsanex => Update schema from {0} to {1}", globalStateService.SchemaVersion, SchemaVersion);

        // Because isUpgrade is true whenever a non-fresh build is below SchemaVersion, this block
        // runs only for a fresh install (build -1) or in testing mode. The order of the calls
        // matters: each group needs the Umbraco objects created by the groups above it.
        if (isFirstTime && !isUpgrade)
        {
            //-------------------------------------------------------------------
            // Data Types
            //-------------------------------------------------------------------

            if (success) success = UmbracoSchemaDropdowns.CreateUpdate(globalStateService);
            if (success) success = UmbracoSchemaLabels.CreateUpdate(globalStateService);
            if (success) success = UmbracoSchemaMakeRestCall.CreateUpdate(globalStateService);
            if (success) success = UmbracoSchemaMultiUrlPickers.CreateUpdate(globalStateService);
            if (success) success = UmbracoSchemaNumerics.CreateUpdate(globalStateService);
            if (success) success = UmbracoSchemaRadioButtonLists.CreateUpdate(globalStateService);
            if (success) success = UmbracoSchemaToggles.CreateUpdate(globalStateService);
            if (success) success = UmbracoSchemaMultipleTextStrings.CreateUpdate(globalStateService);

            //-------------------------------------------------------------------
            // Media
            //-------------------------------------------------------------------

            if (success) success = UmbracoSchemaMediaTypes.CreateUpdate(globalStateService);
            // Media pickers are created after the media types they can select.
            if (success) success = UmbracoSchemaMediaPickers.CreateUpdate(globalStateService);

            //-------------------------------------------------------------------
            // Data Types require Media
            //-------------------------------------------------------------------

            if (success) success = UmbracoSchemaMntps.CreateUpdate(globalStateService);

            //-------------------------------------------------------------------
            // BlockLists require Data Types and Media
            //-------------------------------------------------------------------

            if (success) success = UmbracoSchemaBlockLists.CreateUpdate(globalStateService);

            //-------------------------------------------------------------------
            // Document Types that require all Data Types
            //-------------------------------------------------------------------

            if (success) success = CreateSiteAccessKeyDocType(globalStateService.ContentTypeService);
            if (success) success = CreateInjectableCodeDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateBlockSettingsDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateSharedBlockBlockDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreatePageAdvancedSettingsDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreatePagePropertiesDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreatePageSocialSharingDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateSelectItemDocType(globalStateService.ContentTypeService);
            if (success) success = CreateFormCheckboxFieldDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateFormFileUploadFieldDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateFormHiddenFieldDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateFormMemberNameFieldDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateFormRadioFieldDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateFormSelectFieldDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateFormTextFieldDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateFormSubmissionDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateFormDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateMenuDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateMenuItemDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateEmailDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateMailingAddressDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateSocialNetworkDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateTelephoneDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreatePathRedirectDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateDomainRedirectDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateSharedBlockDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateShortCodeDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateCategoryDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateCategoryGroupDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);

            //-------------------------------------------------------------------
            // Document Types that require content for them set as allowed children
            //-------------------------------------------------------------------

            if (success) success = CreateFormsDocType(globalStateService.ContentTypeService);
            if (success) success = CreateMenusDocType(globalStateService.ContentTypeService);
            if (success) success = CreateOrganizationDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreatePlatformSettingsDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
            if (success) success = CreateSharedBlocksDocType(globalStateService.ContentTypeService);
            if (success) success = CreateShortCodesDocType(globalStateService.ContentTypeService);
            if (success) success = CreateCategoriesDocType(globalStateService.ContentTypeService);

            //-------------------------------------------------------------------
            // Document Types that require Settings (all Data Types required)
            //-------------------------------------------------------------------

            if (success) success = CreateSettingsDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);

            //-------------------------------------------------------------------
            // DataType List Views (calculated from Document Types above)
            //-------------------------------------------------------------------

            if (success) success = UmbracoSchemaListViews.CreateUpdate(globalStateService);
        }

        // This runs only for a fresh install or in testing mode, after the data types and document
        // types above exist. It adds templates, the page document types that use them and the root
        // content nodes.
        if (showMessage)
        {
            //-------------------------------------------------------------------
            // Media
            //-------------------------------------------------------------------

            // Need to update allowed types in Folder MediaType
            var folder = globalStateService.MediaTypeService.Get("Folder");
            // A missing Folder media type, or one with no allowed-type list, skips this adjustment
            // without failing the run.
            if (folder is { AllowedContentTypes: not null })
            {
                // A rebuild happens when the themed image type is not yet allowed or the stock
                // Image type is still allowed. A folder that already allows only the themed image
                // is left untouched.
                if (!folder.AllowedContentTypes.Any(c => c.Alias.InvariantEquals($"{Identifiers.ThemedImage.Alias}")) || folder.AllowedContentTypes.Any(c => c.Alias.InvariantEquals($"Image")))
                {
                    // Replace Image with ThemedImage
                    var allowedContentTypes = new List<ContentTypeSort>();
                    foreach (var allowedContentType in folder.AllowedContentTypes)
                    {
                        // Both Image and the themed image are dropped here, so the themed image
                        // ends up exactly once, at the end of the list.
                        if (allowedContentType.Alias.InvariantEquals("Image") || allowedContentType.Alias.InvariantEquals($"{Identifiers.ThemedImage.Alias}")) continue;

                        // Sort orders are renumbered from 0 in the order the kept entries appear,
                        // which closes the gap left by the removed entries.
                        allowedContentType.SortOrder = allowedContentTypes.Count;
                        allowedContentTypes.Add(allowedContentType);
                    }
                    // Example: an allowed list of Folder and Image becomes Folder with sort order
                    // 0 and the themed image with sort order 1. If the themed image media type
                    // can't be found, its key falls back to Guid.Empty.
                    allowedContentTypes.Add(new ContentTypeSort
                    {
                        Alias = $"{Identifiers.ThemedImage.Alias}",
                        SortOrder = allowedContentTypes.Count,
                        Key = globalStateService.MediaTypeService.Get(Identifiers.ThemedImage[0])?.Key ?? Guid.Empty
                    });
                    folder.AllowedContentTypes = allowedContentTypes;
                    // The save runs synchronously as the super user, and a failed attempt stops
                    // every later step in this block.
                    if (!globalStateService.MediaTypeService.UpdateAsync(folder, Constants.Security.SuperUserKey).GetAwaiter().GetResult().Success) success = false;
                }
            }

            // Templates are created before the XML site map, page-not-found and home page document
            // types, because those three calls receive the template service.
            if (success) success = UmbracoSchemaTemplates.CreateUpdate(globalStateService);
            if (success) success = CreateXmlSiteMapPageDocType(globalStateService.ContentTypeService, globalStateService.TemplateService);
            if (success) success = CreatePageNotFoundDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService, globalStateService.TemplateService);
            if (success) success = CreateHomePageDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService, globalStateService.TemplateService);
            // The content nodes are checked or created only after their document types exist. The
            // home page step also receives the domain and language services and the HTTP context
            // accessor.
            if (success) success = CheckCreateHomePageNode(globalStateService.ContentService, globalStateService.DomainService, globalStateService.LanguageService, globalStateService.HttpContextAccessor);
            if (success) success = CheckCreateSettingsNode(globalStateService.ContentService, globalStateService.LanguageService);
            if (success) success = CheckCreatePageNotFoundNode(globalStateService.ContentService);
            if (success) success = CheckCreateXmlSiteMapNode(globalStateService.ContentService);
            if (success) success = CheckCreatePlatformSettingsNode(globalStateService.ContentService);
            // The icon mapping task is awaited synchronously so its result can feed the success
            // chain.
            if (success) success = IconMappings.ApplyIconMappings(globalStateService).GetAwaiter().GetResult();
            // Labels for block lists and list views are applied last, after every data type and
            // document type they apply to has been created.
            if (success) success = AddBlockListLabels(globalStateService.ScopeProvider);
            if (success) success = AddListViewLabels(globalStateService.ScopeProvider);
        }

        // Upgrade steps are chained by version number: each step checks the local version, does
        // its work and, on success, sets version to the value the next step waits for. A build of
        // 16000, for example, runs the 16000 and 16001 steps in one pass.
        if (isUpgrade)
        {
            // This local copy is the only thing the steps advance.
            // globalStateService.SchemaVersion keeps the stored build until the final write.
            int version = globalStateService.SchemaVersion;

            //-------------------------------------------------------------------
            // 16.0.0 Upgrades
            //-------------------------------------------------------------------

            if (success && version < 16000)
            {
                if (success) success = IconMappings.ApplyIconMappings(globalStateService).GetAwaiter().GetResult();
                if (success)
                {
                    // success is cleared before the lookup, so a missing Menu document type fails
                    // the upgrade instead of silently skipping the culture change.
                    success = false;
                    var menu = globalStateService.ContentTypeService.Get(Identifiers.Menu[0]);
                    if (menu != null)
                    {
                        menu.Variations = ContentVariation.Culture;
                        // Setting the Menu type to vary by culture lets its content hold a
                        // separate value per language.
                        success = globalStateService.ContentTypeService.UpdateAsync(menu, Constants.Security.SuperUserKey).GetAwaiter().GetResult();
                    }
                }

                if (success)
                {
                    using (var scope = globalStateService.ScopeProvider.CreateScope(autoComplete: false))
                    {
                        // The SQL lives in an interpolated verbatim string. Doubled braces become
                        // single braces, doubled double quotes become one quote in the JSON, and
                        // doubled single quotes are SQL string escapes. So {{{{title}}}} reaches
                        // the database as {{title}}. The batch fixes database types and media
                        // picker aliases and rewrites dropdown and radio list items for fixed data
                        // type node ids. It also replaces the old expression-style label templates
                        // with the {umbValue:...} label syntax.
                        using (var cmd = scope.Database.CreateCommand(scope.Database.Connection, System.Data.CommandType.Text,
                            $@"update umbracoDataType set dbType = 'Nvarchar' where propertyEditorAlias = 'Umbraco.DropDown.Flexible';

update umbracoDataType set propertyEditorAlias = 'Umbraco.MediaPicker3' where propertyEditorAlias = 'Umbraco.MediaPicker';
update umbracoDataType set propertyEditorUiAlias = 'Umb.PropertyEditorUi.MediaPicker' where propertyEditorUiAlias = 'Umbraco.MediaPicker';

update umbracoDataType set config = '{{""multiple"":false,""items"":[""First Name"",""Middle Name"",""Last Name"",""Full Name"",""Name Prefix"",""Name Suffix"",""Gender"",""Pronouns"",""Email"",""Telephone"",""Organization Name"",""Job Title"",""Street Address"",""Street Address Line 2"",""City"",""State"",""Postal Code"",""Country"",""Message"",""Other""]}}' where nodeId = 1055;
update umbracoDataType set config = '{{""multiple"":false,""items"":[""Bluesky"",""Facebook"",""Github"",""Instagram"",""LinkedIn"",""Mastodon"",""Pinterest"",""Snapchat"",""Threads"",""TikTok"",""X"",""YouTube""]}}' where nodeId = 1056;
update umbracoDataType set config = '{{""multiple"":false,""items"":[""website"",""article"",""book"",""profile"",""music.song"",""music.album"",""music.playlist"",""music.radio_station"",""video.movie"",""video.episode"",""video.tv_show""]}}' where nodeId = 1057;
update umbracoDataType set config = '{{""multiple"":false,""items"":[""Article or Blog Post"",""Comment"",""Contact Form"",""Forum Post"",""Forum Post Reply"",""Private Message"",""Signup Form""]}}' where nodeId = 1058;

update umbracoDataType set dbType = 'Nvarchar' where propertyEditorAlias = 'Umbraco.RadioButtonList';

update umbracoDataType set config = '{{""items"":[""Before </head>"",""After <body>"",""Before </body>""]}}' where nodeId = 1067;
update umbracoDataType set config = '{{""items"":[""All"",""Development"",""QA"",""Staging"",""Production""]}}' where nodeId = 1068;
update umbracoDataType set config = '{{""items"":[""301"",""302""]}}' where nodeId = 1069;
update umbracoDataType set config = '{{""items"":[""Left"",""Right""]}}' where nodeId = 1568;
update umbracoDataType set config = '{{""items"":[""Left"",""Center"",""Right""]}}' where nodeId = 1570;

UPDATE umbracoDataType SET config = REPLACE(config, '{{{{($settings.jalsanexHidden == 1 ? ''HIDDEN / '' : '''') + ''Shared / '' + blockName}}}}', 'Shared / {{umbValue:blockName}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{source + '' \u2192 '' + destination + '' ('' + code + '')''}}}}', '{{umbValue:source}} \u2192 {{umbValue:destination}} ({{umbValue:code}})');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{title + '' / '' + emailAddress}}}}', '{{umbValue:title}} / {{umbValue:emailAddress}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{displayText}}}}', '{{umbValue:displayText}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{label + (label == '''' ? '''' : '' '') + (fieldName == '''' ? '''' : ''('' + fieldName + '')'') + (required == ''1'' ? '' - REQUIRED'' : '''')}}}}', '{{umbValue:fieldName}} / Required: {{umbValue:required}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{''Hidden Field ('' + fieldName + '')''}}}}', 'Hidden Field ({{umbValue:fieldName}})');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{label + (label == '''' ? '''' : '' '') + (fieldName == '''' ? '''' : ''('' + fieldName + '')'') + (required == ''1'' ? '' - REQUIRED'' : '''')}}}}', '{{umbValue:fieldName}} / Required: {{umbValue:required}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{label + (label == '''' ? '''' : '' '') + (fieldName == '''' ? '''' : ''('' + fieldName + '')'') + (required == ''1'' ? '' - REQUIRED'' : '''')}}}}', '{{umbValue:fieldName}} / Required: {{umbValue:required}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{label + (label == '''' ? '''' : '' '') + (fieldName == '''' ? '''' : ''('' + fieldName + '')'') + (required == ''1'' ? '' - REQUIRED'' : '''')}}}}', '{{umbValue:fieldName}} / Required: {{umbValue:required}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{label + (label == '''' ? '''' : '' '') + (fieldName == '''' ? '''' : ''('' + fieldName + '')'') + (required == ''1'' ? '' - REQUIRED'' : '''')}}}}', '{{umbValue:fieldName}} / Required: {{umbValue:required}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{''Injected Code / '' + environment + '' / '' +blockName}}}}', 'Injected Code / {{umbValue:environment}} / {{umbValue:blockName}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{''Injected Code / '' + environment + '' / '' + blockName}}}}', 'Injected Code / {{umbValue:environment}} / {{umbValue:blockName}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{title}}}}', '{{umbValue:title}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{(hide == 1 ? ''HIDDEN / '' : '''') + title}}}}', '{{umbValue:title}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{source + '' → '' + destination + '' ('' + code + '')''}}}}', '{{umbValue:source}} \u2192 {{umbValue:destination}} ({{umbValue:code}})');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{accessKey + '' / Exp: '' + expirationDate.replace(''00:00:00'', '''') }}}}', '{{umbValue:accessKey}} / Exp: {{umbValue:expirationDate}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{socialNetwork[0]}}}}', '{{umbValue:socialNetwork}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{title + '' / '' + telephoneNumber}}}}', '{{umbValue:title}} / {{umbValue:telephoneNumber}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{($settings.jalsanexHidden == 1 ? ''HIDDEN / '' : '''') + ''File Downloads / '' + blockName}}}}', 'File Downloads / {{umbValue:blockName}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{($settings.jalsanexHidden == 1 ? ''HIDDEN / '' : '''') + ''Rich Text / '' + blockName}}}}', 'Rich Text / {{umbValue:blockName}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{value | number:0}}}}', '{{umbValue:value}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{value | number:0.9}}}}', '{{umbValue:value}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{(value \u003E 1048576 ? value / 1024 / 1024 : value / 1024) | number:2}}}} {{{{(value \u003E 1048576 ? \u0027mb\u0027 : \u0027kb\u0027)}}}}', '{{umbValue:value | bytes}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{(value > 1048576 ? value / 1024 / 1024 : value / 1024) | number:2}}}} {{{{(value > 1048576 ? ''mb'' : ''kb'')}}}}', '{{umbValue:value | bytes}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{ title }}}}', '{{umbValue:title}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{ ''Button / '' + buttonText}}}}', 'Button / {{umbValue:buttonText}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{ ''Code Sample / '' + blockName }}}}', 'Code Sample / {{umbValue:blockName}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{ ''Image / '' + blockName }}}}', 'Image / {{umbValue:blockName}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{ ''Rich Text / '' + blockName }}}}', 'Rich Text / {{umbValue:blockName}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{ ''Services / '' + blockName }}}}', 'Services / {{umbValue:blockName}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{ ''Shared / '' + blockName }}}}', 'Shared / {{umbValue:blockName}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{''Spacer / '' + height + ''rems''}}}}', 'Spacer');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{ ''Web Page Card / '' + webPageUrl }}}}', 'Web Page Card / {{umbValue:webPageUrl}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{ category + '' / '' + headline}}}}', '{{umbValue:category}} / {{umbValue:headline}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{fullName}}}}', '{{umbValue:fullName}}');
UPDATE umbracoDataType SET config = REPLACE(config, '{{{{reviewer}}}}', '{{umbValue:reviewer}}');

SELECT 1;"))
                        {
                            // The row count from the batch is not checked and success is left as
                            // it was. The scope is committed only if the statement returns
                            // normally.
                            scope.Database.ExecuteNonQuery(cmd);
                            scope.Complete();
                        }
                    }

                    if (success) success = AddBlockListLabels(globalStateService.ScopeProvider);
                    if (success) success = AddListViewLabels(globalStateService.ScopeProvider);
                    // The version moves to 16000 even if a label step has just failed. In that
                    // case success is false, which still stops every later step.
                    version = 16000;
                }
            }

            if (success && version == 16000)
            {
                // The form submission document type is created again so the document type used by
                // the existing install is updated.
                if (success) success = CreateFormSubmissionDocType(globalStateService.ContentTypeService, globalStateService.DataTypeService);
                if (success) version = 16001;
            }

            if (success && version == 16001)
            {
                // Switch the themed image media type's upload field properties to the image cropper
                var upload = globalStateService.DataTypeService.GetByEditorAliasAsync(Constants.PropertyEditors.Aliases.UploadField).Result.ToList().FirstOrDefault(p => p.Name.InvariantEquals("Upload File"));
                var mediaType = globalStateService.MediaTypeService.Get(Identifiers.ThemedImage[0]);
                // A missing media type gives an empty list here, and the null check below then
                // fails the step.
                var propertyTypes = mediaType?.PropertyTypes.Where(p => p.PropertyEditorAlias == Constants.PropertyEditors.Aliases.UploadField).ToList() ?? new List<IPropertyType>();
                var imageCropper = globalStateService.DataTypeService.GetAsync("Image Cropper").GetAwaiter().GetResult();
                // success is cleared first, so any missing piece (media type, "Upload File" data
                // type or "Image Cropper" data type) leaves the step failed.
                success = false;
                if (mediaType != null && upload != null && imageCropper != null)
                {
                    // Update all upload field property types to image cropper
                    foreach (var propertyType in propertyTypes)
                    {
                        // The editor alias, the data type id and the data type key are all
                        // changed, so each property points at the image cropper data type.
                        propertyType.PropertyEditorAlias = Constants.PropertyEditors.Aliases.ImageCropper;
                        propertyType.DataTypeId = imageCropper.Id;
                        propertyType.DataTypeKey = imageCropper.Key;
                    }
                    // The media type is saved once, after every upload-field property has been
                    // switched.
                    success = globalStateService.MediaTypeService.UpdateAsync(mediaType, Constants.Security.SuperUserKey).GetAwaiter().GetResult().Success;
                }

                // Now wrap the file values stored on themed image media items in an ImageCropperValue
                if (success)
                {
                    // Cleared again, so a media type that can't be found on re-read fails the step
                    // before any media item is touched.
                    success = false;
                    var themedMediaType = globalStateService.MediaTypeService.Get(Identifiers.ThemedImage[0]);
                    if (themedMediaType != null)
                    {
                        // Page 0 with a page size of int.MaxValue loads every media item of this
                        // type in one call; the total count is discarded.
                        foreach (var media in globalStateService.MediaService.GetPagedOfType(themedMediaType.Id, 0, int.MaxValue, out var _))
                        {
                            var umbracoFile = media.GetValue<string>("umbracoFile");
                            // A value that already deserializes to a cropper value with a Src is
                            // left alone, so running this twice doesn't wrap a value a second
                            // time.
                            var value = umbracoFile.Deserialize<ImageCropperValue>();
                            if (value == null || string.IsNullOrEmpty(value.Src))
                            {
                                value = new ImageCropperValue();
                                // Example: a stored plain path such as /media/abc/photo.jpg
                                // becomes a serialized ImageCropperValue whose Src is that path.
                                value.Src = umbracoFile;
                                media.SetValue("umbracoFile", value.Serialize());
                                // The dark mode image is checked only for items whose main file
                                // needed wrapping. It is wrapped when it holds a non-empty value
                                // that doesn't deserialize to a cropper value.
                                umbracoFile = media.GetValue<string>("darkModeImage");
                                if (!string.IsNullOrEmpty(umbracoFile))
                                {
                                    value = umbracoFile.Deserialize<ImageCropperValue>();
                                    if (value == null && !string.IsNullOrEmpty(umbracoFile))
                                    {
                                        value = new ImageCropperValue();
                                        value.Src = umbracoFile;
                                        media.SetValue("darkModeImage", value.Serialize());
                                    }
                                }
                                // Only items that were changed are saved, and each one is saved
                                // separately through the media service.
                                globalStateService.MediaService.Save(media);
                            }
                        }

                        // Success depends only on the media type being found. The results of the
                        // individual media saves are not checked.
                        success = true;
                    }
                }

                // The last step sets version to SchemaVersion, ending the chain.
                if (success) version = SchemaVersion;
            }

        }

        // On failure the settings row keeps its old build, so the next run starts again from the
        // same stored version. The log text is chosen by showMessage, to tell a failed first
        // install from a failed update.
        if (!success)
        {
            Serilog.Log.Error(showMessage ? "Jalsanex => Failed first-time installation" : "Jalsanex => Failed version update");
            return success;
        }

        if (!testing)
        {
            try
            {
                // The settings row is read again in a fresh scope before the new build is written.
                using (var scope = globalStateService.ScopeProvider.CreateScope(autoComplete: false))
                {
                    var jalsanexSettings = scope.Database.Fetch<JalsanexSettingsTable>("select * from jalsanex_settings");
                    if (jalsanexSettings.Count > 0)
                    {
                        var setting = jalsanexSettings[0];
                        // The build written is SchemaVersion itself, not the local version reached
                        // by the upgrade chain.
                        setting.Build = SchemaVersion;
                        // The update uses the key value 0, which matches the Id the seeded row is
                        // given on first install.
                        scope.Database.Update(setting, 0);
                        scope.Complete();
                    }
                    // The in-memory version is set to SchemaVersion even if no settings row was
                    // found to update.
                    globalStateService.SchemaVersion = SchemaVersion;
                }
            }
            catch (System.Exception ex)
            {
                // An error while writing the build is logged and reported as failure, even though
                // the schema steps themselves succeeded.
                Serilog.Log.Error($"Jalsanex => Could not update jalsanex_settings build row; {ex.Message}");
                return false;
            }
        }

        // A successful testing run also reaches this point, after skipping the settings write, and
        // logs completion.
        Serilog.Log.Information("Jalsanex => Completed {0}", showMessage ? "first-time installation!" : "schema update!");
        return success;
    }
}
