/*
 * Acts as the last-chance content finder. When routing finds no page, it looks under the state
 * service's current Home node for the first child whose content type alias is "fourOhFourPage" and
 * routes the request there. If none is found, it clears the request's content and reports failure.
 */
using System.Linq;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Routing;
using Jalsanex.Core.Services;

namespace Jalsanex.Core.Composers
{
	public class PageNotFoundFinder : IContentLastChanceFinder
	{
		private readonly IStateService _stateService;
		public PageNotFoundFinder(IStateService stateService)
		{
			_stateService = stateService;
		}

		public bool TryFindContent(IPublishedRequestBuilder contentRequest)
		{
			var success = false;

			//  Now attempt the 404 page
			var errorPage = (PublishedContentWrapped)_stateService.Home;
			// A null Home short-circuits to a null node. The explicit cast on the line above
			// throws InvalidCastException if Home is some other non-null type.
			var node = errorPage?.Children.FirstOrDefault(f => f.ContentType.Alias == "fourOhFourPage");
			if (node != null)
			{
				contentRequest.SetPublishedContent(node);
				success = true;
			}

			//  If we haven't done it yet, at least reset it off to nothing
			if (!success)
			{
				contentRequest.SetPublishedContent(null);
			}

			// The result follows what the request actually holds, so it is true only when a 404
			// node was set.
			return contentRequest.PublishedContent != null;
		}
	}
}
