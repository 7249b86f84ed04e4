using Umbraco.Cms.Core.Composing;
using Umbraco.Extensions;

namespace Jalsanex.Core.Composers
{
	public class PageNotFoundComposer : IComposer
	{
		public void Compose(Umbraco.Cms.Core.DependencyInjection.IUmbracoBuilder builder)
		{
			//Normally on route not found Umbraco displays a default umbraco 404 page.
			//this is a way to ensure umbraco never shows its own 404 page and instead uses your umbraco 404 page
			builder.SetContentLastChanceFinder<PageNotFoundFinder>();
		}
	}
}
