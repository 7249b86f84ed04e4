using System.Text.Json;
using System.Text.Json.Nodes;
using Jalsanex.Extensions;

namespace Jalsanex.Tests;

public class SiteServicesTests
{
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
        var json = JsonDocument.Parse("""{"pages":[{"title":"Home"},{"title":"About"}]}""").RootElement;

        Assert.Equal(["Home", "About"], json.GetValue<string[]>("$.pages[*].title")!);
        Assert.Equal(2, json.GetValue<JsonArray>("$.pages.*")!.Count);
    }
}
