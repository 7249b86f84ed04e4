/*
 * Before a settings node is saved, rewrites its validSiteAccessKeyURLs property as an HTML summary
 * of the unexpired site access keys in its siteAccessKeys value, with one link per domain of the
 * home node. Because it runs on saving, the summary is stored with that same save.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;

namespace Jalsanex.Core.Notifications
{
    public class ContentSavingHandler : INotificationHandler<ContentSavingNotification>
    {
        public ContentSavingHandler(IStateService stateService)
        {
            StateService = stateService;
        }

        IStateService StateService { get; }

        public void Handle(ContentSavingNotification notification)
        {
            foreach (var node in notification.SavedEntities)
            {
                if (node.ContentType.Alias.Equals("settings"))
                {
                    var info = string.Empty;
                    var hosts = StateService.GetDomains(StateService.Home?.Id ?? -1).ToList();
                    // A null value becomes an empty string, which deserializes to null, so
                    // data?["contentData"] yields null and an empty array is used instead.
                    var data = JsonConvert.DeserializeObject<JObject>(node.GetEditedValue<string>("siteAccessKeys") ?? "");
                    JToken accessKeys = data?["contentData"];
                    if (accessKeys == null)
                    {
                        accessKeys = new JArray();
                    }
                    foreach (var key in ((JArray)accessKeys).OrderBy(k => k["accessKey"]))
                    {
                        var accessKey = key["accessKey"]?.Value<string>() ?? "";
                        // A key without an expiration date is given one 99 years ahead, so it
                        // counts as never expiring.
                        DateTimeOffset expirationDate = DateTimeOffset.Parse(key["expirationDate"]?.Value<string>() ?? DateTimeOffset.UtcNow.AddYears(99).ToString());
                        if (accessKey.HasValue() && expirationDate > DateTimeOffset.UtcNow)
                        {
                            info += "<p><strong>" + accessKey + "</strong><br />";
                            foreach (var host in hosts)
                            {
                                // With two domains, a key yields its bold name followed by two
                                // links separated by breaks; the trailing break is trimmed before
                                // the paragraph closes.
                                info += "<a href=\"http://" + host + "/" + accessKey + "\" target=\"_blank\">http://" + host + "/" + accessKey + "</a><br />";
                            }
                            info = info.TrimEnd("<br />");
                            info += "</p>";
                        }
                    }
                    node.Properties["validSiteAccessKeyURLs"].SetValue(info.IsEmpty() ? "No Site Access Keys" : info);
                }
            }
        }
    }
}
