/*
 * Imports the package content embedded with this assembly as an Umbraco package migration, then
 * queues a post-migration that builds and publishes the site's content tree. Both steps are
 * skipped when the running Umbraco major version is 10.
 */
using Umbraco.Cms.Core.Configuration;
using Umbraco.Cms.Core.IO;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;
using Umbraco.Cms.Infrastructure.Migrations;
using Umbraco.Cms.Infrastructure.Packaging;


namespace Jalsanex.Migrations
{
    public class JalsanexPackageMigration : PackageMigrationBase
    {

        public JalsanexPackageMigration(IPackagingService packagingService, IMediaService mediaService, MediaFileManager mediaFileManager, MediaUrlGeneratorCollection mediaUrlGenerators, IShortStringHelper shortStringHelper, IContentTypeBaseServiceProvider contentTypeBaseServiceProvider, IMigrationContext context)
            : base(packagingService, mediaService, mediaFileManager, mediaUrlGenerators, shortStringHelper, contentTypeBaseServiceProvider, context)
        { }

        protected override void Migrate()
        {

            UmbracoVersion umbracoVersion = new UmbracoVersion();
            if (umbracoVersion.Version.Major != 10)
            {
                ImportPackage
                    .FromEmbeddedResource(GetType())
                    .Do();

                // Registered after the import so the post-migration runs once the imported
                // document types exist, which its Create calls by alias rely on.
                Context.AddPostMigration<PublishRootBranchPostMigration>();
            }
        }

    }

}
