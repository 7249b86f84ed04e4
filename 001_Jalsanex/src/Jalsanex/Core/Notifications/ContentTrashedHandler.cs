/*
 * Recalculates submission counts for forms whose submissions are moved to the recycle bin. Each
 * moved FormSubmission entity is resolved to its published version, and its parent's key is
 * collected once when that parent is a Form. The collected keys are added to a list enlisted on
 * the current scope context, which NotificationHelpers.UpdateFormSubmissionCounts receives when
 * the scope context exits.
 */
namespace Jalsanex.Core.Notifications
{
    using System.Collections.Generic;
    using System.Linq;
    using Halide;
    using Helpers;
    using Services;
    using Umbraco.Cms.Core.Events;
    using Umbraco.Cms.Core.Models;
    using Umbraco.Cms.Core.Models.PublishedContent;
    using Umbraco.Cms.Core.Notifications;
    using Umbraco.Cms.Core.Scoping;

    public class ContentTrashedHandler : INotificationHandler<ContentMovedToRecycleBinNotification>
    {
        private IStateService StateService { get; }
        private ICoreScopeProvider ScopeProvider { get; }
        private List<Guid> AffectedFormIds { get; }

        public ContentTrashedHandler(IStateService stateService, ICoreScopeProvider scopeProvider)
        {
            StateService = stateService;
            ScopeProvider = scopeProvider;
            AffectedFormIds = new List<Guid>();
        }

        public void Handle(ContentMovedToRecycleBinNotification notification)
        {
            // Ids are collected per notification and merged into the list enlisted for the scope.
            List<Guid> affectedFormIds = new List<Guid>();
            foreach (MoveEventInfo<IContent> item in notification.MoveInfoCollection)
            {
                // Only FormSubmission entities count; one whose published version cannot be found,
                // or whose parent is not a Form, is skipped.
                if (item.Entity.ContentType.Alias.Equals("FormSubmission", StringComparison.InvariantCultureIgnoreCase))
                {
                    IPublishedContent? formSubmission = StateService.UmbracoContext.Content?.GetById(item.Entity.Key);

                    if (formSubmission?.Parent is not null)
                    {
                        if (formSubmission.Parent.ContentType.Alias.Equals("Form", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!affectedFormIds.Contains(formSubmission.Parent.Key))
                            {
                                affectedFormIds.Add(formSubmission.Parent.Key);
                            }
                        }
                    }
                }
            }

            if (affectedFormIds.Any())
            {
                // The creator runs only for the first enlistment under this key in a scope
                // context; later calls get the same list, so the single update sees ids from every
                // notification in the scope.
                List<Guid>? enlistedFormIds = ScopeProvider.Context?.Enlist("TrashedFormSubmissionCounts", () => new List<Guid>(), (_, formIds) => NotificationHelpers.UpdateFormSubmissionCounts(StateService, formIds), 100);
                // With no ambient scope context nothing is enlisted and no counts are updated.
                if (enlistedFormIds is not null)
                {
                    foreach (Guid formId in affectedFormIds)
                    {
                        // Skips ids that another notification already added.
                        if (!enlistedFormIds.Contains(formId))
                        {
                            enlistedFormIds.Add(formId);
                        }
                    }
                }
            }
        }
    }
}
