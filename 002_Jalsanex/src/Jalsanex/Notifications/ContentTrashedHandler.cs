/*
 * Removes content moved to the recycle bin from the "PageIndex" Examine index, using each moved
 * entity's integer Id as a string. The index is looked up for each item, and items are skipped
 * when that index does not exist.
 */
using Examine;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Cms.Core.Runtime;

namespace Jalsanex.Notifications
{
    public class ContentTrashedHandler : INotificationHandler<ContentMovedToRecycleBinNotification>
    {
        private IStateService StateService { get; }

        public ContentTrashedHandler
        (
            IStateService stateService
        )
        {
            StateService = stateService;
        }

        public void Handle( ContentMovedToRecycleBinNotification notification )
        {
            foreach ( var item in notification.MoveInfoCollection )
            {
                if ( StateService.ExamineManager.TryGetIndex( "PageIndex", out IIndex index ) )
                {
                    index.DeleteFromIndex( new[] { item.Entity.Id.ToString() } );
                }
            }
        }
    }
}
