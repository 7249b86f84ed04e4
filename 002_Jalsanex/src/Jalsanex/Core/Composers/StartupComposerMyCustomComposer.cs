/*
 * Hooks StartupComposerHandler to the application-starting notification so cache groups exist
 * before any request uses them.
 */
using Umbraco.Cms.Core.Composing;
using Umbraco.Cms.Core.DependencyInjection;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Extensions;

namespace Jalsanex.Core.Composers
{
	public class StartupComposerMyCustomComposer : IComposer
	{
		public void Compose(IUmbracoBuilder builder) => builder.AddNotificationHandler<UmbracoApplicationStartingNotification, StartupComposerHandler>();
	}
}
