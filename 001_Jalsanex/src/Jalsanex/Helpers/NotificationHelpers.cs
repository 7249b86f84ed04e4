/*
 * Recounts the submissions for each given form node and writes the count back to the form when it
 * has changed. For each id, the published copy supplies both the current count (its number of
 * children) and the stored value. ContentService supplies the editable copy, which is saved and
 * then republished. A service scope is created per call because IPublishedContentQuery is resolved
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Services.Navigation;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Web.Website.Controllers;
using Umbraco.Cms.Web.Website.Models;
using Umbraco.Extensions;
using Jalsanex.Models;
using Jalsanex.Services;
using Microsoft.Extensions.Caching.Memory;
using Umbraco.Cms.Core.Cache;
using Jalsanex.Models.Media;
using Jalsanex.Models.Rendering;
using Jalsanex.Actions.CacheRefreshers;
using Jalsanex.Features;
using Jalsanex.Features.ShortCodes;
using Jalsanex.Features.HybridCaching;
using Jalsanex.Models.Messaging;
using static System.Net.Mime.MediaTypeNames;

namespace Jalsanex.Helpers;

public static class NotificationHelpers
{
  public static void UpdateFormSubmissionCounts(GlobalStateService globalStateService, List<Guid> formIds)
  {
    // An empty list returns before any scope is created.
    if (formIds.Count == 0) return;

    using (var scope = globalStateService.ServiceProvider.CreateScope())
    {
      // Get a IPublishedContentQuery from the scoped service provider
      var publishedContentQuery = scope.ServiceProvider.GetRequiredService<IPublishedContentQuery>();

      foreach (var formId in formIds)
      {
        var componentForm = publishedContentQuery.Content(formId);
        var updatableContent = ContentHelpers.GetCurrentById(globalStateService.ContentService, formId);

        // Ids missing from either the published cache or the content service are skipped silently.
        if (componentForm == null || updatableContent == null) continue;

        var submissionCount = componentForm.Children().Count();

        // Only update the submission count if it's different
        if (componentForm.SafeValue<int>("submissionCount") != submissionCount)
        {
          updatableContent.Properties["submissionCount"]?.SetValue(submissionCount);
          globalStateService.ContentService.Save(updatableContent);
          // Publishing with the "*" culture wildcard after saving lets the new count reach the
          // published copy that later comparisons read.
          globalStateService.ContentService.Publish(updatableContent, ["*"]);
        }
      }
    }
  }
}
