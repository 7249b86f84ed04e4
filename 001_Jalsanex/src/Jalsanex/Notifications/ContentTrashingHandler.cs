/*
 * Before content moves to the recycle bin, records form submissions whose published parent is a
 * jalsanexForm. Each one is written into the notification's state, keyed by its entity key.
 */
using Microsoft.Extensions.DependencyInjection;
using Jalsanex.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Cms.Core;
using Umbraco.Extensions;

namespace Jalsanex.Notifications;

public sealed class ContentTrashingHandler : INotificationHandler<ContentMovingToRecycleBinNotification>
{
    private GlobalStateService gss;

    public ContentTrashingHandler(GlobalStateService globalStateService)
    {
        gss = globalStateService;
    }

    public void Handle(ContentMovingToRecycleBinNotification notification)
    {
        // IPublishedContentQuery is resolved from a fresh scope, which is disposed once all items
        // are checked.
        using (var scope = gss.ServiceProvider.CreateScope())
        {
            var contentQuery = scope.ServiceProvider.GetRequiredService<IPublishedContentQuery>();
            foreach (var item in notification.MoveInfoCollection)
            {
                // Looks up published content by key; items without a published version give null
                // and are skipped.
                var content = contentQuery.Content(item.Entity.Key);
                if (content != null)
                {
                    if (item.Entity.ContentType.Alias.InvariantEquals("jalsanexFormSubmission"))
                    {
                        if (content.Parent() != null)
                        {
                            var parent = content.Parent();
                            // The comparison is against true because a null parent makes the
                            // expression null rather than false.
                            if (parent?.ContentType.Alias.InvariantEquals("jalsanexForm") == true)
                            {
                                // Keyed by the entity key as a string, and holds the parent id of
                                // the jalsanexForm.
                                notification.State[item.Entity.Key.ToString()] = item.Entity.ParentId;
                            }
                        }
                    }
                }
            }
        }
    }
}
