/*
 * Receives each publishing notification and walks the entities being published without changing
 * them or the publish.
 */
using Microsoft.Extensions.Logging;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;

namespace Jalsanex.Notifications
{
    public class ContentPublishingHandler : INotificationHandler<ContentPublishingNotification>
    {
        private IStateService StateService { get; }

        public ContentPublishingHandler( IStateService stateService )
        {
            StateService = stateService;
        }

        public void Handle( ContentPublishingNotification notification )
        {
            foreach ( var item in notification.PublishedEntities )
            {
            }
        }
    }
}
