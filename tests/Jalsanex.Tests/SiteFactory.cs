using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace Jalsanex.Tests;

/// <summary>
/// Boots the real site (Program) on a fresh SQLite file in a temp folder. The content root is a
/// copy of the site's appsettings.json, so the settings the site writes stay in the temp folder,
/// and of its views, which the schema reads to create the templates.
/// </summary>
public sealed class SiteFactory : WebApplicationFactory<Program>
{
    public string ContentRoot { get; } = Path.Combine(Path.GetTempPath(), "jalsanex-tests-" + Guid.NewGuid().ToString("N"));

    public static string ServerSource { get; } = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../001_Jalsanex/src/Server"));

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        Directory.CreateDirectory(ContentRoot);
        File.Copy(Path.Combine(ServerSource, "appsettings.json"), Path.Combine(ContentRoot, "appsettings.json"), true);
        foreach (var view in Directory.GetFiles(Path.Combine(ServerSource, "Views"), "*.cshtml", SearchOption.AllDirectories))
        {
            var target = Path.Combine(ContentRoot, Path.GetRelativePath(ServerSource, view));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(view, target, true);
        }
        builder.UseContentRoot(ContentRoot);
        builder.UseWebRoot(Path.Combine(ServerSource, "wwwroot"));
        // A site finds the controllers in its own assemblies; this one finds the test's, as a caller's.
        builder.ConfigureServices(services => services.AddControllers().AddApplicationPart(typeof(SiteFactory).Assembly));
        builder.UseSetting("ConnectionStrings:umbracoDbDSN", $"Data Source={Path.Combine(ContentRoot, "Umbraco.sqlite.db")};Cache=Shared;Foreign Keys=True;Pooling=True");
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        try { Directory.Delete(ContentRoot, true); } catch (IOException) { }
    }
}

[CollectionDefinition(Name)]
public sealed class SiteCollection : ICollectionFixture<SiteFactory>
{
    public const string Name = "Site";
}
