/*
 * Removes unpublished content from the "PageIndex" Examine index, using each entity's integer Id
 * as a string. Nothing is removed unless StateService.GetOnlyHomeNode returns a node. Without a
 * PageIndex, each item is skipped.
 */
using Examine;
using Microsoft.Extensions.Logging;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Cms.Core.Runtime;

namespace Jalsanex.Notifications
{
    public class ContentUnpublishedHandler : INotificationHandler<ContentUnpublishedNotification>
    {
        private IStateService StateService { get; }

        public ContentUnpublishedHandler
        (
            IStateService stateService
        )
        {
            StateService = stateService;
        }

        public void Handle( ContentUnpublishedNotification notification )
        {
            if ( StateService.GetOnlyHomeNode() != null )
            {
                foreach ( var item in notification.UnpublishedEntities )
                {
                    if ( StateService.ExamineManager.TryGetIndex( "PageIndex", out IIndex index ) )
                    {
                        index.DeleteFromIndex( new[] { item.Id.ToString() } );
                    }
                }
            }
        }
    }
}
