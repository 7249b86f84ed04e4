/*
 * Runs after content is published: each published entity is looked up in the published cache
 * through an IPublishedContentQuery taken from a new service scope. Submission nodes that sit
 * under a jalsanexSettings node have their parent form's key collected. If a submission is flagged
 * as spam, its stored fields are posted to Akismet's submit-spam endpoint. After the loop, the web
 * app content cache is cleared and submission counts are recalculated once for all collected
 * forms. AffectedFormIds is instance state that is reset at the start of each Handle call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Examine;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Extensions;

namespace Jalsanex.Notifications {
    public sealed class ContentPublishedHandler : INotificationHandler<ContentPublishedNotification> {
        GlobalStateService _globalState;
        public ContentPublishedHandler(GlobalStateService globalStateService) {
            _globalState = globalStateService;
            AffectedFormIds = new List<Guid>();
        }
        /// <summary>
        /// Holds only the current notification's form keys, and the Contains check before each Add
        /// keeps every key in it once.
        /// </summary>
        List<Guid> AffectedFormIds{ get; }
        public void Handle(ContentPublishedNotification notification) {
            AffectedFormIds.Clear();
            using var scope = _globalState.ServiceProvider.CreateScope();
            var ipcQuery = scope.ServiceProvider.GetRequiredService<IPublishedContentQuery>();
            foreach(var entity in notification.PublishedEntities) {
                // Entities with no node in the published cache come back null and are skipped.
                var pc = ipcQuery.Content(entity.Key);
                if(pc is not null) {
                    // Only submissions somewhere beneath an "jalsanexSettings" node are counted or
                    // reported.
                    if (pc.AncestorsOrSelf().Where(c => c.ContentType.Alias.InvariantEquals("jalsanexSettings")).Any() && pc.ContentType.Alias.InvariantEquals("jalsanexFormSubmission")) {
                        // Only a submission whose direct parent is a jalsanexForm marks that form
                        // for a count update, but any submission still goes through the spam check
                        // below.
                        if (pc.Parent()?.ContentType.Alias.InvariantEquals("jalsanexForm") == true)
                        {
                            if(!AffectedFormIds.Contains(pc.Parent()?.Key ?? Guid.Empty)) AffectedFormIds.Add(pc.Parent()?.Key ?? Guid.Empty);
                        }
                        if (pc.IsTrue("flagSpam")) {
                            // The stored raw content is wrapped in braces to make one JSON object;
                            // an empty value gives "{}", so nothing is posted. The key is not stored
                            // with it, so it is read from the forms node as the form submit reads it.
                            var dic = Jsons.Deserialize<Dictionary<string, string>>($"{{{pc.SafeValue("rawContent", "")}}}");
                            if(dic is not null && dic.Count > 0) {
                                // The Umbraco context is needed to find the forms node, and it is
                                // disposed when this block ends.
                                using var contextRef = _globalState.UmbracoContextFactory.EnsureUmbracoContext();
                                dic["api_key"] = WebAppHelper.GetFormsNode(contextRef.UmbracoContext, _globalState)?.Value<string>("AkismetApikey", fallback: Fallback.ToDefaultValue) ?? "";
                                // The post is awaited synchronously, so each spam report finishes
                                // before the next entity is handled.
                                var results = _globalState.HttpClient.PostAsync(RestHelpers.AkismetUrl(_globalState.Configuration) + "/1.1/submit-spam", new System.Net.Http.FormUrlEncodedContent(dic)).GetAwaiter().GetResult();
                                results.Content.ReadAsStringAsync().GetAwaiter().GetResult().InvariantEquals("true");
                            }
                        }
                    }
                }
            }
            // The cache is cleared on every publish, even when no submission was involved.
            CacheHelpers.ClearWebAppContentCache(_globalState.RuntimeCache, _globalState.Logger);
            if(AffectedFormIds.Count > 0) NotificationHelpers.UpdateFormSubmissionCounts(_globalState, AffectedFormIds);
        }
    }
}
