/*
 * Reacts to content publishing by clearing runtime cache entries and collecting forms whose
 * submission counts need recalculating. Each published entity is resolved to its published version
 * through the state service's Umbraco context, and nodes that cannot be resolved are skipped.
 * Nodes under a Settings ancestor either record a Form id, when their type is in
 * NotificationHelpers.FormContentTypes, or clear the site, content and platform caches. Block
 * content pages outside Settings clear their own page entry, the content entries up their ancestor
 * chain, and the site map entry. Form ids gathered across the batch are enlisted on the scope
 * context for one count update.
 */
namespace Jalsanex.Core.Notifications
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Halide;
    using Helpers;
    using Microsoft.Extensions.Logging;
    using Services;
    using Umbraco.Cms.Core.Events;
    using Umbraco.Cms.Core.Models;
    using Umbraco.Cms.Core.Models.PublishedContent;
    using Umbraco.Cms.Core.Notifications;
    using Umbraco.Cms.Core.Scoping;
    using Umbraco.Extensions;

    public class ContentPublishedHandler : INotificationHandler<ContentPublishedNotification>
    {
        private IStateService StateService { get; }
        private ICoreScopeProvider ScopeProvider { get; }
        /// <summary>
        /// Reused across calls: it is cleared at the start of each Handle and read by the enlisted
        /// action when the scope context runs it, not when it is enlisted.
        /// </summary>
        private List<Guid> AffectedFormIds { get; }

        public ContentPublishedHandler(IStateService stateService, ICoreScopeProvider scopeProvider)
        {
            StateService = stateService;
            ScopeProvider = scopeProvider;
            AffectedFormIds = new List<Guid>();
        }

        public void Handle(ContentPublishedNotification notification)
        {
            AffectedFormIds.Clear();
            foreach (IContent node in notification.PublishedEntities)
            {
                IPublishedContent content = StateService.UmbracoContext.Content?.GetById(node.Key);

                if (content is not null)
                {
                    // Any Settings node among the ancestors, or the node itself, puts the node in
                    // the settings branch.
                    IEnumerable<IPublishedContent> settingsNodes = content.AncestorsOrSelf().Where(c => c.ContentType.Alias.Equals("Settings", StringComparison.InvariantCultureIgnoreCase));
                    // The level-1 ancestor is the site root whose key scopes the cache entries
                    // below.
                    IPublishedContent siteRootNode = content.AncestorOrSelf(1);

                    if (settingsNodes.Any())
                    {
                        if (NotificationHelpers.FormContentTypes.Contains(content.ContentType.Alias, StringComparer.InvariantCultureIgnoreCase))
                        {
                            // A Form records its own key; any other form content type records its
                            // parent's key only when that parent is a Form, and duplicates are
                            // skipped.
                            if (content.ContentType.Alias.Equals("Form", StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (!AffectedFormIds.Contains(content.Key))
                                {
                                    AffectedFormIds.Add(content.Key);
                                }
                            }
                            else if (content.Parent is not null)
                            {
                                if (content.Parent.ContentType.Alias.Equals("Form", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (!AffectedFormIds.Contains(content.Parent.Key))
                                    {
                                        AffectedFormIds.Add(content.Parent.Key);
                                    }
                                }
                            }
                        }
                        else
                        {
                            StateService.Logger.LogInformation("Published => Setting; all website caches cleared");
                            StateService.RuntimeCache.ClearByKey(siteRootNode.Key.MakeSiteCacheKey());
                            StateService.RuntimeCache.ClearByKey(CacheHelpers.MakeContentCacheKey(siteRootNode.Key));
                            StateService.RuntimeCache.ClearByKey(CacheHelpers.MakePlatformCacheKey());
                        }
                    }
                    else if (content.ContentType.Alias.NotEquals("PageTemplate", StringComparison.InvariantCultureIgnoreCase) &&
                             content.GetTemplateAlias().Equals("BlockContentPage", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Removes the site-level entry keyed by this page before walking up the
                        // tree.
                        StateService.RuntimeCache.ClearByKey(siteRootNode.Key.MakeSiteCacheKey(content.Key.ToString()));

                        Stopwatch              sw = new Stopwatch();
                        IPublishedContent? currentNode = content;

                        sw.Start();

                        // Example: for Root > Section > Page, the loop clears Page, then Section,
                        // and stops on reaching Root, so the root's own content entry is not
                        // cleared here; it also stops at a null parent or once the elapsed seconds
                        // reach 30.
                        do
                        {
                            // Clear the cache for the current node and its ancestors below the site root
                            StateService.RuntimeCache.ClearByKey(CacheHelpers.MakeContentCacheKey(siteRootNode?.Key ?? Guid.Empty, currentNode.Key));
                            currentNode = currentNode.Parent;
                        }
                        while (currentNode is not null && sw.Elapsed.Seconds < 30 && currentNode.Key != siteRootNode?.Key);

                        // Falls back to Guid.Empty as the root key when no level-1 ancestor was
                        // found.
                        StateService.RuntimeCache.ClearByKey((siteRootNode?.Key ?? Guid.Empty).MakeSiteCacheKey("xml-site-map"));
                    }
                }
            }

            if (AffectedFormIds.Any())
            {
                // The discarded parameter is the scope's completion flag, so the count update runs
                // when the scope context exits whether or not the scope completed; with no ambient
                // scope context nothing is enlisted.
                ScopeProvider.Context?.Enlist("FormSubmissionCounts", _ => NotificationHelpers.UpdateFormSubmissionCounts(StateService, AffectedFormIds), 100);
            }
        }
    }
}
