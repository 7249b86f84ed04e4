/*
 * Recounts submissions for each given form id and writes the count back to the form's content
 * item, saving and publishing it with notifications suppressed.
 */
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core;

namespace Jalsanex.Core.Helpers
{
    public static class NotificationHelpers
    {
        public static readonly List<string> FormContentTypes = ["form", "formSubmission"];

        public static void UpdateFormSubmissionCounts(IStateService stateService, List<Guid> formIds)
        {
            if (formIds.Any())
            {
                foreach (var f in formIds)
                {
                    // The count comes from the form's children in the published content cache. The
                    // saved item is loaded from ContentService.
                    var thisForm = stateService.UmbracoContext.Content?.GetById(f);
                    var thisContent = ContentHelpers.GetCurrentById(stateService.ContentService, f);

                    if (thisForm != null && thisContent != null)
                    {
                        if (thisContent.Properties["submissionCount"] is not null)
                        {
                            // When there is no submissionCount property, nothing is set, but the
                            // item is still saved and published.
                            thisContent.Properties["submissionCount"]?.SetValue(thisForm.Children?.Count() ?? 0);
                        }

                        // A little explanation of the code below: it makes sure that the content doesn't trigger any notification when it is saved/published.
                        using var scope = stateService.ScopeProvider.CreateCoreScope(autoComplete: true);
                        // The scope completes automatically and is disposed at the end of each
                        // form's block, so each form is committed on its own.
                        using (scope.Notifications.Suppress())
                        {
                            stateService.ContentService.SaveAndPublish(thisContent);
                        }
                    }
                }
            }
        }
    }
}
