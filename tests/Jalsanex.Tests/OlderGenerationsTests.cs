/*
 * Tests helpers and models that run without a started site, each building its input in memory and
 * checking it only through assertions. The block list test parses a two-level block list whose
 * inner list is stored as an escaped JSON string, edits it, and reads it back again. The other
 * tests feed small tables of inputs through string extensions, a validity flag, a property bag
 * that must keep value types across serialization, and a table-settings lookup.
 */
using Jalsanex.Core.Halide;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Models;
using Newtonsoft.Json.Linq;

namespace Jalsanex.Tests;

public class OlderGenerationsTests
{
    /// <summary>
    /// Fixed UDI and type-key strings, so that parsed values can be compared to them as plain
    /// strings.
    /// </summary>
    private const string Outer = "umb://element/11111111111111111111111111111111";
    private const string OuterSettings = "umb://element/22222222222222222222222222222222";
    private const string Inner = "umb://element/33333333333333333333333333333333";
    private const string TypeKey = "44444444-4444-4444-4444-444444444444";

    [Fact]
    public void ContentBlockListFindsAndRemovesBlocksThroughAJsonRoundTrip()
    {
        // The inner block list is serialized again at the outer "blocks" value, so it reaches the
        // parser as a JSON string inside JSON rather than as a nested object.
        var nested = $$"""{"layout":{"Umbraco.BlockList":[{"contentUdi":"{{Inner}}"}]},"settingsData":[],"contentData":[{"contentTypeKey":"{{TypeKey}}","udi":"{{Inner}}","title":"inner"}]}""";
        var json = $$"""
            {"layout":{"Umbraco.BlockList":[{"contentUdi":"{{Outer}}","settingsUdi":"{{OuterSettings}}"}]},
             "settingsData":[{"contentTypeKey":"{{TypeKey}}","udi":"{{OuterSettings}}","hide":true}],
             "contentData":[{"contentTypeKey":"{{TypeKey}}","udi":"{{Outer}}","title":"outer","blocks":{{System.Text.Json.JsonSerializer.Serialize(nested)}}}]}
            """;

        var list = ContentBlockList.FromJson(json)!;
        // "title" is not a mapped block field, so it is looked up in AdditionalProperties;
        // BlockSettings resolves through the layout's settingsUdi to the matching settingsData
        // entry.
        var outer = list.GetContentBlockFirstOrDefault(b => (string?)b.AdditionalProperties["title"] == "outer")!;
        Assert.Equal(OuterSettings, (string?)outer.BlockSettings["udi"]);
        // The deep search reaches the inner block, which lives only in the outer block's nested
        // list.
        Assert.Equal(Inner, list.GetBlockFirstOrDefaultDeep(b => (string?)b.AdditionalProperties["title"] == "inner")!.Block.Udi.ToString());

        Assert.True(list.RemoveFirstOrNone(b => b.Udi.ToString() == Inner));
        list.AddBlock(outer.Clone());
        list.RemoveBlock(outer);

        var read = ContentBlockList.FromJson(list.ToJson())!;
        var copy = Assert.Single(read.ContentData);
        Assert.NotEqual(Outer, copy.Udi.ToString());
        Assert.Equal("outer", (string?)copy.AdditionalProperties["title"]);
        Assert.Empty(copy.BlockList!.ContentData);
        Assert.True((bool)Assert.Single(read.SettingsData)["hide"]!);
        // The layout entry follows the clone's UDI, so layout and contentData stay in step after
        // the swap.
        Assert.Equal(copy.Udi.ToString(), (string?)Assert.Single(read.Layout.ContentUdi)["contentUdi"]);
        Assert.Null(ContentBlockList.FromJson(""));
    }

    /// <summary>
    /// Special characters get a backslash, but in "&amp;&amp;" only the first ampersand does: "cats
    /// &amp;&amp; dogs" becomes "cats \&amp;&amp; dogs".
    /// </summary>
    [Theory]
    [InlineData("a+b", @"a\+b")]
    [InlineData(@"c:\x/(y)", @"c\:\\x\/\(y\)")]
    [InlineData("cats && dogs", @"cats \&& dogs")]
    [InlineData("", "")]
    public void LuceneHelpersEscapeQuerySyntax(string value, string expected)
    {
        Assert.Equal(expected, value.EscapeLuceneCharacters());
    }

    /// <summary>
    /// The id is read from a watch URL with extra query, a short link or a quoted bare id; a URL it
    /// cannot read is returned unchanged by both helpers.
    /// </summary>
    [Theory]
    [InlineData("https://www.youtube.com/watch?v=dQw4w9WgXcQ&t=5", "dQw4w9WgXcQ", "//www.youtube.com/embed/dQw4w9WgXcQ")]
    [InlineData("https://youtu.be/dQw4w9WgXcQ", "dQw4w9WgXcQ", "//www.youtube.com/embed/dQw4w9WgXcQ")]
    [InlineData("\"dQw4w9WgXcQ\"", "dQw4w9WgXcQ", "//www.youtube.com/embed/dQw4w9WgXcQ")]
    [InlineData("https://example.com/video", "https://example.com/video", "https://example.com/video")]
    public void YouTubeHelpersReadTheVideoIdAndBuildTheEmbedUrl(string url, string id, string embedUrl)
    {
        Assert.Equal(id, url.GetYouTubeVideoId());
        Assert.Equal(embedUrl, url.GetYoutubeUrl());
        Assert.StartsWith($"<iframe src=\"{embedUrl}?rel=0&", url.GetYoutubeEmbedCode());
    }

    [Theory]
    [InlineData("columnCalloutItem", true)]
    [InlineData("", false)]
    public void SyncBlockPickerValueNeedsEveryAlias(string blockAlias, bool valid)
    {
        // Only the block alias varies; an empty one is enough to make the value invalid.
        var value = new SyncBlockPickerValue
        {
            ParentContentTypeAlias = "columnCallout", ParentBlockListPropertyAlias = "pageContent",
            BlockContentTypeAlias = blockAlias, BlockPickerPropertyAlias = "picker", BlockValuePropertyAlias = "value",
            PickerContentTypeAlias = "page", PickerPropertyAlias = "callouts"
        };

        Assert.Equal(valid, value.IsValid);
    }

    [Fact]
    public void DsObjectPropertiesKeepTheirTypesThroughJson()
    {
        var dso = new DsObject();
        // Add returns the object, so calls chain; the short, DateTime and decimal values test type
        // handling after the JSON round trip.
        dso.Add("title", "Hello").Add("count", (short)3).Add("key", Guid.NewGuid())
            .Add("when", new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc)).Add("price", 1.5m);
        dso.AddPropertySet("meta").Add("flag", true);
        dso.AddPropertySetList("items").Add(new DsPropertySet().Add("n", 7L));

        var copy = new DsObject();
        dso.CloneDsObjectTo(copy);
        // The copy's properties come only from serialized text, so equality below proves the types
        // survive.
        copy.Properties = dso.SerializeProperties().DeserializeProperties();

        Assert.True(dso.ObjectsAreEqual(copy));
        // The stored short reads back as an int.
        Assert.Equal(3, copy.Value<int>("count"));
        Assert.Equal(new DateTimeOffset(2024, 5, 1, 8, 0, 0, TimeSpan.Zero), copy["when"].AsDateTimeOffset());
        Assert.True(copy.PropertySet("meta").Value<bool>("flag"));
        // The nested long stays a boxed long; Assert.Equal on objects would fail for an int.
        Assert.Equal(7L, copy.PropertySetList("items")[0]["n"]);
        copy["title"] = "Changed";
        Assert.False(dso.ObjectsAreEqual(copy));

        // A clone's loaded state keeps its own nested lists; an int equals a long of the same
        // value; lists of other lengths differ.
        var clone = new DsObject();
        dso.CloneDsObjectTo(clone);
        clone.PropertySetList("items").Add(new DsPropertySet().Add("n", 8L));
        // The clone's loaded state still holds one item, so it does not share the list the clone
        // just added to.
        Assert.Single((List<DsPropertySet>)clone.OriginalProperties["items"]);
        Assert.True(DsObject.PropertySetsAreEqual(new DsPropertySet().Add("n", 7), new DsPropertySet().Add("n", 7L)));
        // After the add, the list lengths differ (1 against 2), so loaded and current state
        // compare unequal.
        Assert.False(DsObject.PropertySetsAreEqual(clone.OriginalProperties, clone.Properties));
        // A dotted key is refused with a plain Exception.
        Assert.Throws<Exception>(() => dso.Add("a.b", 1));
    }

    [Theory]
    [InlineData("Pages", true)]
    [InlineData("media", false)]
    [InlineData("other", false)]
    public void DataStoreSettingsTellWhichTablesUseLineage(string table, bool expected)
    {
        // "media" leaves UseLineageFeatures at its default, so it reports false as an unlisted
        // table does.
        var settings = new DataStoreSettings
        {
            TableDefinitions = [new() { TableName = "pages", UseLineageFeatures = true }, new() { TableName = "media" }]
        };

        // "Pages" matches "pages", so table names compare without case; an empty name throws
        // rather than returning false.
        Assert.Equal(expected, settings.TableUsesLineageFeatures(table));
        Assert.Throws<Exception>(() => settings.TableUsesLineageFeatures(""));
    }
}
