/*
 * When content is moved to the recycle bin, removes each moved item from the "PageIndex" Examine
 * index by its numeric id, so trashed pages drop out of that index. Nothing happens if the index
 * is not registered.
 */
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;

namespace Jalsanex.Core.Notifications
{
    public class ContentTrashedHandler : INotificationHandler<ContentMovedToRecycleBinNotification>
    {
        public ContentTrashedHandler(IStateService stateService)
        {
            StateService = stateService;
        }

        IStateService StateService { get; }

        public void Handle(ContentMovedToRecycleBinNotification notification)
        {
            foreach (var node in notification.MoveInfoCollection)
            {
                if (StateService.ExamineManager.TryGetIndex("PageIndex", out Examine.IIndex pageIndex))
                {
                    pageIndex.DeleteFromIndex(new[] { node.Entity.Id.ToString() });
                }
            }
        }
    }
}
