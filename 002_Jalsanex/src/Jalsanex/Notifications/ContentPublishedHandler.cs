/*
 * Keeps caches and the page search index in step when content is published. If the published node
 * or any of its ancestors is a "settings" node, all caches for that node's site are cleared. If
 * the node is one of the searchable page types, it is reindexed, and only the cache entries keyed
 * by that node plus the site-map entries are dropped. Nodes not found in the published cache are
 * skipped.
 */
using Microsoft.Extensions.Logging;
using System.Linq;
using Jalsanex.Core.Constants;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Extensions;

namespace Jalsanex.Notifications
{
    public class ContentPublishedHandler : INotificationHandler<ContentPublishedNotification>
    {
        private IStateService StateService { get; }

        public ContentPublishedHandler( IStateService stateService )
        {
            StateService = stateService;
        }

        public void Handle( ContentPublishedNotification notification )
        {
            var searchableTypes = new[]
                {
                    "fourOhFourPage",
                    "blockContentPage",
                    "blockContentPageChildrenListView",
                    "homePage"
                };

            foreach ( var item in notification.PublishedEntities )
            {
                // The node is read from the published cache by Key, so it reflects the newly
                // published state.
                var node = StateService.UmbracoContext.Content.GetById( item.Key );

                if ( node != null )
                {
                    var settingPages = node.AncestorsOrSelf().Where( c => c.ContentType.Alias == "settings" );
                    // The level-1 ancestor is the site root, whose Key names that site's head and
                    // content buckets.
                    var homePage = node.AncestorOrSelf( 1 );

                    // "Setting" => Clear all caches relating to this website
                    if ( settingPages.Any() )
                    {
                        StateService.Logger.LogInformation( "Published => Setting; all website caches cleared" );

                        StateService.CacheService[$"head{homePage.Key}"].Clear();
                        StateService.CacheService[$"content{homePage.Key}"].Clear();
                        // Clearing the head bucket also drops the cached application.css built by
                        // AssetProcessorController.
                        StateService.CacheService.Clear();
                    }
                    else if ( searchableTypes.Contains( node.ContentType.Alias ) )
                    {
                        // The 404 page is never reindexed, but its cache entries are still
                        // invalidated below.
                        if ( node.ContentType.Alias != "fourOhFourPage" )
                        {
                            SearchDataHelpers.ReindexPublishedContent( node, StateService );
                        }

                        // Removes every cached entry whose key starts with this node's GUID. The
                        // site map is dropped as well, since any page publish can change it.
                        StateService.CacheService[$"head{homePage.Key}"].DeleteByKeyPrefix( node.Key.ToString() );
                        StateService.CacheService[$"content{homePage.Key}"].DeleteByKeyPrefix( node.Key.ToString() );
                        StateService.CacheService[$"content{homePage.Key}"].DeleteByKeyPrefix( "xml-site-map" );
                    }
                }
            }
        }
    }
}
