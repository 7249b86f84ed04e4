/*
 * Checks that the shared site's first start answers the home page with success and creates the
 * SQLite database file in its content root.
 */
namespace Jalsanex.Tests;

[Collection(SiteCollection.Name)]
public class StartTests(SiteFactory site)
{
    [Fact]
    public async Task FreshStartInstallsAndServesTheHomePage()
    {
        var response = await site.CreateClient().GetAsync("/");

        Assert.True(response.IsSuccessStatusCode, response.StatusCode.ToString());
        Assert.True(File.Exists(Path.Combine(site.ContentRoot, "Umbraco.sqlite.db")));
    }
}
