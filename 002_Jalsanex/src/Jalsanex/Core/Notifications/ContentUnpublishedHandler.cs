/*
 * Removes unpublished items from the "PageIndex" Examine index by their numeric ids. The whole
 * notification is skipped when StateService.GetOnlyHomeNode() returns null, and no removal happens
 * if that index is not registered.
 */
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;

namespace Jalsanex.Core.Notifications
{
    public class ContentUnpublishedHandler : INotificationHandler<ContentUnpublishedNotification>
    {
        public ContentUnpublishedHandler(IStateService stateService)
        {
            StateService = stateService;
        }

        IStateService StateService { get; }

        public void Handle(ContentUnpublishedNotification notification)
        {
            if (StateService.GetOnlyHomeNode() != null)
            {
                foreach (var node in notification.UnpublishedEntities)
                {
                    if (StateService.ExamineManager.TryGetIndex("PageIndex", out Examine.IIndex pageIndex))
                    {
                        // Ids are passed as strings because Examine identifies index entries by
                        // string id.
                        pageIndex.DeleteFromIndex(new[] { node.Id.ToString() });
                    }
                }
            }
        }
    }
}
