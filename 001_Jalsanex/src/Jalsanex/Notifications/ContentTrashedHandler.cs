/*
 * Runs when content is moved to the recycle bin. For each trashed jalsanexFormSubmission, the
 * notification state is read under the entity key's string form to get the former parent's int id.
 * That parent is resolved through a scoped IPublishedContentQuery and its submission count is
 * recalculated. After the loop, the web app content cache is cleared.
 */
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Jalsanex.Services;
using Umbraco.Extensions;
using Jalsanex.Extensions;
using Jalsanex.Helpers;

namespace Jalsanex.Notifications {
    public sealed class ContentTrashedHandler : INotificationHandler<ContentMovedToRecycleBinNotification> {
        GlobalStateService _globalState;
        public ContentTrashedHandler(GlobalStateService globalStateService) {
            _globalState = globalStateService;
        }
        public void Handle(ContentMovedToRecycleBinNotification notification) {
            using var scope = _globalState.ServiceProvider.CreateScope();
            var ipcQuery = scope.ServiceProvider.GetRequiredService<IPublishedContentQuery>();
            foreach(var content in notification.MoveInfoCollection) {
                if (content.Entity.ContentType.Alias.InvariantEquals("jalsanexFormSubmission")) {
                    // A missing state entry, or one whose value is not an int, skips that
                    // submission.
                    if(notification.State.TryGetValue(content.Entity.Key.ToString(), out var originalParent) && originalParent is int id) {
                        var pc = ipcQuery.Content(id);
                        if(pc is not null) {
                            // Counts are updated once per trashed submission, so several trashed
                            // from one form recalculate it each time.
                            NotificationHelpers.UpdateFormSubmissionCounts(_globalState, [pc.Key]);
                        }
                    }
                }
            }
            CacheHelpers.ClearWebAppContentCache(_globalState.RuntimeCache, _globalState.Logger);
        }
    }
}
