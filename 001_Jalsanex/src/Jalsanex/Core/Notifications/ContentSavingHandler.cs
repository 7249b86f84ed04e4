/*
 * Adjusts content as it is saved, before it is persisted. Settings nodes get a generated HTML list
 * of their unexpired site access keys, each linked on every domain of the site root. Block content
 * pages that are not PageTemplate nodes get derived fields filled from their own values: lowercase
 * tag names, a Unix-seconds publish date and a space-separated path. Finally, each available
 * culture's name is rewritten through MakeSafeNodeName.
 */
namespace Jalsanex.Core.Notifications
{
    using System.Linq;
    using System.Text.Json;
    using Halide;
    using Helpers;
    using Services;
    using Umbraco.Cms.Core.Events;
    using Umbraco.Cms.Core.Models;
    using Umbraco.Cms.Core.Notifications;
    using Umbraco.Cms.Core.Persistence.Repositories;
    using Umbraco.Extensions;

    public class ContentSavingHandler : INotificationHandler<ContentSavingNotification>
    {
        private IStateService StateService { get; }
        private ITemplateRepository TemplateRepository { get; }

        public ContentSavingHandler(IStateService stateService, ITemplateRepository templateRepository)
        {
            StateService = stateService;
            TemplateRepository = templateRepository;
        }

        public void Handle(ContentSavingNotification notification)
        {
            foreach (IContent node in notification.SavedEntities)
            {
                if (node.ContentType.Alias.Equals("Settings", StringComparison.InvariantCultureIgnoreCase))
                {
                    string validSiteAccessKeyURLs = string.Empty;
                    // Takes the smallest ancestor id other than -1; ancestors -1, 1050 and 1123
                    // give 1050, and a node with no other ancestors gives -1, which skips key
                    // generation.
                    int siteRootId = node.GetAncestorIds()?.Where(i => i != -1).DefaultIfEmpty(-1).Min() ?? -1;

                    if (siteRootId != -1)
                    {
                        List<string>  domains   = StateService.GetDomains(siteRootId).ToList();
                        string        accessKeysString = node.GetEditedValue<string>("siteAccessKeys") ?? string.Empty;

                        if (accessKeysString.HasValue())
                        {
                            try
                            {
                                // Expects an object whose contentData array holds items with
                                // accessKey and expirationDate strings; malformed JSON, a missing
                                // property or an unparsable date throws into the empty catch,
                                // keeping only the paragraphs built before the failure.
                                JsonElement        jsonElement   = JsonDocument.Parse(accessKeysString).RootElement;
                                List<JsonElement>? contentDataList = jsonElement.GetProperty("contentData").EnumerateArray().ToList();

                                foreach (JsonElement keyValuePair in contentDataList.OrderBy(k => k.GetProperty("accessKey").GetString() ?? string.Empty))
                                {
                                    string          accessKey      = keyValuePair.GetProperty("accessKey").GetString() ?? string.Empty;
                                    // A null expiration date becomes the current time, which then
                                    // fails the strictly-later check below, so such keys are left
                                    // out.
                                    string?         expirationDatetimeString = keyValuePair.GetProperty("expirationDate").GetString() ?? $"{DateTimeOffset.UtcNow:o}";
                                    DateTimeOffset expirationDate = DateTimeOffset.Parse(expirationDatetimeString);

                                    if (accessKey.HasValue() && expirationDate > DateTimeOffset.UtcNow)
                                    {
                                        // Each key yields one paragraph: the key in bold, then one
                                        // link per domain pointing at that domain plus the key,
                                        // with the break after the last link removed before the
                                        // paragraph closes.
                                        validSiteAccessKeyURLs = $"{validSiteAccessKeyURLs}<p><strong>{accessKey}</strong><br />";

                                        foreach (string domain in domains)
                                        {
                                            validSiteAccessKeyURLs += $"<a href=\"https://{domain}/{accessKey}\" target=\"_blank\">https://{domain}/{accessKey}</a><br />";
                                        }

                                        validSiteAccessKeyURLs = validSiteAccessKeyURLs.TrimEnd("<br />");
                                        validSiteAccessKeyURLs += "</p>";
                                    }
                                }
                            }
                            catch
                            {
                                // Intentionally left blank
                            }
                        }
                    }

                    // An empty result is stored as the fixed text "No Site Access Keys".
                    node.Properties["validSiteAccessKeyURLs"]?.SetValue(validSiteAccessKeyURLs.IsEmpty() ? "No Site Access Keys" : validSiteAccessKeyURLs);
                }
                else
                {
                    // A node without a template id looks up -999; a lookup that finds nothing
                    // leaves the alias empty, which fails the BlockContentPage check.
                    string templateAlias = TemplateRepository.Get(node.TemplateId ?? -999)?.Alias ?? string.Empty;

                    if (node.ContentType.Alias.NotEquals("PageTemplate", StringComparison.InvariantCultureIgnoreCase) &&
                        templateAlias.Equals("BlockContentPage", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (node.HasProperty("tagsList"))
                        {
                            // The value is split on commas into UDI strings, each resolved by its
                            // extracted key; found nodes add their lowercased names, so tags for
                            // nodes named News and Events give "news events", and unresolved tags
                            // are skipped.
                            string? tags = node.GetValue<string>("tags");

                            if (!string.IsNullOrEmpty(tags))
                            {
                                string nameString = string.Empty;

                                try
                                {
                                    string[] tagList = tags.Split(',', StringSplitOptions.RemoveEmptyEntries);

                                    foreach (string? tag in tagList)
                                    {
                                        IContent? contentNode = StateService.ContentService.GetById(tag.ExtractKeyFromUdi());

                                        if (contentNode is not null)
                                        {
                                            nameString = $"{nameString}{contentNode.Name?.ToLower()} ";
                                        }
                                    }

                                    node.SetValue("tagsList", nameString.Trim());
                                }
                                catch
                                {
                                    // Any failure while resolving tags leaves tagsList as it was.
                                    ;
                                }
                            }
                        }

                        if (node.HasProperty("sortablePublishDate"))
                        {
                            DateTime? publishDate = node.GetValue<DateTime?>("publishDate");
                            // Stays 0 when the publish date is missing or DateTime.MinValue;
                            // otherwise it becomes seconds since the Unix epoch, with the cast
                            // using the local offset for a date whose kind is not UTC.
                            long publishDateInt = 0;

                            if (publishDate is not null)
                            {
                                if (publishDate != DateTime.MinValue)
                                {
                                    DateTimeOffset pdOffset = (DateTimeOffset)publishDate;

                                    publishDateInt = pdOffset.ToUnixTimeSeconds();
                                }
                            }

                            node.SetValue("sortablePublishDate", publishDateInt);
                        }

                        if (node.HasProperty("pathList"))
                        {
                            // Turns a path such as -1,1050,1123 into -1 1050 1123.
                            node.SetValue("pathList", node.Path.Replace(",", " "));
                        }
                    }
                }

                foreach (string culture in node.AvailableCultures)
                {
                    // Runs for every saved node, Settings included; a culture with no name falls
                    // back to the invariant name, then to an empty string.
                    node.SetCultureName(node.GetCultureName(culture)?.MakeSafeNodeName() ?? node.Name?.MakeSafeNodeName() ?? string.Empty, culture);
                }
            }
        }
    }
}
