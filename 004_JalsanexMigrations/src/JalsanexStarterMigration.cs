/*
 * Runs the Jalsanex Starter package migration for Umbraco. It reads a version marker from the
 * umbracoKeyValue table, then either imports the starter package for a first install or works
 * through a chain of upgrade steps. Each upgrade block tests the local currentVersion marker, does
 * its work and then sets the marker to the value a later block tests, so one run can pass through
 * several blocks in order. The upgrade steps move document types into a folder, turn on culture
 * variance, rename and relabel a block, rewrite icon names with raw SQL, import extra embedded
 * packages and extend a media picker filter. Both paths register JalsanexStarterPostMigration,
 * which finds or creates and publishes the root and settings content nodes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Jalsanex.Migrations.Helpers;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Configuration.Models;
using Umbraco.Cms.Core.IO;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;
using Umbraco.Cms.Infrastructure.Migrations;
using Umbraco.Cms.Infrastructure.Packaging;
using Umbraco.Cms.Infrastructure.Persistence;
using Umbraco.Cms.Infrastructure.Serialization;
using Umbraco.Extensions;

namespace Jalsanex.Migrations
{
    /// <summary>
    /// Package migration whose Migrate chooses between first-time import and stepwise upgrades,
    /// based on the marker stored in the database. Its services come through the constructor and
    /// are passed to the MigrationHelpers calls.
    /// </summary>
    public class JalsanexStarterMigration : PackageMigrationBase
    {
        /// <summary>
        /// Services captured once in the constructor. The upgrade steps pass most of them to
        /// MigrationHelpers, and the 1.5.0 step also uses the data type service directly.
        /// </summary>
        private GlobalSettings _globalSettings { get; }
        private IConfiguration _configuration { get; }
        private IContentTypeService _contentTypeService { get; }
        private IContentService _contentService { get; }
        private MediaFileManager _mediaFileManager { get; }
        private IMediaService _mediaService { get; }
        private IMediaTypeService _mediaTypeService { get; }
        private IDataTypeService _dataTypeService { get; }
        private ISqlContext _sqlContext { get; }
        private IWebHostEnvironment _webHostEnvironment { get; }
        private IPackagingService _packagingService { get; }

        /// <summary>
        /// Hands the packaging, media and content-type services that PackageMigrationBase needs to
        /// the base class, and keeps its own references for the upgrade steps. GlobalSettings is
        /// unwrapped from IOptions once here.
        /// </summary>
        public JalsanexStarterMigration(
            IPackagingService packagingService,
            MediaFileManager mediaFileManager,
            MediaUrlGeneratorCollection mediaUrlGenerators,
            IShortStringHelper shortStringHelper,
            IContentTypeBaseServiceProvider contentTypeBaseServiceProvider,
            IMigrationContext context,
            IOptions<GlobalSettings> globalSettings,
            IConfiguration configuration,
            IContentTypeService contentTypeService,
            IDataTypeService dataTypeService,
            IContentService contentService,
            IMediaService mediaService,
            IMediaTypeService mediaTypeService,
            ISqlContext sqlContext,
            IWebHostEnvironment webHostEnvironment
            ) : base(
                packagingService,
                mediaService,
                mediaFileManager,
                mediaUrlGenerators,
                shortStringHelper,
                contentTypeBaseServiceProvider,
                context)
        {
            _globalSettings = globalSettings.Value;
            _configuration = configuration;
            _contentTypeService = contentTypeService;
            _dataTypeService = dataTypeService;
            _packagingService = packagingService;
            _contentService = contentService;
            _mediaService = mediaService;
            _mediaTypeService = mediaTypeService;
            _sqlContext = sqlContext;
            _mediaFileManager = mediaFileManager;
            _webHostEnvironment = webHostEnvironment;
        }

        /// <summary>
        /// The marker must be read before any step runs. The upgrade blocks are separate ifs rather
        /// than else-ifs, so a site several versions behind moves forward in one pass. For example,
        /// a stored marker ending in 58b runs the Umbraco 9 block (marker becomes 58d), then 1.1.0
        /// (58e), 1.2.0 (58f), 1.3.0 (58h) and 1.5.0 (590).
        /// </summary>
        protected override void Migrate()
        {
            // check UmbracoDbDSN connection string
            string umbracoDbDsn = this._configuration.GetSection("ConnectionStrings").GetValue<string>("umbracoDbDSN");

            // check for CMS version saved in key-value table
            string currentVersion = string.Empty;
            // When HasValue reports no connection string, the database is not queried and
            // currentVersion stays empty, which sends the run down the first-time path.
            if (umbracoDbDsn.HasValue())
            {

                // The connection is opened directly from the configured connection string with
                // ADO.NET. The using blocks dispose the command and the connection even when the
                // catch below rethrows.
                using (var conn = new SqlConnection(umbracoDbDsn))
                {

                    using (var cmd = new SqlCommand())
                    {

                        // Any failure while reading the stored version stops the migration, so an
                        // existing site is not treated as a first-time install.
                        try
                        {

                            // Only the first row whose key contains "Jalsanex Starter" is read. Its
                            // "value" column holds the installed version marker that drives the
                            // steps below.
                            cmd.CommandText = @"
SELECT TOP (1) * FROM [dbo].[umbracoKeyValue]
WHERE [key] LIKE '%Jalsanex Starter%'
";
                            // The command must be bound to the connection before ExecuteReader,
                            // and Open must happen before the reader is created.
                            cmd.Connection = conn;
                            conn.Open();

                            // Open either succeeds or throws, so this check only guards the read.
                            // Any throw goes to the catch below and aborts the migration.
                            if (conn.State == System.Data.ConnectionState.Open)
                            {

                                // The reader is disposed before the connection, because its using
                                // block is nested inside the connection's using block.
                                using (var sqlReader = cmd.ExecuteReader())
                                {

                                    // No matching row leaves currentVersion empty, which is the
                                    // same as a fresh install.
                                    if (sqlReader.HasRows)
                                    {

                                        // A single Read is enough because TOP (1) limits the
                                        // result to one row.
                                        sqlReader.Read();

                                        // The marker is taken from the value column through the
                                        // SafeGetString reader helper. Every later comparison uses
                                        // InvariantCultureIgnoreCase, so the stored casing does
                                        // not matter.
                                        currentVersion = sqlReader.SafeGetString("value");

                                    }

                                }

                            }

                        }
                        catch (Exception e)
                        {
                            Logger.LogError(e, "Jalsanex Starter => Unable to read installed version");
                            // A bare throw keeps the original exception and stack trace, so the
                            // migration stops instead of continuing with an empty marker.
                            throw;
                        }

                    }

                }

            }

            // Logged before the branch, so both the first-time path and the upgrade path start
            // with this entry.
            Logger.LogInformation("Jalsanex Starter => Migration Started");

            // run if no version
            if (currentVersion == string.Empty || currentVersion.Equals("845577ab-f14c-47aa-95f2-a9e5bf86d58a", System.StringComparison.InvariantCultureIgnoreCase))
            {

                // Reached when the marker is empty (no row, or no connection string) or equals the
                // marker tested alongside it. An existing site that carries that marker is
                // therefore treated as a fresh install too.
                Logger.LogInformation("Jalsanex Starter => Running First-time Migration");

                // The base starter package is imported only on this path. The upgrade steps bring
                // in their own embedded packages instead.
                MigrationHelpers.ImportEmbeddedPackageByName("package.xml", _packagingService);

                // set post migration
                Context.AddPostMigration<JalsanexStarterPostMigration>();

            }

            // version exists, check if further updates
            else
            {

                // umbraco 9
                if (currentVersion.Equals("845577ab-f14c-47aa-95f2-a9e5bf86d58b", System.StringComparison.InvariantCultureIgnoreCase) ||
                    currentVersion.Equals("845577ab-f14c-47aa-95f2-a9e5bf86d58c", System.StringComparison.InvariantCultureIgnoreCase)
                    )
                {

                    // Runs for either of the two markers tested above. When it finishes, it moves
                    // the marker on so the 1.1.0 block also runs in this pass.
                    Logger.LogInformation("Jalsanex Starter => Running Migration From Umbraco CMS 9.0");

                    // All six alias lists below go to the same Core folder. Splitting them into
                    // separate arrays only groups the aliases for reading.
                    string[] blockSettings = new string[]
                    {
                        "blockAdvancedSettings",
                        "blockCacheSettings",
                        "blockGridSettings",
                        "blockLayoutSettings",
                        "blockThemeSettings"
                    };

                    string[] Core = new string[]
                    {
                        "deviceLayoutOptions",
                        "gridLayoutOptions",
                        "headingStyle",
                        "injectableCode",
                        "menuItem",
                        "siteAccesskey",
                        "socialNetworkIcon"
                    };

                    string[] UnusedContentBlocks = new string[]
                    {
                        "blockSettings",
                        "buttonBlock",
                        "featurePanelBlock",
                        "featuredNewsBlock",
                        "featuredPagesBlock",
                        "fileAttachmentBlock",
                        "formBlock",
                        "formattedTextBlock",
                        "headingBlock",
                        "horizontalLineBlock",
                        "hyperlinkBlock",
                        "imageHeadingBlock",
                        "imageHeroBlock",
                        "imageThumbnailsBlock",
                        "latestPageBlock",
                        "latestTweetBlock",
                        "multiColumnBlock",
                        "pageAnchorBlock",
                        "pageCollectionBlock",
                        "pageCollectionGridBlock",
                        "pageCollectionHeaderBlock",
                        "pageContentPlaceholderBlock",
                        "pageNavigationBlock",
                        "roundedPanelBlock",
                        "sharedContainerBlock",
                        "simpleImageBlock",
                        "socialIconsBlock",
                        "spacerBlock",
                        "stackBlock",
                        "themeSwitchBlock",
                        "youTubeBlock"
                    };

                    string[] UnusedContentComposition = new string[]
                    {
                        "pageAdvancedSettings",
                        "pageGlobalContent",
                        "pageMetadata",
                        "pageProperties",
                        "pageSocialSharing"
                    };

                    string[] UnusedContentPages = new string[]
                    {
                        "fourOhFourPage",
                        "blockContentPage",
                        "blockContentPageChildrenListView",
                        "homePage",
                        "xmlSiteMap"
                    };

                    string[] UnusedOthers = new string[]
                    {
                        "blockLayoutSet",
                        "blockLayoutSets",
                        "color",
                        "colorSet",
                        "colorSets",
                        "colors",
                        "companyInformation",
                        "domainRedirect",
                        "fonts",
                        "gridLayoutSet",
                        "gridLayoutSets",
                        "pageTemplate",
                        "pageTemplates",
                        "pathRedirect",
                        "platformSettings",
                        "settings",
                        "sharedContainerBlockItem",
                        "sharedContainerBlocks",
                        "shortCode",
                        "shortCodes",
                        "socialNetworks",
                        "styleSet",
                        "styleSets",
                        "tag",
                        "tags",
                        "theme"
                    };

                    // Each call passes document type aliases and a target folder name, and the
                    // helper does the lookup and the move through the content type service.
                    MigrationHelpers.MoveContentTypeToSubfolder(blockSettings, "Core", _contentTypeService);

                    MigrationHelpers.MoveContentTypeToSubfolder(Core, "Core", _contentTypeService);
                    MigrationHelpers.MoveContentTypeToSubfolder(UnusedContentBlocks, "Core", _contentTypeService);
                    MigrationHelpers.MoveContentTypeToSubfolder(UnusedContentComposition, "Core", _contentTypeService);
                    MigrationHelpers.MoveContentTypeToSubfolder(UnusedContentPages, "Core", _contentTypeService);
                    MigrationHelpers.MoveContentTypeToSubfolder(UnusedOthers, "Core", _contentTypeService);

                    // set new version
                    currentVersion = "845577ab-f14c-47aa-95f2-a9e5bf86d58d";

                }

                // version 1.1.0
                if (currentVersion.Equals("845577ab-f14c-47aa-95f2-a9e5bf86d58d", System.StringComparison.InvariantCultureIgnoreCase))
                {

                    // Each call below names one document type and the property aliases on it that
                    // should vary by culture. Several page types list only their contentBlocks
                    // property.
                    Logger.LogInformation("Jalsanex Starter => Running Migration to Language Variants");

                    // The helper receives the type alias, the property aliases and the content
                    // type service, and the change is applied per type.
                    MigrationHelpers.EnableVaryByCulture(
                        "pageMetadata",
                        new string[]
                        {
                            "metaTitle",
                            "metaKeywords",
                            "metaDescription"
                        }, _contentTypeService);

                    MigrationHelpers.EnableVaryByCulture(
                        "pageProperties",
                        new string[]
                        {
                            "menuName",
                            "listTitle",
                            "listExcerpt"
                        }, _contentTypeService);

                    MigrationHelpers.EnableVaryByCulture(
                        "pageSocialSharing",
                        new string[]
                        {
                            "ogPageTitle",
                            "ogDescription",
                            "ogKeywords"
                        }, _contentTypeService);

                    MigrationHelpers.EnableVaryByCulture(
                        "fourOhFourPage",
                        new string[]
                        {
                            "contentBlocks"
                        }, _contentTypeService);

                    MigrationHelpers.EnableVaryByCulture(
                        "blockContentPage",
                        new string[]
                        {
                            "contentBlocks"
                        }, _contentTypeService);

                    MigrationHelpers.EnableVaryByCulture(
                        "blockContentPageChildrenListView",
                        new string[]
                        {
                            "contentBlocks"
                        }, _contentTypeService);

                    MigrationHelpers.EnableVaryByCulture(
                        "homePage",
                        new string[]
                        {
                            "contentBlocks"
                        }, _contentTypeService);

                    MigrationHelpers.EnableVaryByCulture(
                        "companyInformation",
                        new string[]
                        {
                            "companyLogo",
                            "companyLogoTall",
                            "websiteAvatarPng",
                            "appleTouchIcon"
                        }, _contentTypeService);

                    MigrationHelpers.EnableVaryByCulture(
                        "pageTemplate",
                        new string[]
                        {
                            "contentBlocks"
                        }, _contentTypeService);

                    MigrationHelpers.EnableVaryByCulture(
                        "sharedContainerBlockItem",
                        new string[]
                        {
                            "contentBlocks"
                        }, _contentTypeService);

                    // The socialNetworks type has the longest list. Any alias added here must
                    // already exist on that type for the helper to act on it.
                    MigrationHelpers.EnableVaryByCulture(
                        "socialNetworks",
                        new string[]
                        {
                            "socialCompanyName",
                            "twitterUserName",
                            "twitterSiteName",
                            "twitterApiKey",
                            "twitterApiKeySecret",
                            "twitterApiBearerToken",
                            "facebookPageName",
                            "linkedInCompanyId",
                            "instagramUserName",
                            "youTubeChannelId"
                        }, _contentTypeService);

                    // set new version
                    currentVersion = "845577ab-f14c-47aa-95f2-a9e5bf86d58e";

                }

                // version 1.2.0
                if (currentVersion.Equals("845577ab-f14c-47aa-95f2-a9e5bf86d58e", System.StringComparison.InvariantCultureIgnoreCase))
                {

                    // Converts the form block into an Umbraco Forms block, then imports the forms
                    // package and updates the block picker.
                    Logger.LogInformation("Jalsanex Starter => Running Migration to Forms");

                    // The Guid returned by the helper identifies the renamed type. A default Guid
                    // means there is nothing to relabel, so the label change is skipped.
                    Guid formBlockId = MigrationHelpers.RenameDocumentType(
                        "formBlock",
                        "umbracoFormsBlock",
                        "Umbraco Forms",
                        "Heading, excerpt, and Umbraco Forms form",
                        _contentTypeService);

                    if (formBlockId != default)
                    {

                        // The first argument is the key of the block list data type whose label
                        // changes. The label is a back-office template expression: a block whose
                        // settings have hidden equal to 1 shows as "HIDDEN / Umbraco Forms / "
                        // plus its heading, and any other block shows "Umbraco Forms / " plus the
                        // heading.
                        MigrationHelpers.ChangeBlockListDataTypeLabel(
                            Guid.Parse("31514cdf-0768-4d2d-9093-e72856a0f306"),
                            formBlockId,
                            "{{($settings.hidden == 1 ? 'HIDDEN / ' : '') + 'Umbraco Forms / ' + heading}}",
                            _dataTypeService);

                    }

                    // Any failure in the forms package import or the picker update is swallowed.
                    // The marker still advances, so the upgrade carries on even when this step
                    // fails.
                    try
                    {

                        MigrationHelpers.ImportEmbeddedPackageByName("forms-package.xml", _packagingService);

                        MigrationHelpers.AddBlockToPicker(
                            "formBlock",
                            "Form",
                            "blockName",
                            _contentTypeService,
                            _dataTypeService
                            );

                    }
                    catch { }

                    // set new version
                    currentVersion = "845577ab-f14c-47aa-95f2-a9e5bf86d58f";

                }

                // version 1.3.0
                if (currentVersion.Equals("845577ab-f14c-47aa-95f2-a9e5bf86d58f", System.StringComparison.InvariantCultureIgnoreCase))
                {

                    // Normalises document type icon names in the database, then adds aspect ratio
                    // data to images.
                    Logger.LogInformation("Jalsanex Starter => Updating back office icons...");

                    // remove old icons (just to be safe)
                    try
                    {
                        // The path is relative, so it resolves against the process's current
                        // directory. Delete(true) removes the folder recursively. A missing folder
                        // throws, and the empty catch ignores that.
                        var directory = new DirectoryInfo(Path.Combine("App_Plugins", "FontAwesome6"));
                        directory.Delete(true);
                    }
                    catch { }

                    // legacyIcons[i] is replaced by replacementIcons[i], so the two arrays must
                    // stay the same length and in matching order.
                    string[] legacyIcons = new[]
                    {
                        "icon-fad-file-invoice",
                        "icon-fad-sliders-h-square",
                        "icon-fad-map-signs",
                        "icon-fad-cloud-download",
                        "icon-fad-columns",
                        "icon-fad-dolly-flatbed",
                        "icon-fad-rectangle-landscape",
                        "icon-fad-box-full",
                        "icon-fad-share-alt-square",
                        "icon-fad-adjust",
                        "icon-fad-file-alt",
                        "icon-fad-home",
                        "icon-fad-pencil-ruler",
                        "icon-fab-wpforms",
                        "icon-fad-check-square",
                        "icon-fad-map-signs",
                        "icon-fad-sliders-h",
                        "icon-fad-atlas"
                    };

                    string[] replacementIcons = new[]
                    {
                        "icon-fad-file",
                        "icon-fad-square-sliders",
                        "icon-fad-signs-post",
                        "icon-fad-cloud-arrow-down",
                        "icon-fad-columns-3",
                        "icon-fad-cart-flatbed",
                        "icon-fad-rectangle",
                        "icon-fad-box-open-full",
                        "icon-fad-square-share-nodes",
                        "icon-fad-circle-half",
                        "icon-fad-file-lines",
                        "icon-fad-house",
                        "icon-fad-pen-ruler",
                        "icon-fad-file-contract",
                        "icon-fad-square-check",
                        "icon-fad-signs-post",
                        "icon-fad-sliders",
                        "icon-fad-book-atlas"
                    };

                    // The three prefix rewrites run first, so icons stored with the fal-, far- or
                    // fas- prefix are in the fad- form before the name pairs are matched. For
                    // example, "icon-fal-home" becomes "icon-fad-home" here and then
                    // "icon-fad-house" below.
                    string sql = @"
UPDATE [dbo].[cmsContentType] SET [icon]=REPLACE([icon], 'icon-fal-', 'icon-fad-') WHERE [icon] LIKE 'icon-fal-%'
UPDATE [dbo].[cmsContentType] SET [icon]=REPLACE([icon], 'icon-far-', 'icon-fad-') WHERE [icon] LIKE 'icon-far-%'
UPDATE [dbo].[cmsContentType] SET [icon]=REPLACE([icon], 'icon-fas-', 'icon-fad-') WHERE [icon] LIKE 'icon-fas-%'
";

                    // Statements are appended in array order, which matters where one legacy name
                    // starts with another. "icon-fad-sliders-h-square" is rewritten before the
                    // "icon-fad-sliders-h" entry runs. In the other order, the shorter entry's
                    // LIKE would match it first and leave "icon-fad-sliders-square".
                    for (int i = 0; i < legacyIcons.Length; i++)
                    {

                        // A LIKE with a trailing % matches any icon value that starts with the
                        // legacy name, and REPLACE swaps every occurrence of that name inside the
                        // value.
                        sql += $@"UPDATE [dbo].[cmsContentType] SET [icon]=REPLACE([icon], '{legacyIcons[i]}', '{replacementIcons[i]}') WHERE [icon] LIKE '{legacyIcons[i]}%'
";

                    }

                    try
                    {

                        // The whole batch is handed to SqlExecute as one command string with a
                        // 60-second timeout, using the connection string read at the start.
                        new SqlExecute(new SqlExecuteSettings()
                        {
                            SqlConnectionString = umbracoDbDsn,
                            CommandTimeoutSeconds = 60,
                            CommandString = sql
                        });

                    }
                    catch (Exception e)
                    {
                        // Only the message is copied into the new exception, so the original type
                        // and stack trace are not attached. The throw still stops the migration.
                        throw new Exception("SqlExecute() => " + e.Message);
                    }

                    // Runs only after the icon batch has succeeded, because a failure above has
                    // already thrown.
                    Logger.LogInformation("Jalsanex Starter => Adding aspect ratio to images...");

                    // The image update package is imported first. The helper then updates aspect
                    // ratios on existing media, using the media services, the file manager and the
                    // host environment.
                    MigrationHelpers.ImportEmbeddedPackageByName("image-update-package.xml", _packagingService);
                    MigrationHelpers.UpdateMediaAspectRatios(_mediaTypeService, _mediaService, _mediaFileManager, _webHostEnvironment);

                    // set new version
                    currentVersion = "845577ab-f14c-47aa-95f2-a9e5bf86d58h";

                }

                // version 1.4.0
                if (currentVersion.Equals("845577ab-f14c-47aa-95f2-a9e5bf86d58g", System.StringComparison.InvariantCultureIgnoreCase))
                {

                    // This block runs only when the stored marker itself has this value, because
                    // no earlier step assigns it. It repeats the same icon cleanup as the 1.3.0
                    // step and then moves on to the 1.5.0 marker.
                    Logger.LogInformation("Jalsanex Starter => Updating back office icons...");

                    // remove old icons (just to be safe)
                    try
                    {
                        var directory = new DirectoryInfo(Path.Combine("App_Plugins", "FontAwesome6"));
                        directory.Delete(true);
                    }
                    catch { }

                    // The same index pairing and ordering rules as the 1.3.0 lists apply here.
                    string[] legacyIcons = new[]
                    {
                        "icon-fad-file-invoice",
                        "icon-fad-sliders-h-square",
                        "icon-fad-map-signs",
                        "icon-fad-cloud-download",
                        "icon-fad-columns",
                        "icon-fad-dolly-flatbed",
                        "icon-fad-rectangle-landscape",
                        "icon-fad-box-full",
                        "icon-fad-share-alt-square",
                        "icon-fad-adjust",
                        "icon-fad-file-alt",
                        "icon-fad-home",
                        "icon-fad-pencil-ruler",
                        "icon-fab-wpforms",
                        "icon-fad-check-square",
                        "icon-fad-map-signs",
                        "icon-fad-sliders-h",
                        "icon-fad-atlas"
                    };

                    string[] replacementIcons = new[]
                    {
                        "icon-fad-file",
                        "icon-fad-square-sliders",
                        "icon-fad-signs-post",
                        "icon-fad-cloud-arrow-down",
                        "icon-fad-columns-3",
                        "icon-fad-cart-flatbed",
                        "icon-fad-rectangle",
                        "icon-fad-box-open-full",
                        "icon-fad-square-share-nodes",
                        "icon-fad-circle-half",
                        "icon-fad-file-lines",
                        "icon-fad-house",
                        "icon-fad-pen-ruler",
                        "icon-fad-file-contract",
                        "icon-fad-square-check",
                        "icon-fad-signs-post",
                        "icon-fad-sliders",
                        "icon-fad-book-atlas"
                    };

                    // The prefix rewrites again come before the name pairs, for the same reason as
                    // in the 1.3.0 step.
                    string sql = @"
UPDATE [dbo].[cmsContentType] SET [icon]=REPLACE([icon], 'icon-fal-', 'icon-fad-') WHERE [icon] LIKE 'icon-fal-%'
UPDATE [dbo].[cmsContentType] SET [icon]=REPLACE([icon], 'icon-far-', 'icon-fad-') WHERE [icon] LIKE 'icon-far-%'
UPDATE [dbo].[cmsContentType] SET [icon]=REPLACE([icon], 'icon-fas-', 'icon-fad-') WHERE [icon] LIKE 'icon-fas-%'
";

                    for (int i = 0; i < legacyIcons.Length; i++)
                    {

                        sql += $@"UPDATE [dbo].[cmsContentType] SET [icon]=REPLACE([icon], '{legacyIcons[i]}', '{replacementIcons[i]}') WHERE [icon] LIKE '{legacyIcons[i]}%'
";

                    }

                    try
                    {

                        // Same batch, timeout and connection string as the 1.3.0 step. Rerunning
                        // it on already-converted icons finds no matching rows for those names.
                        new SqlExecute(new SqlExecuteSettings()
                        {
                            SqlConnectionString = umbracoDbDsn,
                            CommandTimeoutSeconds = 60,
                            CommandString = sql
                        });

                    }
                    catch (Exception e)
                    {
                        // As in the 1.3.0 step, a failure stops the migration and only the message
                        // is kept.
                        throw new Exception("SqlExecute() => " + e.Message);
                    }

                    // set new version
                    currentVersion = "845577ab-f14c-47aa-95f2-a9e5bf86d58h";

                }

                // version 1.5.0
                if (currentVersion.Equals("845577ab-f14c-47aa-95f2-a9e5bf86d58h", System.StringComparison.InvariantCultureIgnoreCase))
                {

                    // Lets the image picker accept vector graphics media, then imports the SVG
                    // package.
                    Logger.LogInformation("Jalsanex Starter => Running SVG Additions");

                    try
                    {

                        // Searches the data types that use the MediaPicker3 editor for the one
                        // named "Image Media Picker". FirstOrDefault yields null when none
                        // matches.
                        var dtChild = _dataTypeService.GetByEditorAlias("Umbraco.MediaPicker3").FirstOrDefault(m => m.Name == "Image Media Picker");

                        // A null data type or a null Configuration gives null here. A
                        // configuration of another type throws InvalidCastException, which the
                        // empty catch swallows, and the SVG import below is then skipped as well.
                        var config = (MediaPicker3Configuration)dtChild?.Configuration;

                        if (dtChild != null && config != null)
                        {

                            // The vector graphics type alias is appended after a comma. For
                            // example, a filter of "Image" becomes
                            // "Image,umbracoMediaVectorGraphics".
                            config.Filter += ",umbracoMediaVectorGraphics";

                            // Saved under user id -1, which is Umbraco's super user id.
                            _dataTypeService.Save(dtChild, -1);

                        }

                        // Runs even when no matching picker was found, because only the filter
                        // change sits inside the if.
                        MigrationHelpers.ImportEmbeddedPackageByName("svg-package.xml", _packagingService);

                    }
                    catch { }

                    // set new version
                    currentVersion = "845577ab-f14c-47aa-95f2-a9e5bf86d590";

                }

            }

            // set post migration
            Context.AddPostMigration<JalsanexStarterPostMigration>();

        }

    }

    /// <summary>
    /// Runs after the package migration and makes sure the starter content tree exists: the home
    /// and platform settings nodes at the root, and a settings branch plus static pages under each
    /// home node.
    /// </summary>
    public class JalsanexStarterPostMigration : MigrationBase
    {

        private readonly ILogger<JalsanexStarterPostMigration> _logger;
        private readonly IContentService _contentService;

        /// <summary>
        /// Takes its own logger and content service through the constructor. The migration context
        /// goes to MigrationBase.
        /// </summary>
        public JalsanexStarterPostMigration(
            ILogger<JalsanexStarterPostMigration> logger,
            IContentService contentService,
            IMigrationContext context) : base(context)
        {

            _logger = logger;
            _contentService = contentService;

        }

        /// <summary>
        /// The root nodes are ensured first, so the homePage search below finds a node that this
        /// run may have just created.
        /// </summary>
        protected override void Migrate()
        {

            int id = -1;
            // A parent id of -1 makes CheckAddNode search and create at the content root.
            CheckAddNode("homePage", "Jalsanex Home", -1, out id);

            CheckAddNode("platformSettings", "Platform Settings", -1, out id);

            // get home
            var homeSearch = _contentService.GetRootContent().Where(x => x.ContentType.Alias == "homePage");

            // Every root node of type homePage gets the base children, so a site with several home
            // roots has each one filled in.
            foreach (var home in homeSearch)
            {

                // Each call is independent, and nodes that already exist under a home are left
                // untouched.
                EnsureBaseContent(home.Id);

            }

            Logger.LogInformation("Jalsanex Starter => Migration Complete");

        }

        /// <summary>
        /// homeId defaults to -1, which stands for no home node, and the method then does nothing.
        /// </summary>
        private void EnsureBaseContent(int homeId = -1)
        {

            if (homeId != -1)
            {

                // Receives the out value of each CheckAddNode call. idSettings carries the
                // settings id.
                int id = -1;

                // settings
                var idSettings = CheckAddNode("settings", "Settings", homeId, out id);

                // CheckAddNode returns -1 when the settings node could not be found or created.
                // Its children are then skipped, but the static pages below are still ensured
                // under home.
                if (idSettings > -1)
                {
                    // Each alias is checked only among the direct children of the settings node,
                    // so existing nodes stay as they are and only missing ones are created.
                    CheckAddNode("blockLayoutSets", "Block Layout Sets", idSettings, out id);
                    CheckAddNode("colorSets", "Color Sets", idSettings, out id);
                    CheckAddNode("colors", "Colors", idSettings, out id);
                    CheckAddNode("companyInformation", "Company Branding", idSettings, out id);
                    CheckAddNode("fonts", "Fonts", idSettings, out id);
                    CheckAddNode("forms", "Forms", idSettings, out id);
                    CheckAddNode("gridLayoutSets", "Grid Layout Sets", idSettings, out id);
                    CheckAddNode("pageTemplates", "Page Templates", idSettings, out id);
                    CheckAddNode("sharedContainerBlocks", "Shared Container Blocks", idSettings, out id);
                    CheckAddNode("shortCodes", "Short Codes", idSettings, out id);
                    CheckAddNode("socialNetworks", "Social Networks", idSettings, out id);
                    CheckAddNode("styleSets", "Style Sets", idSettings, out id);
                    CheckAddNode("tags", "Tags", idSettings, out id);
                    CheckAddNode("theme", "Theme", idSettings, out id);
                }

                // static nodes
                CheckAddNode("xmlSiteMap", "XML Site Map", homeId, out id);

                // Like xmlSiteMap, this node hangs directly under home, not under settings.
                CheckAddNode("fourOhFourPage", "Page Not Found", homeId, out id);

            }

        }

        /// <summary>
        /// Returns the id of the first node of the given content type under parentId, creating and
        /// publishing one named nodeName if none exists. The same value is written to id, and -1
        /// means no node.
        /// </summary>
        private int CheckAddNode(string alias, string nodeName, int parentId, out int id)
        {

            // -1 is also Umbraco's root parent id, which is why a parentId of -1 selects the root
            // search below.
            id = -1;

            // An empty or null alias or name returns -1 without reading or changing any content.
            if (!String.IsNullOrEmpty(alias) && !String.IsNullOrEmpty(nodeName))
            {

                IEnumerable<Umbraco.Cms.Core.Models.IContent> nodeSearch;

                if (parentId == -1)
                {

                    // Root nodes are filtered by content type alias, not by name, so a renamed
                    // node still counts as existing.
                    nodeSearch = _contentService.GetRootContent().Where(x => x.ContentType.Alias == alias);

                }
                else
                {

                    long recordCount;

                    // Page 0 with a page size of int.MaxValue loads every child in one call, and
                    // the total count is not used.
                    nodeSearch = _contentService.GetPagedChildren(parentId, 0, int.MaxValue, out recordCount).Where(x => x.ContentType.Alias == alias);

                }

                // If several children share the alias, the first one returned is used, and no
                // duplicate is created.
                var node = nodeSearch.FirstOrDefault();

                if (node == null)
                {

                    // The "Create content" and "Content exists" entries show whether each node was
                    // made by this run.
                    _logger.LogInformation("Jalsanex.Core => Create content: " + nodeName);

                    // Creates the node from the content type alias under parentId. A null result
                    // leaves id at -1.
                    node = _contentService.Create(nodeName, parentId, alias);

                    if (node != null)
                    {

                        // Publishing immediately makes the new node live. The Id read below comes
                        // from this saved node.
                        _contentService.SaveAndPublish(node);

                    }

                }
                else
                {

                    _logger.LogInformation("Jalsanex.Core => Content exists: " + nodeName);

                }

                // For an existing node this is its stored Id. A failed Create gives -1.
                id = node != null ? node.Id : -1;

            }

            return id;

        }

    }

}
