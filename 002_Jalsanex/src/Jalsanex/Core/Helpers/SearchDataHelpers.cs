/*
 * Builds Examine documents for published pages and writes them into the "PageIndex" index.
 * CreateValueSet flattens a page into fields: the node path with spaces, tag URL segments, joined
 * keyword lists, plain text gathered from content-block properties, and list and meta fields. Each
 * document uses the content Id as its id, "content" as its category and the content type alias as
 * its item type. ReindexPublishedContent builds the value set and passes it to the index when the
 * index can be found.
 */
using Examine;
using Lucene.Net.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex.Core.Helpers
{
    public static class SearchDataHelpers
    {
        public static ValueSet CreateValueSet(this IPublishedContent pubContent)
        {
            if (pubContent != null)
            {
                // Commas become spaces, so a path such as "1051,1063" is stored as "1051 1063".
                string path = pubContent.Path.Replace(",", " ");
                string tags = string.Empty;

                if (pubContent.HasValue("tags"))
                {
                    try
                    {
                        // Aggregate joins the URL segments of the tags with single spaces and adds
                        // the separator only after the first, so the segments "news" and "events"
                        // give "news events". If anything in the chain throws, tags stays empty,
                        // because the assignment only happens when Aggregate completes.
                        tags = pubContent.Value<IEnumerable<IPublishedContent>>("tags").Aggregate(tags, (current, tag) => current + ((current.HasValue() ? " " : string.Empty) + tag.UrlSegment));
                    }
                    catch
                    {
                        //.. there are no tags on the content.
                    }
                }

                string metaKeywords = string.Empty;
                if (pubContent.HasValue("metaKeywords"))
                {
                    // The array items are joined with ", ", for example "a, b".
                    metaKeywords = string.Join(", ", pubContent.Value<string[]>("metaKeywords"));
                }

                string ogKeywords = string.Empty;
                if (pubContent.HasValue("ogKeywords"))
                {
                    ogKeywords = string.Join(", ", pubContent.Value<string[]>("ogKeywords"));
                }

                string contentBlocks = string.Empty;
                if (pubContent.HasValue("contentBlocks"))
                {
                    // Only items with a ContentUdi are read. For each property that has a non-null
                    // value, string or IHtmlEncodedString values are converted to plain text with
                    // diacritics removed. A value whose CLR type is exactly IPublishedContent
                    // contributes its Name. Other types are skipped, and every piece is followed
                    // by a space.
                    foreach (var item in pubContent.Value<IEnumerable<BlockListItem>>("contentBlocks"))
                    {
                        if (item.ContentUdi != null)
                        {
                            foreach (IPublishedProperty property in item.Content.Properties)
                            {
                                // The try sits inside the property loop, so a property that throws
                                // is skipped and the remaining properties and blocks are still
                                // indexed.
                                try
                                {
                                    if (property != null && property.GetValue() != null)
                                    {
                                        if (property.PropertyType.ClrType == typeof(string) || property.PropertyType.ClrType == typeof(Umbraco.Cms.Core.Strings.IHtmlEncodedString))
                                        {
                                            contentBlocks += $"{property.GetValue().ToString().HtmlToText(false).RemoveDiacritics()} ";
                                        }
                                        else if (property.PropertyType.ClrType == typeof(IPublishedContent))
                                        {
                                            contentBlocks += $"{((IPublishedContent)property.GetValue()).Name.HtmlToText(false).RemoveDiacritics()} ";
                                        }
                                    }
                                }
                                catch
                                {
                                    //.. property may not be allowed to access as of the property type privacy settings, for example. 
                                }
                            }
                        }
                    }
                }

                // publishDate is stored as null when the page has no value for it, rather than as
                // a default date.
                var values = new Dictionary<string, object>
                {
                    {"__Key", pubContent.Key.ToString()},
                    {"nodeName", pubContent.Name },
                    {"createDate", pubContent.CreateDate },
                    {"lastDate", pubContent.UpdateDate },
                    {"publishDate", pubContent.HasValue("publishDate") ? pubContent.Value<DateTime>("publishDate") : null }
                };
                values.Add("contentBlocks", contentBlocks);
                // The flag is stored as the string "1" or "0", not as a boolean.
                values.Add("showInCollections", pubContent.Value<bool>("showInCollections") ? "1" : "0");
                values.Add("listTitle", pubContent.SafeValue("listTitle", ""));
                values.Add("listExcerpt", pubContent.SafeValue("listExcerpt", ""));
                values.Add("metaTitle", pubContent.SafeValue("metaTitle", ""));
                values.Add("metaDescription", pubContent.SafeValue("metaDescription", ""));
                values.Add("metaKeywords", metaKeywords);
                values.Add("ogPageTitle", pubContent.SafeValue("ogPageTitle", ""));
                values.Add("ogDescription", pubContent.SafeValue("ogDescription", ""));
                values.Add("ogKeywords", ogKeywords);
                values.Add("tags", tags);
                values.Add("path", path);

                return new ValueSet(pubContent.Id.ToString(), "content", pubContent.ContentType.Alias, values);
            }

            // Reached only for null input; the indexing path below returns early on null before it
            // can get here.
            throw new Exception("CreateValueSet => passed a null IPublishedContent item");
        }

        public static void ReindexPublishedContent(this IPublishedContent pubContent, IStateService stateService)
        {
            if (pubContent == null)
            {
                return;
            }

            // The result of TryGetIndex is ignored. When "PageIndex" does not exist, index is
            // null, the value set is still built, and the null-conditional call skips indexing
            // without an error.
            stateService.ExamineManager.TryGetIndex("PageIndex", out IIndex index);
            var values = CreateValueSet(pubContent);
            index?.IndexItem(values);
        }
    }
}
