/*
 * When no other finder has matched, serves the first descendant of the first root node whose
 * document type is PageNotFoundAlias. If none is found, the request is left without content and
 * the finder returns false.
 */
using System.Threading.Tasks;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Routing;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;

namespace Jalsanex.Composers;

public sealed class PageNotFoundFinder : IContentLastChanceFinder
{
    private readonly GlobalStateService _globalStateService;

    //Handle 404
    public PageNotFoundFinder(GlobalStateService globalStateService)
    {
        _globalStateService = globalStateService;
    }


    public Task<bool> TryFindContent(IPublishedRequestBuilder contentRequest)
    {
        using var ctx = _globalStateService.UmbracoContextFactory.EnsureUmbracoContext();

        bool result = false;

        IPublishedContent notFoundUrl = null;
        if (_globalStateService.PublishedContentQueryAccessor.TryGetValue(out IPublishedContentQuery publishedContentQuery))
        {
            // First() throws when there is no root content. Descendants() does not include the
            // root node itself, so a not-found page placed at root level, or under a later root
            // node, is not found.
            notFoundUrl = publishedContentQuery.ContentAtRoot().First().Descendants()
            .FirstOrDefault(x => x.IsDocumentType(_globalStateService.PageNotFoundAlias));
        }

        if (notFoundUrl != null)
        {
            contentRequest.SetPublishedContent(notFoundUrl);
            result = true;
        }

        if (!result)
        {
            contentRequest.SetPublishedContent(null);
        }

        return Task.FromResult(contentRequest.PublishedContent != null);
    }
}
