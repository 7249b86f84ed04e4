/*
 * Serves as the base class for Razor views that render Umbraco content, mostly block list items.
 * Services are resolved from the current request's service provider on every access. The page
 * exposes the block's content and settings when the model is a BlockListItem, and the parent page
 * from ViewData through interface views that fall back to empty instances. BlockBegin and BlockEnd
 * wrap a block's markup through BlockHelpers. BlockBegin reads JsSelector and InjectedStyles at
 * call time, so styles must be set before it runs.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Security;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Cms.Web.Common.Views;

namespace Jalsanex.Core.Helpers
{
    public abstract class JalsanexViewPage<TModel> : UmbracoViewPage<TModel>
    {
        /// <summary>
        /// Each of these properties asks the request container again on every read; nothing is
        /// stored on the page, and GetRequiredService throws when the service is not registered.
        /// </summary>
        protected IStateService StateService => Context.RequestServices.GetRequiredService<IStateService>();
        protected IWebHostEnvironment WebHostEnvironment => Context.RequestServices.GetRequiredService<IWebHostEnvironment>();
        protected IConfiguration Configuration => Context.RequestServices.GetRequiredService<IConfiguration>();
        protected ICacheService CacheService => Context.RequestServices.GetRequiredService<ICacheService>();
        protected IMemberManager MemberManager => Context.RequestServices.GetRequiredService<IMemberManager>();

        /// <summary>
        /// BlockBegin trims this value and passes it into the opening markup, so it only has an
        /// effect when it is assigned before BlockBegin is called.
        /// </summary>
        protected string InjectedStyles { get; set; } = string.Empty;

        /// <summary>
        /// Null whenever the model is not a BlockListItem; JsSelector uses that null to decide that
        /// the view is not a block.
        /// </summary>
        protected IPublishedElement BlockContent => Model switch
        {
            BlockListItem blockItem => blockItem.Content,
            _ => null
        };

        protected BlockSettings BlockSettings => Model switch
        {
            BlockListItem blockItem when blockItem.Settings is BlockSettings settings => settings,
            _ => null
        };

        /// <summary>
        /// Null when ViewData has no "ParentPage" entry or when the entry is not IPublishedContent.
        /// </summary>
        protected IPublishedContent ParentPage => ViewData["ParentPage"] as IPublishedContent;

        /// <summary>
        /// When the parent page is missing or lacks the interface, a new instance built from nulls
        /// is returned, so callers get an object rather than null.
        /// </summary>
        protected IPageProperties ParentPageProperties => ParentPage as IPageProperties ?? new PageProperties(null, null);
        protected IPageAdvancedSettings ParentPageAdvancedSettings => ParentPage as IPageAdvancedSettings ?? new PageAdvancedSettings(null, null);
        protected IPageMetadata ParentPageMetadata => ParentPage as IPageMetadata ?? new PageMetadata(null, null);
        protected IPageSocialSharing ParentPageSocialSharing => ParentPage as IPageSocialSharing ?? new PageSocialSharing(null, null);

        private string _jsSelector;
        /// <summary>
        /// Computed once per view instance and cached in _jsSelector; the empty string for
        /// non-block models is cached as well, because only null triggers a recompute. For a block,
        /// the selector is derived from the content key through GuidToId, unless the settings carry
        /// a StaticID with a value, which replaces it after MakeSlug.
        /// </summary>
        protected string JsSelector
        {
            get
            {
                if (_jsSelector != null)
                {
                    return _jsSelector;
                }

                _jsSelector = string.Empty;

                if (BlockContent != null)
                {
                    _jsSelector = BlockContent.Key.GuidToId();

                    if (BlockSettings?.StaticID?.HasValue() == true)
                    {
                        _jsSelector = BlockSettings.StaticID.MakeSlug();
                    }
                }

                return _jsSelector;
            }
        }

        protected HtmlString BlockBegin(bool includeBlockLayout = true)
        {
            // The flag is read and then removed, so a later BlockBegin that reads the same
            // ViewData gets false unless the flag is set again.
            bool isRootBlock = ViewData["IsRootBlock"] as bool? ?? false;

            if (ViewData?.Keys.Contains("IsRootBlock") ?? false)
            {
                ViewData.Remove("IsRootBlock");
            }

            // "Model as BlockListItem" passes null to the markup builder when the model is not a
            // block.
            return new HtmlString(BlockHelpers.GetBlockMarkupOpen(StateService, Model as BlockListItem, JsSelector, InjectedStyles.Trim(), isRootBlock, includeBlockLayout));
        }

        protected HtmlString BlockEnd()
        {
            return new HtmlString(BlockHelpers.GetBlockMarkupClose(StateService));
        }
    }
}
