/*
 * Integration tests that edit content in the running site through IContentService, publish it,
 * fetch pages with an HTTP client and check the returned HTML. All classes in the Site collection
 * share one SiteFactory and its database. For that reason, each test that changes content does so
 * before its request and clears its values or deletes its nodes in a finally block. Publish writes
 * the values and fails the test if publishing fails. BlockList builds the JSON stored by a block
 * list property.
 */
using System.Net;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;

namespace Jalsanex.Tests;

[Collection(SiteCollection.Name)]
public class PagesTests(SiteFactory site)
{
    /// <summary>
    /// Resolved from the site's service provider on each use, so it works whenever the host has
    /// started.
    /// </summary>
    private IContentService Content => site.Services.GetRequiredService<IContentService>();

    /// <summary>
    /// Looked up afresh on every read, so each read returns a new IContent; First throws if no root
    /// node has the home page type.
    /// </summary>
    private IContent Home => Content.GetRootContent().First(c => c.ContentType.Alias == Identifiers.HomePage.Alias);

    /// <summary>
    /// Only the first 100 children of the home page are searched for the settings node.
    /// </summary>
    private IContent Settings => Content.GetPagedChildren(Home.Id, 0, 100, out _).First(c => c.ContentType.Alias == Identifiers.Settings.Alias);

    // Sets the values (for every culture where the property varies) and publishes the node.
    private void Publish(IContent node, params (string Alias, object? Value)[] values)
    {
        foreach (var (alias, value) in values)
        {
            // A culture-variant property is written once for each culture the node has, so every
            // culture shows the same test value; invariant properties take a single value.
            if (node.Properties[alias]!.PropertyType.VariesByCulture())
                foreach (var culture in node.AvailableCultures) node.SetValue(alias, value, culture);
            else
                node.SetValue(alias, value);
        }
        // The node is saved before publishing, and "*" publishes all of its cultures.
        Content.Save(node);
        var result = Content.Publish(node, ["*"]);
        // The publish result type becomes the failure message, so a failed publish names its
        // reason.
        Assert.True(result.Success, result.Result.ToString());
    }

    /// <summary>
    /// Builds one block list holding one content block and, when settingsTypeKey is given, one
    /// settings block; settings must then be non-null. New keys are made on each call. The layout
    /// links the settings only when a settings type is given, and settingsData stays empty
    /// otherwise. Every value, and the expose entry, is invariant (culture and segment null).
    /// </summary>
    private static string BlockList(Guid contentTypeKey, Dictionary<string, object?> values, Guid? settingsTypeKey = null, Dictionary<string, object?>? settings = null)
    {
        var contentKey = Guid.NewGuid();
        var settingsKey = Guid.NewGuid();
        // Shapes one block item: its type key, its own key and its values as alias and value
        // pairs.
        static object Data(Guid type, Guid key, Dictionary<string, object?> values) => new
        {
            contentTypeKey = type,
            key,
            values = values.Select(v => new { alias = v.Key, value = v.Value, culture = (string?)null, segment = (string?)null })
        };
        return JsonSerializer.Serialize(new
        {
            layout = new Dictionary<string, object> { ["Umbraco.BlockList"] = new[] { new { contentKey, settingsKey = settingsTypeKey is null ? (Guid?)null : settingsKey } } },
            contentData = new[] { Data(contentTypeKey, contentKey, values) },
            settingsData = settingsTypeKey is null ? [] : new[] { Data(settingsTypeKey.Value, settingsKey, settings!) },
            expose = new[] { new { contentKey, culture = (string?)null, segment = (string?)null } }
        });
    }

    /// <summary>
    /// Covers nesting: the home block picks the "Greeting" shared block, whose own block picks
    /// "Inner", so both sections must render.
    /// </summary>
    [Fact]
    public async Task HomePageRendersItsPropertiesBlocksAndComponents()
    {
        // A shared block (holding one more block) picked by a block on the home page.
        var sharedBlocks = Content.GetPagedChildren(Settings.Id, 0, 100, out _).First(c => c.ContentType.Alias == Identifiers.SharedBlocks.Alias);
        // Inner is published first so that its Udi can be stored in the outer shared block.
        var inner = Content.Create("Inner", sharedBlocks.Id, Identifiers.SharedBlock.Alias);
        inner.SetCultureName("Inner", "en-US");
        Publish(inner);
        var shared = Content.Create("Greeting", sharedBlocks.Id, Identifiers.SharedBlock.Alias);
        shared.SetCultureName("Greeting", "en-US");
        // The outer shared block's block list picks Inner, and its settings give it the static id
        // "inner-block".
        Publish(shared, ("contentBlocks", BlockList(Identifiers.SharedBlockBlock[0], new() { ["blockName"] = "Inner", ["sharedBlock"] = inner.GetUdi().ToString() },
            Identifiers.BlockSettings[0], new() { ["jalsanexStaticId"] = "inner-block" })));
        // Held in a variable so the finally block resets the same node that was edited.
        var home = Home;
        Publish(home,
            ("metaTitle", "Welcome {{year}}"),
            ("metaDescription", "About us"),
            ("blockContent", BlockList(Identifiers.SharedBlockBlock[0], new() { ["blockName"] = "Greeting", ["sharedBlock"] = shared.GetUdi().ToString() },
                Identifiers.BlockSettings[0], new() { ["jalsanexStaticId"] = "greeting-block", ["jalsanexAnchorText"] = "Hello There" })));
        // Everything after the edits runs inside try, so the content is restored even when an
        // assertion fails.
        try
        {
            var html = await site.CreateClient().GetStringAsync("/");

            // The {{year}} short code in the meta title is expected to render as the current year.
            Assert.Contains($"<title>Welcome {DateTime.Now.Year}</title>", html);
            Assert.Contains("<meta name=\"description\" content=\"About us\" />", html);
            // The anchor text "Hello There" is expected as the id "hello-there".
            Assert.Contains("<a id=\"hello-there\"></a>", html);
            Assert.Contains("<section id=\"greeting-block\" class=\"shared-block\">", html);
            Assert.Contains("<section id=\"inner-block\" class=\"shared-block\">", html);
            // Only the start of the integrity attribute is checked, not the hash value.
            Assert.Contains("<script src=\"/js/cookie-policy-banner.js\" integrity=\"sha256-", html);
            Assert.Contains("id=\"theme-switcher\"", html);
            Assert.Contains("id=\"cookie-policy-banner\"", html);
        }
        finally
        {
            // Null clears the three home values again; the two shared blocks are removed after
            // that.
            Publish(home, ("metaTitle", null), ("metaDescription", null), ("blockContent", null));
            Content.Delete(shared);
            Content.Delete(inner);
        }
    }

    /// <summary>
    /// The short code motto's value contains {{motto}}. "Our {{motto}}" must become "Our Always
    /// {{motto}}": one replacement, with the inner token left as it is.
    /// </summary>
    [Fact]
    public async Task ShortCodeWhoseValueHoldsItselfIsExpandedOnce()
    {
        // Short codes live under a node of the ShortCodes type among the settings node's children.
        var shortCodes = Content.GetPagedChildren(Settings.Id, 0, 100, out _).First(c => c.ContentType.Alias == Identifiers.ShortCodes.Alias);
        var motto = Content.Create("motto", shortCodes.Id, Identifiers.ShortCode.Alias);
        motto.SetCultureName("motto", "en-US");
        Publish(motto, ("value", "Always {{motto}}"));
        var home = Home;
        Publish(home, ("metaTitle", "Our {{motto}}"));
        try
        {
            Assert.Contains("<title>Our Always {{motto}}</title>", await site.CreateClient().GetStringAsync("/"));
        }
        finally
        {
            Publish(home, ("metaTitle", null));
            Content.Delete(motto);
        }
    }

    /// <summary>
    /// Code that asks for no agreement shows without a cookie. Code that asks for agreement shows
    /// only with consent "all", and not with "required" or with no cookie.
    /// </summary>
    [Theory]
    [InlineData(false, null, true)]
    [InlineData(true, null, false)]
    [InlineData(true, "all", true)]
    [InlineData(true, "required", false)]
    public async Task InjectedCodeNeedsConsentWhenItAsksForIt(bool requiresAgreement, string? consent, bool shown)
    {
        var home = Home;
        Publish(home, ("isolatedInjectedCode", BlockList(Identifiers.InjectableCode[0], new()
        {
            ["blockName"] = "Tag", ["location"] = "Before </head>", ["environment"] = "All",
            ["requiresVisitorAgreement"] = requiresAgreement, ["code"] = "<meta name=\"injected\" content=\"{{year}}\" />"
        })));
        try
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "/");
            // Consent reaches the site as a cookie-consent cookie; null sends no cookie.
            if (consent is not null) request.Headers.Add("Cookie", "cookie-consent=" + consent);
            var html = await (await site.CreateClient().SendAsync(request)).Content.ReadAsStringAsync();
            // Only the head is checked, because the code's location is "Before </head>". Without a
            // </head>, IndexOf gives -1 and the range throws.
            var head = html[..html.IndexOf("</head>")];

            // The {{year}} short code inside the injected code is expected to be expanded too.
            Assert.Equal(shown, head.Contains($"<meta name=\"injected\" content=\"{DateTime.Now.Year}\" />"));
        }
        finally
        {
            Publish(home, ("isolatedInjectedCode", null));
        }
    }

    /// <summary>
    /// Either consent choice removes the banner, while the theme switcher stays.
    /// </summary>
    [Theory]
    [InlineData("all")]
    [InlineData("required")]
    public async Task CookieBannerIsGoneOnceTheVisitorHasChosen(string consent)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, "/");
        request.Headers.Add("Cookie", "cookie-consent=" + consent);

        var html = await (await site.CreateClient().SendAsync(request)).Content.ReadAsStringAsync();

        Assert.Contains("id=\"theme-switcher\"", html);
        Assert.DoesNotContain("id=\"cookie-policy-banner\"", html);
    }

    [Fact]
    public async Task XmlSiteMapListsThePagesAllowedInSearch()
    {
        var home = Home;
        // Search indexing is turned on for the home page so that it appears in the sitemap.
        Publish(home, ("allowSearchIndexing", true));
        try
        {
            var response = await site.CreateClient().GetAsync("/xml-site-map/");
            var xml = await response.Content.ReadAsStringAsync();

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("application/xml", response.Content.Headers.ContentType?.MediaType);
            Assert.StartsWith("<?xml", xml);
            // The test client's base address is localhost, so the home page is listed as its root
            // URL.
            Assert.Contains("://localhost/</loc>", xml);
            // Pages without search indexing (page not found, the sitemap itself) stay out.
            Assert.DoesNotContain("page-not-found", xml);
            Assert.DoesNotContain("xml-site-map", xml);
        }
        finally
        {
            // Null restores the home page's earlier value.
            Publish(home, ("allowSearchIndexing", null));
        }
    }

    [Fact]
    public async Task UnknownUrlAnswersWithThePageNotFoundContent()
    {
        // The unknown path must return a 404 status together with the page-not-found content.
        var response = await site.CreateClient().GetAsync("/no-such-page/");

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.Contains("<h1>Page Not Found</h1>", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task SiteAccessKeyRefusesVisitorsWithoutIt()
    {
        var settings = Settings;
        // A single access key block with the key "let-me-in" is published on the settings node.
        Publish(settings, ("siteAccessKeys", BlockList(Identifiers.SiteAccessKey[0], new() { ["accessKey"] = "let-me-in" })));
        try
        {
            // The same client is used for both requests, so the cookie from the key URL is sent on
            // the redirect.
            var client = site.CreateClient();

            var refused = await client.GetAsync("/");
            Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
            Assert.Contains("Access denied", await refused.Content.ReadAsStringAsync());

            // The key URL sets the cookie and redirects home, which then shows.
            var admitted = await client.GetAsync("/let-me-in");
            Assert.Equal(HttpStatusCode.OK, admitted.StatusCode);
            // RequestMessage is the last request after the redirect was followed, so its path
            // shows where the visitor ended up.
            Assert.Equal("/", admitted.RequestMessage!.RequestUri!.AbsolutePath);
            Assert.Contains("<h1>Home Page</h1>", await admitted.Content.ReadAsStringAsync());
        }
        finally
        {
            Publish(settings, ("siteAccessKeys", null));
        }
    }
}
