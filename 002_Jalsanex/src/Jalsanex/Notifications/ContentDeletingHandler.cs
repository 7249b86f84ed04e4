/*
 * Removes each content item being deleted from the "PageIndex" Examine index. The index is looked
 * up again for each item. If no index by that name exists, the deletion goes ahead with nothing
 * removed. Entries are addressed by the node's integer Id as a string.
 */
using Examine;
using Microsoft.Extensions.Logging;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Cms.Core.Runtime;

namespace Jalsanex.Notifications
{
    public class ContentDeletingHandler : INotificationHandler<ContentDeletingNotification>
    {
        private IStateService StateService { get; }

        public ContentDeletingHandler
        (
            IStateService stateService
        )
        {
            StateService = stateService;
        }

        public void Handle( ContentDeletingNotification notification )
        {
            foreach ( var item in notification.DeletedEntities )
            {
                if ( StateService.ExamineManager.TryGetIndex( "PageIndex", out IIndex index ) )
                {
                    index.DeleteFromIndex( new[] { item.Id.ToString() } );
                }
            }
        }
    }
}
