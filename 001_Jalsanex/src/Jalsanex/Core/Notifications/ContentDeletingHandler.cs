/*
 * Handles Umbraco's content-deleting notification, which is raised before the deletion is
 * committed, by stepping through each entity in the batch being deleted; the injected state
 * service is kept for the handler's use.
 */
namespace Jalsanex.Core.Notifications
{
    using Jalsanex.Core.Services;
    using Umbraco.Cms.Core.Events;
    using Umbraco.Cms.Core.Models;
    using Umbraco.Cms.Core.Notifications;

    public class ContentDeletingHandler : INotificationHandler<ContentDeletingNotification>
    {
        private IStateService StateService { get; }

        public ContentDeletingHandler(IStateService stateService)
        {
            StateService = stateService;
        }

        public void Handle(ContentDeletingNotification notification)
        {
               foreach(IContent node in notification.DeletedEntities)
            {
            }
        }
    }
}
