/*
 * Builds the starter content tree after the package import, creating and publishing any node whose
 * document type is not yet present at its expected place. Migrate walks a fixed hierarchy: the
 * home page at the root, a settings node beneath it, thirteen settings folders beneath that, two
 * more pages beneath home, and a platform-settings node at the root. Each step goes through
 * CheckAddNode, which matches existing nodes by document type alias under the given parent, so
 * rerunning reuses them instead of creating duplicates.
 */
using System.Linq;
using Microsoft.Extensions.Logging;
using Jalsanex.Core.Halide;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Infrastructure.Migrations;

namespace Jalsanex.Core.Migrations
{
    public class PublishRootBranchPostMigration : MigrationBase
    {
        private readonly ILogger<PublishRootBranchPostMigration> _logger;
        private readonly IContentService _contentService;

        public PublishRootBranchPostMigration(ILogger<PublishRootBranchPostMigration> logger, IContentService contentService, IMigrationContext context) : base(context)
        {
            _logger = logger;
            _contentService = contentService;
        }

        protected override void Migrate()
        {
            var homeId = -1;
            var settingsId = -1;
            var imagesId = -1;
            homeId = CheckAddNode("homePage", "Jalsanex Home", -1, out homeId);
            // Children are only attempted when the parent resolved to a real id; -1 means it was
            // neither found nor created.
            if (homeId > -1)
            {
                settingsId = CheckAddNode("settings", "Settings", homeId, out settingsId);
                if (settingsId > -1)
                {
                    CheckAddNode("blockLayoutSets", "Block Layout Sets", settingsId, out imagesId);
                    CheckAddNode("colorSets", "Color Sets", settingsId, out imagesId);
                    CheckAddNode("colors", "Colors", settingsId, out imagesId);
                    CheckAddNode("companyInformation", "Company Branding", settingsId, out imagesId);
                    CheckAddNode("fonts", "Fonts", settingsId, out imagesId);
                    CheckAddNode("gridLayoutSets", "Grid Layout Sets", settingsId, out imagesId);
                    CheckAddNode("pageTemplates", "Page Templates", settingsId, out imagesId);
                    CheckAddNode("sharedContainerBlocks", "Shared Container Blocks", settingsId, out imagesId);
                    CheckAddNode("shortCodes", "Short Codes", settingsId, out imagesId);
                    CheckAddNode("socialNetworks", "Social Networks", settingsId, out imagesId);
                    CheckAddNode("styleSets", "Style Sets", settingsId, out imagesId);
                    CheckAddNode("tags", "Tags", settingsId, out imagesId);
                    CheckAddNode("theme", "Theme", settingsId, out imagesId);
                }
            }
            // These run whatever happened above; if homeId is still -1 they are looked up and
            // created at the root.
            CheckAddNode("xmlSiteMap", "XML Site Map", homeId, out imagesId);
            CheckAddNode("fourOhFourPage", "Page Not Found", homeId, out imagesId);
            CheckAddNode("platformSettings", "Platform Settings", -1, out imagesId);
        }

        /// <summary>
        /// Returns the id of the first node of type alias under parentId, creating and publishing
        /// one named nodeName if none exists. Returns -1 when either string fails HasValue or
        /// creation yields null, and the out parameter receives the same value.
        /// </summary>
        int CheckAddNode(string alias, string nodeName, int parentId, out int id)
        {
            id = -1;
            if (alias.HasValue() && nodeName.HasValue())
            {
                IContent rootNode;
                if (parentId == -1)
                {
                    rootNode = _contentService.GetRootContent().FirstOrDefault(x => x.ContentType.Alias == alias);
                }
                else
                {
                    // A page size of int.MaxValue fetches every child in one call, so the alias
                    // match sees all of them.
                    rootNode = _contentService.GetPagedChildren(parentId, 0, int.MaxValue, out _).FirstOrDefault(x => x.ContentType.Alias == alias);
                }
                if (rootNode == null)
                {
                    _logger.LogInformation("Jalsanex.Core => Create content: " + nodeName);
                    rootNode = _contentService.Create(nodeName, parentId, alias);
                    if (rootNode != null)
                    {
                        _ = _contentService.SaveAndPublish(rootNode);
                    }
                }
                else
                {
                    _logger.LogInformation("Jalsanex.Core => Content exists: " + nodeName);
                }
                id = rootNode?.Id ?? -1;
            }
            return id;
        }
    }
}
