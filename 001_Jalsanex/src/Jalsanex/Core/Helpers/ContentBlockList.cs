/*
 * Holds block list data in memory, in the block list JSON shape. Layout entries pair a contentUdi
 * with a settingsUdi. ContentData holds the blocks, and SettingsData holds settings objects keyed
 * by "udi". The add and remove methods keep these three lists in step by joining them through the
 * layout entries. Lookups and removals search the top level first, then recurse into each block's
 * nested BlockList. Both ContentBlockList and ContentBlock serialize through
 * ContentBlockListJsonConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Jalsanex.Core.Halide;
using Jalsanex.Extensions;
using Umbraco.Cms.Core;

namespace Jalsanex.Core.Helpers
{
    [JsonConverter(typeof(ContentBlockListJsonConverter))]
    public class ContentBlockList
    {
        public ContentBlockListUdi Layout { get; set; } = new ContentBlockListUdi();
        public List<ContentBlock> ContentData { get; set; } = new List<ContentBlock>();
        public List<JObject> SettingsData { get; set; } = new List<JObject>();


        /// <summary>
        /// If the block has no linked settings object, the ContentBlockAndSettings constructor
        /// creates a new one. That new object is not in SettingsData.
        /// </summary>
        public ContentBlockAndSettings? GetContentBlockFirstOrDefault(Func<ContentBlock, bool> predicate)
        {
            var blockItem = ContentData.FirstOrDefault(predicate);
            if (blockItem != null)
            {
                var settingsObject = GetBlockSettingsObjectFirstOrDefault(blockItem);
                return new ContentBlockAndSettings(blockItem, settingsObject);
            }

            return null;
        }

        /// <summary>
        /// Joins in three steps: find the layout entry whose contentUdi string equals the block's
        /// udi, take its settingsUdi, then find the settings object with that "udi". The result is
        /// null as soon as any link is missing.
        /// </summary>
        private JObject? GetBlockSettingsObjectFirstOrDefault(ContentBlock blockItem)
        {
            var layoutItem = Layout.ContentUdi.FirstOrDefault(x => x["contentUdi"]?.ToObject<string>()?.Equals(blockItem.Udi.ToString()) ?? false);
            var settingsUdi = layoutItem?["settingsUdi"]?.ToObject<string>();
            var settingsItem = SettingsData.FirstOrDefault(x => x["udi"]?.ToObject<string>()?.Equals(settingsUdi) ?? false);
            return settingsItem;
        }


        /// <summary>
        /// All top-level blocks are checked before any nesting. Only then does the search go depth
        /// first into each block's nested list, in list order, returning the first hit.
        /// </summary>
        public ContentBlockAndSettings? GetBlockFirstOrDefaultDeep(Func<ContentBlock, bool> predicate)
        {
            var blockAndSettings = GetContentBlockFirstOrDefault(predicate);
            if (blockAndSettings != null)
                return blockAndSettings;

            foreach (var blockItem in ContentData)
            {
                var blockList = blockItem.BlockList;
                if (blockList is not null)
                {
                    var foundItem = blockList.GetBlockFirstOrDefaultDeep(predicate);
                    if (foundItem != null)
                        return foundItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Appends to all three lists without checking for duplicates. The layout entry is built
        /// from the block udi and the settings object's "udi".
        /// </summary>
        public void AddBlock(ContentBlockAndSettings blockAndSettings)
        {
            ContentData.Add(blockAndSettings.Block);
            SettingsData.Add(blockAndSettings.BlockSettings);
            Layout.ContentUdi.Add(blockAndSettings.LayoutContent);
        }

        /// <summary>
        /// List.Remove matches by the udi-based Equals on ContentBlock. Settings are found through
        /// the layout entry rather than through blockAndSettings.BlockSettings. If the block has no
        /// layout entry, its settings stay in SettingsData.
        /// </summary>
        public void RemoveBlock(ContentBlockAndSettings blockAndSettings)
        {
            ContentData.Remove(blockAndSettings.Block);
            var layoutItem = Layout.ContentUdi.FirstOrDefault(x => x["contentUdi"]?.ToObject<string>()?.Equals(blockAndSettings.Block.Udi.ToString()) ?? false);
            if (layoutItem is not null)
            {
                if (layoutItem.TryGetValue("settingsUdi", out var settingsUdi) && settingsUdi is not null)
                    SettingsData.RemoveAll(x => x["udi"]?.ToObject<string>()?.Equals(settingsUdi.ToObject<string>()) ?? false);
                Layout.ContentUdi.Remove(layoutItem);
            }                
        }

        /// <summary>
        /// Removes at most one block: the first top-level match if there is one, otherwise the
        /// first match found in a nested list, in list order.
        /// </summary>
        public bool RemoveFirstOrNone(Func<ContentBlock, bool> predicate)
        {
            var blockAndSettings = GetContentBlockFirstOrDefault(predicate);
            if (blockAndSettings != null)
            {
                RemoveBlock(blockAndSettings);
                return true;
            }

            foreach (var blockItem in ContentData)
            {
                var blockList = blockItem.BlockList;
                if (blockList is not null && blockList.RemoveFirstOrNone(predicate))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Iterates over a copy because RemoveBlock changes ContentData during the loop.
        /// </summary>
        public void RemoveAll()
        {
            foreach (var block in ContentData.ToList())
            {
                var settingsObject = GetBlockSettingsObjectFirstOrDefault(block);
                RemoveBlock(new ContentBlockAndSettings(block, settingsObject));
            }
        }

        /// <summary>
        /// Returns null when the JSON is null or HasValue rejects it. Otherwise the converter
        /// builds the list.
        /// </summary>
        public static ContentBlockList? FromJson(string? json)
        {
            if (json.HasValue())
                return JsonConvert.DeserializeObject<ContentBlockList>(json);
            return null;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    [JsonConverter(typeof(ContentBlockListJsonConverter))]
    public class ContentBlock
    {
        public const string ContentTypeKeyKey = "contentTypeKey";
        public const string UdiKey = "udi";
        public const string BlockListKey = "blocks";

        public Guid ContentTypeKey { get; }
        public ContentBlockList? BlockList { get; set; }
        /// <summary>
        /// A block made with the parameterless constructor still gets a new random element udi.
        /// </summary>
        public Udi Udi { get; } = Udi.Create(Constants.UdiEntityType.Element, Guid.NewGuid());
        public JObject AdditionalProperties { get; set; } = new JObject();

        public ContentBlock() { }

        public ContentBlock(Guid contentTypeKey, Udi? udi = null)
        {
            ContentTypeKey = contentTypeKey;
            Udi = udi ?? Udi.Create(Constants.UdiEntityType.Element, Guid.NewGuid());
        }

        /// <summary>
        /// Equality and hashing use only the udi. Two blocks with the same udi count as equal even
        /// if their contents differ.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is ContentBlock block)
                return block.Udi == Udi;
            return false;
        }

        public override int GetHashCode()
        {
            return Udi.GetHashCode();
        }
    }

    /// <summary>
    /// Only ContentUdi is serialized, under the "Umbraco.BlockList" key. SettingsUdi is ignored by
    /// JSON.
    /// </summary>
    public class ContentBlockListUdi
    {
        [JsonProperty("Umbraco.BlockList")]
        public List<JObject> ContentUdi { get; set; }

        [JsonIgnore]
        public List<JObject> SettingsUdi { get; set; }

        public ContentBlockListUdi(List<JObject> items, List<JObject> settings)
        {
            ContentUdi = items;
            SettingsUdi = settings;
        }

        public ContentBlockListUdi()
        {
            ContentUdi = new List<JObject>();
            SettingsUdi = new List<JObject>();
        }
    }

    public class ContentBlockAndSettings
    {
        public ContentBlock Block { get; set; }
        public JObject BlockSettings { get; set; }

        /// <summary>
        /// A new object is built on every access. settingsUdi is copied from the settings object's
        /// "udi" token.
        /// </summary>
        public JObject LayoutContent {
            get
            {
                return new JObject
                {
                    { "contentUdi", Block.Udi.ToString() },
                    { "settingsUdi", BlockSettings["udi"] }
                };
            }
        }

        public ContentBlockAndSettings(ContentBlock block, JObject? blockSettings = null)
        {
            Block = block;
            BlockSettings = blockSettings ?? CreateNewBlockSettingsObject(block.ContentTypeKey);
        }

        /// <summary>
        /// The copy gets a new block udi from the constructor and a new settings udi. This lets it
        /// be added next to the original without clashing. AdditionalProperties and settings are
        /// deep-cloned, but the nested BlockList reference is shared with the original.
        /// </summary>
        public ContentBlockAndSettings Clone()
        {
            var block = new ContentBlock(Block.ContentTypeKey)
            {
                BlockList = Block.BlockList,
                AdditionalProperties = Block.AdditionalProperties.DeepClone().ToObject<JObject>()
            };
            var blockSettings = BlockSettings.DeepClone().ToObject<JObject>();
            blockSettings["udi"] = new GuidUdi(Constants.UdiEntityType.Element, Guid.NewGuid()).ToString();
            return new ContentBlockAndSettings(block, blockSettings);
        }

        /// <summary>
        /// Creates a minimal settings object: the content type key and a new element udi.
        /// </summary>
        public static JObject CreateNewBlockSettingsObject(Guid contentTypeKey)
        {
            return new JObject
            {
                { ContentBlock.ContentTypeKeyKey, contentTypeKey.ToString() },
                { ContentBlock.UdiKey, new GuidUdi(Constants.UdiEntityType.Element, Guid.NewGuid()).ToString() }
            };
        }
    }
}
