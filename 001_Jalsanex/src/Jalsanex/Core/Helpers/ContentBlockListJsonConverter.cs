/*
 * Converts both block list types to and from JSON. A ContentBlockList is written as layout,
 * settingsData and contentData. Its blocks go through this converter's ContentBlock branch and are
 * then re-parsed into plain objects. A ContentBlock is written as one flat object: contentTypeKey,
 * udi, the nested list as a JSON string under "blocks", then its extra properties. ReadJson
 * reverses both shapes, keeping unknown block properties so they survive a round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Umbraco.Cms.Core;

namespace Jalsanex.Core.Helpers
{
    public class ContentBlockListJsonConverter : JsonConverter
    {
        /// <summary>
        /// A null value writes nothing.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            if (value == null)
                return;

            if (value is ContentBlockList contentBlockList)
            {
                // The block list goes through JsonConvert and is re-parsed so that each block is
                // written by the ContentBlock branch below.
                var items = JsonConvert.SerializeObject(contentBlockList.ContentData);
                var itemsList = JsonConvert.DeserializeObject<List<JObject>>(items);
                var contentBlockListUdi = new
                {
                    layout = contentBlockList.Layout,
                    settingsData = contentBlockList.SettingsData,
                    contentData = itemsList ?? new List<JObject>()
                };
                serializer.Serialize(writer, contentBlockListUdi);
                return;
            }

            if (value is ContentBlock contentBlock)
            {
                var jObject = new JObject();
                jObject.Add(ContentBlock.ContentTypeKeyKey, contentBlock.ContentTypeKey);
                jObject.Add(ContentBlock.UdiKey, contentBlock.Udi.ToString());
                if (contentBlock.BlockList is not null)
                    jObject.Add(ContentBlock.BlockListKey, JsonConvert.SerializeObject(contentBlock.BlockList));
                foreach (var property in contentBlock.AdditionalProperties)
                {
                    // TryAdd stops extra properties from replacing keys already added, such as
                    // contentTypeKey, udi or blocks.
                    jObject.TryAdd(property.Key, property.Value);
                }
                serializer.Serialize(writer, jObject);
                return;
            }

            // Any other type throws.
            throw new Exception("Invalid type");
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var jObject = JObject.Load(reader);
            if (objectType == typeof(ContentBlockList))
            {
                var contentBlockAndSettings = new
                {
                    layout = new ContentBlockListUdi(),
                    settingsData = new List<JObject>(),
                    contentData = new List<ContentBlock>()
                };

                // The anonymous template supplies the property types. Each contentData element
                // therefore goes through the ContentBlock branch, and the layout's
                // "Umbraco.BlockList" maps to ContentUdi.
                var data = JsonConvert.DeserializeAnonymousType(jObject.ToString(), contentBlockAndSettings);
                if (data is not null)
                {
                    return new ContentBlockList()
                    {
                        Layout = data.layout,
                        SettingsData = data.settingsData,
                        ContentData = data.contentData
                    };
                }
                return null;
            }

            if (objectType == typeof(ContentBlock))
            {
                var jObjectData = JsonConvert.DeserializeObject<JObject>(jObject.ToString());
                if (jObjectData is null)
                    return null;

                // A block with no udi in the JSON gets a new random one.
                Udi udi = Udi.Create(Constants.UdiEntityType.Element, Guid.NewGuid());
                if (jObjectData.TryGetValue(ContentBlock.UdiKey, out var udiValue) && udiValue is not null)
                    udi = UdiParser.Parse(udiValue.ToObject<string>() ?? string.Empty);

                Guid? contentTypeKey = null;
                // Guid.Parse throws on a malformed key. A missing key makes the whole block read
                // as null.
                if (jObjectData.TryGetValue(ContentBlock.ContentTypeKeyKey, out var contentTypeKeyValue) && contentTypeKeyValue is not null)
                    contentTypeKey = Guid.Parse(contentTypeKeyValue.ToObject<string>() ?? string.Empty);
                if (contentTypeKey is null)
                    return null;

                var contentBlock = new ContentBlock(contentTypeKey.Value, udi);
                // Every property other than the three reserved keys is kept in
                // AdditionalProperties.
                foreach (var item in jObjectData.Properties().Where(x => x.Name != ContentBlock.ContentTypeKeyKey
                                                                         && x.Name != ContentBlock.UdiKey
                                                                         && x.Name != ContentBlock.BlockListKey))
                {
                    contentBlock.AdditionalProperties.Add(item.Name, item.Value);
                }

                // If the nested string deserializes to null, an empty list is used instead.
                if (jObjectData.TryGetValue(ContentBlock.BlockListKey, out var blocks))
                    contentBlock.BlockList = JsonConvert.DeserializeObject<ContentBlockList>(blocks.ToObject<string>() ?? string.Empty)
                                               ?? new ContentBlockList();


                return contentBlock;
            }

            return null;
        }

        /// <summary>
        /// Only these two types are handled.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ContentBlockList)
                   || objectType == typeof(ContentBlock);
        }
    }
}
