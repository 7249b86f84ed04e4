/*
 * Ensures a fixed content tree exists after the package import: a home page root with a settings
 * child holding several settings folders, plus sitemap and not-found pages under home and a
 * platform settings node at the root. Each node is looked up by document type alias under its
 * parent, and is created and published only when missing, so reruns leave existing nodes alone.
 * The settings folders are added only when the settings node's id is known.
 */
using System.Linq;
using Microsoft.Extensions.Logging;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Infrastructure.Migrations;

namespace Jalsanex.Migrations
{
    public class PublishRootBranchPostMigration : MigrationBase
    {
        private readonly ILogger<PublishRootBranchPostMigration> _logger;
        private readonly IContentService _contentService;

        public PublishRootBranchPostMigration(
            ILogger<PublishRootBranchPostMigration> logger,
            IContentService contentService,
            IMigrationContext context) : base(context)
        {
            _logger = logger;
            _contentService = contentService;
        }

        protected override void Migrate()
        {
            // A parent id of -1 means the content root, and a failed lookup or create also yields
            // -1.
            int id = CheckAddNode("homePage", "Jalsanex Home", -1, out int _);
            if (id > -1)
            {
                int cmsSettingsId = CheckAddNode("settings", "Settings", id, out int _);
                if(cmsSettingsId > -1)
                {
                    CheckAddNode("blockLayoutSets", "Block Layout Sets", cmsSettingsId, out int _);
                    CheckAddNode("colorSets", "Color Sets", cmsSettingsId, out int _);
                    CheckAddNode("colors", "Colors", cmsSettingsId, out int _);
                    CheckAddNode("companyInformation", "Company Branding", cmsSettingsId, out int _);
                    CheckAddNode("fonts", "Fonts", cmsSettingsId, out int _);
                    CheckAddNode("gridLayoutSets", "Grid Layout Sets", cmsSettingsId, out int _);
                    CheckAddNode("pageTemplates", "Page Templates", cmsSettingsId, out int _);
                    CheckAddNode("sharedContainerBlocks", "Shared Container Blocks", cmsSettingsId, out int _);
                    CheckAddNode("shortCodes", "Short Codes", cmsSettingsId, out int _);
                    CheckAddNode("socialNetworks", "Social Networks", cmsSettingsId, out int _);
                    CheckAddNode("styleSets", "Style Sets", cmsSettingsId, out int _);
                    CheckAddNode("tags", "Tags", cmsSettingsId, out int _);
                    CheckAddNode("theme", "Theme", cmsSettingsId, out int _);
                }
                
            }
            // These run even when the home page id is -1, and in that case the lookup and create
            // target the content root instead.
            CheckAddNode("xmlSiteMap", "XML Site Map", id, out int _);
            CheckAddNode("fourOhFourPage", "Page Not Found", id, out int _);
            CheckAddNode("platformSettings", "Platform Settings", -1, out int _);
        }
        /// <summary>
        /// Returns the id of the first node under parentId whose document type alias equals alias,
        /// creating and publishing it with nodeName when none exists. It returns -1 for an empty
        /// alias or name, or when Create gives null, and the out id holds the same value.
        /// </summary>
        private int CheckAddNode(string alias, string nodeName, int parentId, out int id)
        {
            id = -1;
            // check if folder for key node exists. If not, create it
            if (!string.IsNullOrEmpty(alias) && !string.IsNullOrEmpty(nodeName))
            {
                // Root and child lookups differ: children are read as one page of up to
                // int.MaxValue items so every child is checked.
                var node = parentId == -1
                    ? _contentService.GetRootContent().FirstOrDefault(x => x.ContentType.Alias == alias)
                    : _contentService.GetPagedChildren(parentId, 0, int.MaxValue, out long _).FirstOrDefault(x => x.ContentType.Alias == alias);
                if (node == null)
                {
                    _logger.LogInformation("Jalsanex.Core => Create content: {nodeName}", nodeName);
                    node = _contentService.Create(nodeName, parentId, alias);
                    if (node != null)
                    {
                        _contentService.SaveAndPublish(node);
                    }

                }
                else
                {
                    _logger.LogInformation("Jalsanex.Core => Content exists: {nodeName}", nodeName);
                }
                id = node?.Id ?? -1;
            }
            return id;
        }
    }



}
