using Jalsanex.Helpers.Schema;
using Jalsanex.Models.Schema;
using Jalsanex.Services;
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Tests;

[Collection(SiteCollection.Name)]
public class InstallTests(SiteFactory site)
{
    [Fact]
    public async Task FreshStartInstallsSchemaAndContentTreeOnceAndRecordsTheBuild()
    {
        // Starting the site (site.Services boots it) runs the startup handler: settings table, then
        // the schema.
        var globalState = site.Services.GetRequiredService<GlobalStateService>();
        var content = globalState.ContentService;
        string[] Tree()
        {
            var home = content.GetRootContent().Single(c => c.ContentType.Alias == Identifiers.HomePage.Alias);
            var settings = content.GetPagedChildren(home.Id, 0, 100, out _).Single(c => c.ContentType.Alias == Identifiers.Settings.Alias);
            return [.. content.GetPagedChildren(home.Id, 0, 100, out _).Concat(content.GetPagedChildren(settings.Id, 0, 100, out _))
                .Where(c => c.Published).Select(c => c.ContentType.Alias).Order()];
        }

        var tree = Tree();
        string[] expected = [.. new[] { Identifiers.Settings, Identifiers.PageNotFound, Identifiers.XmlSiteMap, Identifiers.Categories,
            Identifiers.Forms, Identifiers.Menus, Identifiers.Organization, Identifiers.SharedBlocks, Identifiers.ShortCodes }.Select(i => i.Alias).Order()];
        Assert.Equal(expected, tree);
        Assert.NotNull(globalState.ContentTypeService.Get(Identifiers.FormSubmission.Alias));
        Assert.NotNull(globalState.MediaTypeService.Get(Identifiers.ThemedImage.Alias));
        Assert.NotNull(await globalState.DataTypeService.GetAsync(Identifiers.BlockListContentBlocks[0]));

        using (var scope = globalState.ScopeProvider.CreateScope(autoComplete: true))
        {
            Assert.Equal(UmbracoSchema.SchemaVersion, scope.Database.Fetch<JalsanexSettingsTable>("select * from jalsanex_settings").Single().Build);
        }

        // A later start finds the recorded build and changes nothing; a retried install reuses the
        // data types that it made.
        Assert.True(UmbracoSchema.CreateUpdateSchema(globalState));
        Assert.True(UmbracoSchemaMultipleTextStrings.CreateUpdate(globalState));
        Assert.Equal(tree, Tree());
        Assert.Single(content.GetRootContent(), c => c.ContentType.Alias == Identifiers.HomePage.Alias);

        // A media type that the service refuses to store (its parent does not exist) is not valid.
        Assert.False(new MediaTypeBase(new MediaTypeDto { MediaTypeService = globalState.MediaTypeService, Name = "Orphan", Alias = "orphan", Icon = "icon-picture", ParentId = 987654 }).IsValid);
    }
}
