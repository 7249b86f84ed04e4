/*
 * Exercises the site's HTTP endpoints and its media and content save handlers through the shared
 * SiteFactory host. Each test creates media or content through the Umbraco services, then either
 * requests it through an in-memory client or reads it back to check the values the save handlers
 * wrote. All tests share one running site, so each one names its items with fresh GUIDs and resets
 * in a finally block any configuration it changes. Png and SetFile build image bytes and attach
 * them to a media property the way the back office does, before MediaService.Save runs the
 * handlers.
 */
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Umbraco.Cms.Core.IO;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;
using Umbraco.Extensions;

namespace Jalsanex.Tests;

/// <summary>
/// Tests in one xUnit collection share a single SiteFactory instance and do not run in parallel
/// with each other, so a configuration change made here stays visible to later tests until it is
/// reset.
/// </summary>
[Collection(SiteCollection.Name)]
public class EndpointsTests(SiteFactory site)
{
    /// <summary>
    /// The key the utility endpoints accept while Jalsanex:UtilityApiKey is unset, as the
    /// clear-caches test below shows.
    /// </summary>
    private const string UtilityKey = "YOUR_UTILITY_API_KEY";

    /// <summary>
    /// Resolved from the site's root provider on every access rather than held in a field.
    /// </summary>
    private IMediaService MediaService => site.Services.GetRequiredService<IMediaService>();

    private IContentService ContentService => site.Services.GetRequiredService<IContentService>();

    [Fact]
    public async Task DownloadStreamsTheMediaFileWithItsType()
    {
        // A blank 4 by 2 image. Its exact bytes are later compared with the response body, so the
        // endpoint must stream the stored file unchanged.
        var png = Png(4, 2);
        // Parent id -1 puts the media at the root of the media tree; "Image" is the media type
        // alias.
        var media = MediaService.CreateMedia("pixel", -1, "Image");
        SetFile(media, "umbracoFile", "pixel.png", png);
        MediaService.Save(media);

        // The download endpoint looks the media up by its GUID key, not by its integer id.
        var response = await site.CreateClient().GetAsync($"/umbraco/api/download/file?key={media.Key}");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("image/png", response.Content.Headers.ContentType?.MediaType);
        Assert.Equal(png, await response.Content.ReadAsByteArrayAsync());
    }

    /// <summary>
    /// A key that does not parse as a GUID gives 400, while a well-formed GUID that matches no
    /// media gives 404.
    /// </summary>
    [Theory]
    [InlineData("not-a-guid", HttpStatusCode.BadRequest)]
    [InlineData("6f1d3c8e-6a0b-4a43-9e26-7d6f0b5c2a11", HttpStatusCode.NotFound)]
    public async Task DownloadRefusesBadKeys(string key, HttpStatusCode status)
    {
        var response = await site.CreateClient().GetAsync($"/umbraco/api/download/file?key={key}");

        Assert.Equal(status, response.StatusCode);
    }

    [Fact]
    public async Task ClearCachesEmptiesTheImageCacheAndStatusReportsDone()
    {
        // The image cache folder under the content root; a file is planted in it so that its
        // removal can be checked.
        var cache = Path.Combine(site.ContentRoot, "umbraco", "Data", "TEMP", "MediaCache");
        Directory.CreateDirectory(cache);
        System.IO.File.WriteAllText(Path.Combine(cache, "old.webp"), "x");
        var client = site.CreateClient();

        // Status is queried after the clear and for the clearcaches endpoint by name, so it
        // reports the outcome of the call just made.
        var cleared = JsonNode.Parse(await client.GetStringAsync($"/umbraco/api/utility/clearcaches?key={UtilityKey}"))!;
        var status = JsonNode.Parse(await client.GetStringAsync($"/umbraco/api/utility/status?key={UtilityKey}&endpoint=clearcaches"))!;

        Assert.Equal("", cleared["details"]!.GetValue<string>());
        Assert.False(System.IO.File.Exists(Path.Combine(cache, "old.webp")));
        Assert.Equal("Done", status["details"]!.GetValue<string>());

        // A site's own key in Jalsanex:UtilityApiKey replaces the default one.
        var configuration = site.Services.GetRequiredService<IConfiguration>();
        // Writes into the live configuration the running site reads; the finally block sets it
        // back to null so later tests get the default key again.
        configuration["Jalsanex:UtilityApiKey"] = "site-key";
        try
        {
            // Once a site key is set, the default key is refused and the site key is accepted.
            Assert.Equal("Invalid key", JsonNode.Parse(await client.GetStringAsync($"/umbraco/api/utility/status?key={UtilityKey}"))!["details"]!.GetValue<string>());
            Assert.NotEqual("Invalid key", JsonNode.Parse(await client.GetStringAsync($"/umbraco/api/utility/status?key=site-key"))!["details"]!.GetValue<string>());
        }
        finally
        {
            configuration["Jalsanex:UtilityApiKey"] = null;
        }
    }

    [Theory]
    [InlineData("status")]
    [InlineData("abort")]
    [InlineData("clearcaches")]
    public async Task UtilityRefusesAWrongKey(string action)
    {
        // A wrong key is reported in the JSON details field, so the test reads the body instead of
        // checking an HTTP status.
        var body = JsonNode.Parse(await site.CreateClient().GetStringAsync($"/umbraco/api/utility/{action}?key=wrong"))!;

        Assert.Equal("Invalid key", body["details"]!.GetValue<string>());
    }

    [Fact]
    public async Task ThemedImageGetsItsMetadataAndRedirectsToLightOrDark()
    {
        // A short random suffix keeps the permalink unique in the index across runs and tests.
        var permalink = "logo-" + Guid.NewGuid().ToString("N")[..8];
        var media = MediaService.CreateMedia("Logo", -1, "jalsanexThemedImage");
        // Light image 40 by 20 (ratio 40/20 = 2) and dark image 40 by 80 (ratio 40/80 = 0.5).
        SetFile(media, "umbracoFile", "light.png", Png(40, 20));
        SetFile(media, "darkModeImage", "dark.png", Png(40, 80));
        media.SetValue("permalink", permalink);
        MediaService.Save(media);

        // Read back after saving, so the values below are the ones the save handler computed from
        // the two files.
        media = MediaService.GetById(media.Id)!;
        Assert.Equal(2m, media.GetValue<decimal>("aspectRatio"));
        Assert.Equal(40, media.GetValue<int>("darkModeWidth"));
        Assert.Equal(80, media.GetValue<int>("darkModeHeight"));
        Assert.Equal(0.5m, media.GetValue<decimal>("darkModeAspectRatio"));

        // Redirects are not followed, so the Location header of each answer can be inspected.
        var client = site.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        HttpResponseMessage dark = null!;
        // Polls at most 400 times at 250 ms, about 100 seconds, until the dark route stops
        // answering 404.
        for (var i = 0; i < 400; i++)
        {
            // The external index takes the media in the background, after the rebuild Umbraco
            // queues for a minute after the first request.
            dark = await client.GetAsync($"/themedimage/{permalink}/dark");
            if (dark.StatusCode != HttpStatusCode.NotFound) break;
            await Task.Delay(250);
        }

        // Sent only after the dark route answers, since both routes depend on the same indexed
        // media.
        var light = await client.GetAsync($"/themedimage/{permalink}/light?width=20");
        var darkResized = await client.GetAsync($"/themedimage/{permalink}/dark?width=20");

        Assert.Equal(HttpStatusCode.Redirect, dark.StatusCode);
        Assert.EndsWith("/dark.png", dark.Headers.Location!.ToString());
        // The light redirect carries the requested width, a quality of 90 and an hmac signature.
        Assert.Contains("/light.png?width=20&quality=90&hmac=", light.Headers.Location!.ToString());
        // The image processor applies the width only to a URL signed with the site's HMAC key.
        Assert.Equal(new Size(20, 10), Image.Identify(await client.GetByteArrayAsync(light.Headers.Location)).Size);
        Assert.Equal(new Size(20, 40), Image.Identify(await client.GetByteArrayAsync(darkResized.Headers.Location)).Size);
    }

    [Fact]
    public void ThemedSvgWithAZeroHeightIsSavedWithNoAspectRatio()
    {
        // An SVG whose height is 0: its width is still read as 10, but the aspect ratio is stored
        // as 0.
        var media = MediaService.CreateMedia("Rule", -1, "jalsanexThemedImage");
        SetFile(media, "umbracoFile", "rule.svg", "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"10px\" height=\"0px\"/>"u8.ToArray());
        MediaService.Save(media);

        media = MediaService.GetById(media.Id)!;
        Assert.Equal(10, media.GetValue<int>("umbracoWidth"));
        Assert.Equal(0m, media.GetValue<decimal>("aspectRatio"));
    }

    [Fact]
    public void SavedCategoryGetsItsSegmentsAndSettingsTheirAccessKeyUrls()
    {
        // Gathers every content node: each root followed by up to 1000 of its descendants.
        var all = ContentService.GetRootContent().SelectMany(r => ContentService.GetPagedDescendants(r.Id, 0, 1000, out _).Prepend(r)).ToList();
        // The category is created under the first node of type jalsanexCategories.
        var category = ContentService.Create("Shoes", all.First(c => c.ContentType.Alias == "jalsanexCategories").Key, "jalsanexCategory");
        // The save splits this culture name at the colon into two trimmed segments, which the test
        // expects stored one per line: "Shoes" and "Men".
        category.SetCultureName("Shoes : Men", "en-US");
        ContentService.Save(category);

        var settings = all.First(c => c.ContentType.Alias == "jalsanexSettings");
        var types = site.Services.GetRequiredService<IContentTypeService>();
        // One block key ties together the layout entry, the contentData entry and the expose entry
        // of the block list value.
        var blockKey = Guid.NewGuid();
        settings.SetValue("siteAccessKeys", new JsonObject
        {
            ["layout"] = new JsonObject { ["Umbraco.BlockList"] = new JsonArray(new JsonObject { ["contentKey"] = blockKey }) },
            ["contentData"] = new JsonArray(new JsonObject
            {
                ["contentTypeKey"] = types.Get("jalsanexSiteAccessKey")!.Key,
                ["key"] = blockKey,
                ["values"] = new JsonArray(
                    new JsonObject { ["alias"] = "accessKey", ["value"] = "preview42" },
                    new JsonObject { ["alias"] = "expirationDate", ["value"] = DateTime.UtcNow.AddDays(3).ToString("yyyy-MM-dd HH:mm:ss") }),
            }),
            ["settingsData"] = new JsonArray(),
            ["expose"] = new JsonArray(new JsonObject { ["contentKey"] = blockKey, ["culture"] = null, ["segment"] = null }),
        }.ToJsonString());
        // The save adds the unexpired access key to validSiteAccessKeyURLs, where it appears in
        // bold.
        ContentService.Save(settings);

        // The segments are joined with Environment.NewLine, so the expected value depends on the
        // platform running the test.
        Assert.Equal("Shoes" + Environment.NewLine + "Men", ContentService.GetById(category.Id)!.GetValue<string>("segments", "en-US"));
        Assert.Contains("<strong>preview42</strong>", ContentService.GetById(settings.Id)!.GetValue<string>("validSiteAccessKeyURLs"));
    }

    /// <summary>
    /// Encodes a blank RGBA image of the given size as PNG bytes in memory.
    /// </summary>
    private static byte[] Png(int width, int height)
    {
        using var image = new Image<Rgba32>(width, height);
        using var stream = new MemoryStream();
        image.SaveAsPng(stream);
        return stream.ToArray();
    }

    /// <summary>
    /// Hands the bytes to the media file manager through the Umbraco SetValue extension, which
    /// stores the file and sets the property to its path.
    /// </summary>
    private void SetFile(IMedia media, string alias, string filename, byte[] bytes)
    {
        using var stream = new MemoryStream(bytes);
        media.SetValue(site.Services.GetRequiredService<MediaFileManager>(), site.Services.GetRequiredService<MediaUrlGeneratorCollection>(),
            site.Services.GetRequiredService<IShortStringHelper>(), site.Services.GetRequiredService<IContentTypeBaseServiceProvider>(), alias, filename, stream);

        // An image cropper keeps its value as the back office stores it: { "src": ... }.
        if (media.Properties[alias]!.PropertyType.PropertyEditorAlias == "Umbraco.ImageCropper")
        {
            // Wraps the stored path as {"src": path}, the shape an image cropper property holds.
            media.SetValue(alias, new JsonObject { ["src"] = media.GetValue<string>(alias) }.ToJsonString());
        }
    }
}
