/*
 * Runs tests against the shared site started by SiteFactory, covering the settings file written on
 * first start, robots.txt, redirect middleware fed by published settings content, and JSON path
 * and SQL helpers. Tests that edit the shared GlobalStateService or content first make a request
 * or set the content that the middleware reads. Settings-file tests build a separate
 * WebApplication in a subfolder of the content root, so the site's own appsettings.json is only
 * read. The IsPrivateApplication flag is put back in a finally block so later tests see the
 * default.
 */
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Jalsanex.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace Jalsanex.Tests;

/// <summary>
/// Joining the collection gives every test the same SiteFactory instance, and xUnit does not run
/// tests of one collection in parallel.
/// </summary>
[Collection(SiteCollection.Name)]
public class SiteServicesTests(SiteFactory site)
{
    [Fact]
    public async Task FirstStartWritesTheJalsanexDefaultsAndTheServiceReadsThem()
    {
        // The request makes sure the site has started and written appsettings.json before the file
        // is read.
        await site.CreateClient().GetAsync("/robots.txt");

        var jalsanex = JsonNode.Parse(File.ReadAllText(Path.Combine(site.ContentRoot, "appsettings.json")))!["Jalsanex"]!;
        Assert.Equal("XmlSiteMap", (string?)jalsanex["DocumentTypes"]!["XmlSiteMapAlias"]);
        // Only checks that a secret was generated, not its value.
        Assert.False(string.IsNullOrEmpty((string?)jalsanex["Security"]!["Secret128BytesBase64"]));

        // What the first start wrote is what the service runs with, without a second start.
        var globalStateService = site.Services.GetRequiredService<GlobalStateService>();
        Assert.Equal("XmlSiteMap", globalStateService.XmlSiteMapAlias);
        // The service exposes the written settings, here mapping ".map" files to JSON.
        Assert.Equal("application/json", globalStateService.StaticFileMappings[".map"]);
    }

    [Fact]
    public async Task EnsureAppSettingsLeavesACompleteFileUntouched()
    {
        // Starting the site first yields a complete appsettings.json to copy.
        await site.CreateClient().GetAsync("/robots.txt");
        var folder = Path.Combine(site.ContentRoot, "second-start");
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, "appsettings.json");
        File.Copy(Path.Combine(site.ContentRoot, "appsettings.json"), path, true);
        // Both the text and the write time are kept, so a rewrite with identical content still
        // fails the test.
        var written = File.GetLastWriteTimeUtc(path);
        var text = File.ReadAllText(path);

        // A bare application rooted at the copy, so EnsureAppSettings works on that file alone.
        await using var app = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = folder }).Build();
        app.EnsureAppSettings();

        Assert.Equal(text, File.ReadAllText(path));
        Assert.Equal(written, File.GetLastWriteTimeUtc(path));
    }

    [Fact]
    public async Task EnsureAppSettingsFillsASectionThatIsNull()
    {
        var folder = Path.Combine(site.ContentRoot, "null-section");
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, "appsettings.json");
        // A section present but null must be replaced by an object, not skipped as already
        // present.
        File.WriteAllText(path, """{"Jalsanex":{"Caching":null}}""");

        await using var app = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = folder }).Build();
        app.EnsureAppSettings();

        Assert.IsType<JsonObject>(JsonNode.Parse(File.ReadAllText(path))!["Jalsanex"]!["Caching"]);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task RobotsTxtAnswersTheRulesAndNoSitemapForAPrivateSite(bool isPrivate)
    {
        var globalStateService = site.Services.GetRequiredService<GlobalStateService>();
        // The flag lives on the shared service, so it is reset in the finally block whatever the
        // outcome.
        globalStateService.IsPrivateApplication = isPrivate;
        try
        {
            var response = await site.CreateClient().GetAsync("/robots.txt");
            var body = await response.Content.ReadAsStringAsync();

            Assert.Equal("text/plain", response.Content.Headers.ContentType?.MediaType);
            Assert.Contains("User-agent: *", body);
            Assert.Contains("Disallow: /umbraco/", body);
            // The sitemap line, built from the test client's localhost host, appears only for a
            // public site.
            Assert.Equal(!isPrivate, body.Contains("Sitemap: http://localhost/"));
        }
        finally
        {
            globalStateService.IsPrivateApplication = false;
        }
    }

    [Theory]
    [InlineData("/old-page", "new-page", "/new-page/")]
    [InlineData("/Old-Page/?utm=1", "new-page", "/new-page/")]
    [InlineData("/old-page", "shop?tab=2", "/shop?tab=2")]
    public async Task RoutingMiddlewareAppliesAPathRedirectFromTheSettings(string path, string destination, string location)
    {
        var globalStateService = site.Services.GetRequiredService<GlobalStateService>();
        var settingsType = globalStateService.ContentTypeService.Get(Identifiers.Settings.Alias)!;
        // The single node of the Settings content type holds the redirect list.
        var settings = globalStateService.ContentService.GetPagedOfType(settingsType.Id, 0, 1, out _, null).Single();
        settings.SetValue("pathRedirects", RedirectBlock(Identifiers.PathRedirect.NodeKey, "/old-page/", destination, "301"));
        globalStateService.ContentService.Save(settings);
        // Saving alone is not enough; the middleware reads published content.
        globalStateService.ContentService.Publish(settings, ["*"]);

        // Auto-redirect is off so the 301 and its Location header are seen instead of followed.
        var response = await site.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false }).GetAsync(path);

        Assert.Equal(HttpStatusCode.MovedPermanently, response.StatusCode);
        // Traced cases: "/Old-Page/?utm=1" still matches the source "/old-page/", so case and
        // query are ignored; "new-page" becomes "/new-page/", while "shop?tab=2" becomes
        // "/shop?tab=2" with no trailing slash.
        Assert.Equal(location, response.Headers.Location?.OriginalString);
    }

    [Theory]
    [InlineData("301", HttpStatusCode.MovedPermanently)]
    [InlineData("302", HttpStatusCode.Redirect)]
    public async Task RoutingMiddlewareAppliesADomainRedirectFromTheInstalledPlatformSettings(string code, HttpStatusCode expected)
    {
        // The Platform Settings node the install created (at the root of the content tree).
        var globalStateService = site.Services.GetRequiredService<GlobalStateService>();
        var platformSettings = globalStateService.ContentService.GetRootContent().Single(c => c.ContentType.Alias == Identifiers.PlatformSettings.Alias);
        platformSettings.SetValue("domainRedirects", RedirectBlock(Identifiers.DomainRedirect.NodeKey, "old.jalsanex.test", "new.jalsanex.test", code));
        globalStateService.ContentService.Save(platformSettings);
        globalStateService.ContentService.Publish(platformSettings, ["*"]);

        var request = new HttpRequestMessage(HttpMethod.Get, "/about-us/");
        // The Host header is what the domain redirect matches on.
        request.Headers.Host = "old.jalsanex.test";
        var response = await site.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false }).SendAsync(request);

        Assert.Equal(expected, response.StatusCode);
        // The path "/about-us/" is carried over to the new host under http.
        Assert.Equal("http://new.jalsanex.test/about-us/", response.Headers.Location?.OriginalString);
    }

    /// <summary>
    /// Builds a one-block list: layout, contentData and expose all share one new key, and the
    /// values array carries source, destination and code.
    /// </summary>
    private static string RedirectBlock(Guid contentTypeKey, string source, string destination, string code)
    {
        var blockKey = Guid.NewGuid();
        return JsonSerializer.Serialize(new
        {
            layout = new Dictionary<string, object> { ["Umbraco.BlockList"] = new[] { new { contentKey = blockKey } } },
            contentData = new[]
            {
                new
                {
                    contentTypeKey,
                    key = blockKey,
                    values = new[] { new { alias = "source", value = source }, new { alias = "destination", value = destination }, new { alias = "code", value = code } }
                }
            },
            settingsData = Array.Empty<object>(),
            expose = new[] { new { contentKey = blockKey, culture = (string?)null, segment = (string?)null } }
        });
    }

    /// <summary>
    /// Covers dot and bracket notation, an index, a negative index counting from the end (-1 is the
    /// last page), recursive descent, and the supplied default for a missing path; the number 8080
    /// is returned as the string "8080".
    /// </summary>
    [Theory]
    [InlineData("$.site.name", "Jalsanex")]
    [InlineData("$['site']['name']", "Jalsanex")]
    [InlineData("$.pages[1].title", "About")]
    [InlineData("$.pages[-1].title", "Contact")]
    [InlineData("$..port", "8080")]
    [InlineData("$.site.missing", "none")]
    public void GetValueSelectsByJsonPath(string path, string expected)
    {
        var json = JsonDocument.Parse("""{"site":{"name":"Jalsanex","host":{"port":8080}},"pages":[{"title":"Home"},{"title":"About"},{"title":"Contact"}]}""").RootElement;

        Assert.Equal(expected, json.GetValue(path, "none"));
    }

    [Fact]
    public void GetValueCollectsEveryWildcardMatch()
    {
        var json = JsonDocument.Parse("""{"pages":[{"title":"Home","n":1},{"title":"About","n":2}]}""").RootElement;

        // The wildcard gathers every match in order; "pages.*" yields both page objects.
        Assert.Equal(["Home", "About"], json.GetValue<string[]>("$.pages[*].title")!);
        Assert.Equal(2, json.GetValue<JsonArray>("$.pages.*")!.Count);
        // Matches that are not strings give the default; a search that matches nothing gives null.
        Assert.Null(json.GetValue<string[]>("$.pages[*].n"));
        Assert.Null(json.GetProperty("pages").EnumerateArray().GetJsonElementByPropertyValue("$.title", "Contact"));
    }

    [Fact]
    public void JsonNumbersKeepTheirDigitsAndRecastInvariant()
    {
        // The number is returned with the digits as written, not reformatted.
        Assert.Equal("0.123456789", JsonDocument.Parse("""{"ratio":0.123456789}""").RootElement.GetValue<string>("$.ratio"));

        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // German culture uses a comma as decimal separator, so "1.5" parsing as 1.5 shows the
        // recast uses invariant culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Assert.Equal(1.5d, "1.5".ReCastByType("Double"));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void JsonColumnReferencesBecomeSqlColumns()
    {
        // Each "$$.name" reference becomes a bracketed column, "[a]" and "[ab]".
        Assert.Equal("select [a], [ab] from t", Jsons.ProcessJsonColumnReferences("select $$.a, $$.ab from t"));
        // A leading "$$.price:decimal(18,2)" line declares a typed column, which becomes a WITH
        // entry mapping "[price]" to the path "$.price".
        Assert.Contains("with ([price] decimal(18,2) '$.price')", Jsons.GenerateQueryOuterApplyStatements("$$.price:decimal(18,2)\nselect [price] from t"));
    }
}
