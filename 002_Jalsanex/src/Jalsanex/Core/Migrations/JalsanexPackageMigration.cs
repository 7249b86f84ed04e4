/*
 * Runs the package's migration step: it imports the package definition embedded alongside this
 * type, then queues PublishRootBranchPostMigration so the starter content tree is created and
 * published once the migration plan has run.
 */
using Umbraco.Cms.Core.IO;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;
using Umbraco.Cms.Infrastructure.Migrations;
using Umbraco.Cms.Infrastructure.Packaging;

namespace Jalsanex.Core.Migrations
{
    public class JalsanexPackageMigration : PackageMigrationBase
    {
        public JalsanexPackageMigration(
            IPackagingService packagingService,
            IMediaService mediaService,
            MediaFileManager mediaFileManager,
            MediaUrlGeneratorCollection mediaUrlGenerators,
            IShortStringHelper shortStringHelper,
            IContentTypeBaseServiceProvider contentTypeBaseServiceProvider,
            IMigrationContext context)
            : base(
                packagingService,
                mediaService,
                mediaFileManager,
                mediaUrlGenerators,
                shortStringHelper,
                contentTypeBaseServiceProvider,
                context)
        {
        }

        protected override void Migrate()
        {
            ImportPackage
                .FromEmbeddedResource(GetType())
                .Do();
            // Queued after the import because the post-migration creates nodes of the document
            // types that the imported package defines.
            Context.AddPostMigration<PublishRootBranchPostMigration>();
        }
    }
}
