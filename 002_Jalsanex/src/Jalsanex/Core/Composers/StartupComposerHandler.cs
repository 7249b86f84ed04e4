using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;

namespace Jalsanex.Core.Composers
{
	public class StartupComposerHandler :
		INotificationHandler<UmbracoApplicationStartingNotification>
	{
		private readonly IStateService _stateService;

		public StartupComposerHandler(
				IStateService stateService
			)
		{
			_stateService = stateService;
		}

		public void Handle(UmbracoApplicationStartingNotification notification)
			//  This is a great place to do things like; create cache groups to pre-load items, etc
		{
			// Below Run level, such as during install or upgrade, no cache groups are created.
			if (notification.RuntimeLevel >= Umbraco.Cms.Core.RuntimeLevel.Run)
			{
				//  Create the utility cache group
				_stateService.CacheService.AddCacheGroup("utility", new CacheServiceOptions()
				{
					MaxItemCount = 100
				});

				//  Create the signup cache group
				_stateService.CacheService.AddCacheGroup("signup", new CacheServiceOptions()
				{
					MaxItemCount = 100
				});

				//  Get all the home nodes, as we'll want a separate cache group per home node
				var homeNodes = _stateService.GetAllHomeContentNodes();
				foreach (var homeNode in homeNodes)
				{
					// Each home node gets its own head and content groups, matching the
					// "head"/"content"+key names the controllers use.
					_stateService.CacheService.AddCacheGroup("head" + homeNode.Key.ToString(), new CacheServiceOptions()
					{
						MaxItemCount = 2500
					});

					//  Create a cache group to store static content
					_stateService.CacheService.AddCacheGroup("content" + homeNode.Key.ToString(), new CacheServiceOptions()
					{
						MaxItemCount = 10000
					});
				}
			}
		}
	}
}
