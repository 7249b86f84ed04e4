/*
 * Integration tests of the Examine external index and of the QuickSearch helper against the
 * running site. Web starts the host and builds a WebAppService from the GlobalStateService.
 * IndexedAsync then waits until the index holds the home page and its children. The QuickSearch
 * tests build options limited to the content types of those pages and compare the results with the
 * published tree.
 */
using Examine;
using Jalsanex.Helpers;
using Jalsanex.Models.Search;
using Jalsanex.Services;
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex.Tests;

[Collection(SiteCollection.Name)]
public class SearchTests(SiteFactory site)
{
    /// <summary>
    /// Creating a client starts the host before its services are read.
    /// </summary>
    private WebAppService Web()
    {
        site.CreateClient();
        return new WebAppService(site.Services.GetRequiredService<GlobalStateService>());
    }

    /// <summary>
    /// The ExternalIndex is filled in the background after the start (Umbraco rebuilds it with a
    /// delay), so this waits until it holds the home page and its published children.
    /// </summary>
    private async Task<(IPublishedContent Home, List<IPublishedContent> Children, ISearchResults Indexed)> IndexedAsync(WebAppService web)
    {
        // The site must already have a home node with published children.
        var home = web.HomeNode!;
        var children = home.Children().OrderBy(c => c.SortOrder).ToList();
        Assert.NotEmpty(children);

        var searcher = site.Services.GetRequiredService<IExamineManager>().GetIndex(Constants.UmbracoIndexes.ExternalIndexName).Searcher;
        // Polls once a second for up to 241 tries. On the last try it returns whatever is indexed,
        // so the asserts then fail instead of the wait never ending.
        for (var i = 0; ; i++)
        {
            // A pathPhrase containing the home id matches the home page and every page below it,
            // up to 500 results.
            var indexed = searcher.CreateQuery("content").Field("pathPhrase", home.Id.ToString()).Execute(new Examine.Search.QueryOptions(0, 500));
            if (children.Append(home).All(p => indexed.Any(r => r.Id == p.Id.ToString())) || i == 240)
            {
                return (home, children, indexed);
            }

            await Task.Delay(1000);
        }
    }

    /// <summary>
    /// Limits a search to the distinct content types of the given pages.
    /// </summary>
    private static QuickSearchOptions Options(WebAppService web, IEnumerable<IPublishedContent> pages) =>
        new() { WebAppSettings = web, ContentTypeAliases = pages.Select(p => p.ContentType.Alias).Distinct().ToList() };

    [Fact]
    public async Task PublishedPagesAreInTheExternalIndexWithTheirPathPhrase()
    {
        var (home, children, indexed) = await IndexedAsync(Web());

        Assert.Contains(indexed, r => r.Id == home.Id.ToString());
        Assert.All(children, c => Assert.Contains(indexed, r => r.Id == c.Id.ToString()));
        // pathPhrase is the path with commas turned into spaces; for example, "-1,1050,1062"
        // becomes "-1 1050 1062".
        Assert.All(indexed, r => Assert.Equal(r.Values["path"].Replace(",", " "), r.Values["pathPhrase"]));
    }

    [Fact]
    public async Task QuickSearchReturnsTheMatchingPagesInOrder()
    {
        var web = Web();
        var (home, children, _) = await IndexedAsync(web);

        // Ancestor (pathPhrase) and numeric (level) filters, newest sort order first.
        var options = Options(web, children);
        // The text item limits results to the home subtree, and the level item keeps only direct
        // children.
        options.Querying.Add(new QsTextQueryItem { FieldName = "pathPhrase", Value = home.Id.ToString() });
        options.Querying.Add(new QsIntQueryItem { FieldName = "level", Value = home.Level + 1 });
        options.Ordering.Add(new QsOrderBy { FieldName = "sortOrder", SortType = QsOrderBy.OrderSortType.Integer, Direction = Direction.Descending });
        var results = new QuickSearch(options).GetResults();
        // Descending sortOrder must give the children in reverse of their tree order.
        Assert.Equal(children.Select(c => c.Id).Reverse(), results.Select(r => r.PubContent!.Id));

        // A negated numeric item keeps everything but that level; a text item matches the name.
        options = Options(web, children.Append(home));
        // Negate keeps every level except the home page's level.
        options.Querying.Add(new QsIntQueryItem { FieldName = "level", Value = home.Level, Negate = true });
        options.Querying.Add(new QsTextQueryItem { FieldName = "nodeName", Value = children[^1].Name });
        results = new QuickSearch(options).GetResults();
        Assert.Contains(results, r => r.PubContent!.Id == children[^1].Id);
        Assert.DoesNotContain(results, r => r.PubContent!.Id == home.Id);
    }

    [Fact]
    public async Task QuickSearchWithoutQueryItems()
    {
        var web = Web();
        var (home, children, _) = await IndexedAsync(web);

        // Only the content types filter: every indexed page of those types.
        var results = new QuickSearch(Options(web, children)).GetResults();
        // With no query items, only the content types filter applies.
        Assert.All(children, c => Assert.Contains(results, r => r.PubContent!.Id == c.Id));

        // No filter at all: every indexed page.
        results = new QuickSearch(new QuickSearchOptions { WebAppSettings = web }).GetResults();
        Assert.Contains(results, r => r.PubContent!.Id == home.Id);
        Assert.All(children, c => Assert.Contains(results, r => r.PubContent!.Id == c.Id));

        // Without WebAppSettings nothing is searched.
        Assert.Empty(new QuickSearch(new QuickSearchOptions()).GetResults());
    }
}
