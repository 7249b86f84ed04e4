/*
 * Removes each deleted content item from the Examine index named PageIndex when Umbraco raises its
 * content-deleting notification, using the Examine manager exposed by the state service.
 */
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Extensions;

namespace Jalsanex.Core.Notifications
{
    public class ContentDeletingHandler : INotificationHandler<ContentDeletingNotification>
    {
        private Jalsanex.Core.Services.IStateService StateService { get; }

        public ContentDeletingHandler(Jalsanex.Core.Services.IStateService stateService)
        {
            StateService = stateService;
        }

        public void Handle(ContentDeletingNotification notification)
        {
            foreach (Umbraco.Cms.Core.Models.IContent content in notification.DeletedEntities)
            {
                // If no index named PageIndex is registered, the item is skipped silently; the
                // index is looked up again for every item.
                if (StateService.ExamineManager.TryGetIndex("PageIndex", out var page))
                {
                    page.DeleteFromIndex(new[] { content.Id.ToString() });
                }
            }
        }
    }
}
