/*
 * Receives each content-saving notification and walks the saved entities without changing them or
 * the save.
 */
using Microsoft.Extensions.Logging;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;

namespace Jalsanex.Notifications
{
    public class ContentSavingHandler : INotificationHandler<ContentSavingNotification>
    {
        private IStateService StateService { get; }

        public ContentSavingHandler( IStateService stateService )
        {
            StateService = stateService;
        }

        public void Handle( ContentSavingNotification notification )
        {
            foreach ( var item in notification.SavedEntities )
            {
            }
        }
    }
}
