/*
 * Makes PageNotFoundFinder the content finder Umbraco falls back to when nothing else matches.
 */
using Umbraco.Cms.Core.Composing;
using Umbraco.Cms.Core.DependencyInjection;
using Umbraco.Extensions;

namespace Jalsanex.Composers;

public sealed class PageNotFoundComposer : IComposer
{
    public void Compose(IUmbracoBuilder builder) => builder.SetContentLastChanceFinder<PageNotFoundFinder>();
}
