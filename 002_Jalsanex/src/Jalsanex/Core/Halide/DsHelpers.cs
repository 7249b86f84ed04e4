using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Jalsanex.Extensions;

namespace Jalsanex.Core.Halide
    {
    /// <summary>
    /// Provides methods useful for development and deployment on Halide DataStore
    /// </summary>
    public static class DsHelpers
        {

        #region "Conversion Methods"


        // Convert object to type <T> or return default <T> when null
        private static T AsType<T>(this object obj) where T : new()
            {
            // A null value gives the type's default: false, 0 or an empty Guid for value types,
            // and null for DsPropertySet or lists, which AsPropertySet and AsPropertySetList
            // replace with empty instances.
            if (obj == null)
                {
                return default(T)!;
                }
            // A value already of type T is returned as is. Anything else is converted from its
            // string form, so "42" gives 42 for AsInt. Text that cannot be parsed throws.
            if (typeof(T) == typeof(Guid) && obj is not Guid)
                {
                return (T)(object)Guid.Parse(obj.ToString() ?? string.Empty);
                }
            return (obj is T t) ? t : (T)Convert.ChangeType((obj.ToString() ?? string.Empty), typeof(T));
            }

        /// <summary>
        /// Returns the object as the desired type
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>bool</returns>
        public static bool AsBool(this object obj)
            {
            return obj.AsType<bool>();
            }

        /// <summary>
        /// Returns the object as the desired type
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>DateTimeOffset</returns>
        public static DateTimeOffset AsDateTimeOffset(this object obj)
            {
            // Only DateTimeOffset and DateTime are recognised. Any other value, null included,
            // gives the default DateTimeOffset (MinValue with zero offset).
            if (obj is DateTimeOffset dto)
                {
                return dto;
                }
            
            if (obj is DateTime dt)
                {
                // A UTC DateTime keeps a zero offset. Local and Unspecified kinds take the local
                // zone's offset for that moment, so summer and winter values can get different
                // offsets.
                return (dt.Kind == DateTimeKind.Utc) ? new DateTimeOffset(dt) : new DateTimeOffset(dt, TimeZoneInfo.Local.GetUtcOffset(dt));
                }
            
            return new DateTimeOffset();
            }

        /// <summary>
        /// Returns the object as the desired type
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>Decimal</returns>
        public static decimal AsDecimal(this object obj)
            {
            return obj.AsType<decimal>();
            }

        /// <summary>
        /// Returns the object as the desired type
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>Double</returns>
        public static double AsDouble(this object obj)
            {
            return obj.AsType<double>();
            }

        /// <summary>
        /// Returns the object as the desired type
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>Guid</returns>
        public static Guid AsGuid(this object obj)
            {
            return obj.AsType<Guid>();
            }

        /// <summary>
        /// Returns the object as the desired type
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>int</returns>
        public static int AsInt(this object obj)
            {
            return obj.AsType<int>();
            }

        /// <summary>
        /// Returns the object as the desired type
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>Long</returns>
        public static long AsLong(this object obj)
            {
            return obj.AsType<long>();
            }

        /// <summary>
        /// Returns the object as the desired type
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>PropertySet</returns>
        public static DsPropertySet AsPropertySet(this object obj)
            {
            // The fallback covers null input, where AsType returns null for this reference type.
            return obj.AsType<DsPropertySet>() ?? new DsPropertySet();
            }

        /// <summary>
        /// Returns the object as the desired type
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>List of DsPropertySet</returns>
        public static List<DsPropertySet> AsPropertySetList(this object obj)
            {
            return obj.AsType<List<DsPropertySet>>() ?? new List<DsPropertySet>();
            }

        /// <summary>
        /// Returns the object as the desired type
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>String</returns>
        public static string AsString(this object obj)
            {
            var result = string.Empty;
            // Only real strings pass through. Numbers, Guids and null all give an empty string,
            // not their ToString text.
            if (obj is string sobj)
                {
                result = sobj;
                }
            return result;
            }


        /// <summary>
        /// Returns the KeyValuePair value as the desired type
        /// </summary>
        /// <param name="kvp">Object</param>
        /// <returns>bool</returns>
        public static bool ValueAsBool(this KeyValuePair<string, object> kvp)
            {
            // The ValueAs methods apply the matching As conversion to the pair's value and follow
            // the same null and conversion rules.
            return kvp.Value.AsBool();
            }

        /// <summary>
        /// Returns the KeyValuePair value as the desired type
        /// </summary>
        /// <param name="kvp">Object</param>
        /// <returns>DateTimeOffset</returns>
        public static DateTimeOffset ValueAsDateTimeOffset(this KeyValuePair<string, object> kvp)
            {
            return kvp.Value.AsDateTimeOffset();
            }

        /// <summary>
        /// Returns the KeyValuePair value as the desired type
        /// </summary>
        /// <param name="kvp">Object</param>
        /// <returns>Decimal</returns>
        public static decimal ValueAsDecimal(this KeyValuePair<string, object> kvp)
            {
            return kvp.Value.AsDecimal();
            }

        /// <summary>
        /// Returns the KeyValuePair value as the desired type
        /// </summary>
        /// <param name="kvp">Object</param>
        /// <returns>Double</returns>
        public static double ValueAsDouble(this KeyValuePair<string, object> kvp)
            {
            return kvp.Value.AsDouble();
            }

        /// <summary>
        /// Returns the KeyValuePair value as the desired type
        /// </summary>
        /// <param name="kvp">Object</param>
        /// <returns>Guid</returns>
        public static Guid ValueAsGuid(this KeyValuePair<string, object> kvp)
            {
            return kvp.Value.AsGuid();
            }

        /// <summary>
        /// Returns the KeyValuePair value as the desired type
        /// </summary>
        /// <param name="kvp">Object</param>
        /// <returns>int</returns>
        public static int ValueAsInt(this KeyValuePair<string, object> kvp)
            {
            return kvp.Value.AsInt();
            }

        /// <summary>
        /// Returns the KeyValuePair value as the desired type
        /// </summary>
        /// <param name="kvp">Object</param>
        /// <returns>Long</returns>
        public static long ValueAsLong(this KeyValuePair<string, object> kvp)
            {
            return kvp.Value.AsLong();
            }

        /// <summary>
        /// Returns the KeyValuePair value as the desired type
        /// </summary>
        /// <param name="kvp">Object</param>
        /// <returns>PropertySet</returns>
        public static DsPropertySet ValueAsPropertySet(this KeyValuePair<string, object> kvp)
            {
            return kvp.Value.AsPropertySet();
            }

        /// <summary>
        /// Returns the KeyValuePair value as the desired type
        /// </summary>
        /// <param name="kvp">Object</param>
        /// <returns>List of DsPropertySet</returns>
        public static List<DsPropertySet> ValueAsPropertySetList(this KeyValuePair<string, object> kvp)
            {
            return kvp.Value.AsPropertySetList();
            }

        /// <summary>
        /// Returns the KeyValuePair value as the desired type
        /// </summary>
        /// <param name="kvp">Object</param>
        /// <returns>String</returns>
        public static string ValueAsString(this KeyValuePair<string, object> kvp)
            {
            return kvp.Value.AsString();
            }

        #endregion

        #region "Serialization Methods"

        /// <summary>
        /// Serializes the DSObject.Properties PropertySet
        /// </summary>
        /// <param name="dso"></param>
        /// <returns>JSON of the the DsObject.Properties PropertySet</returns>
        public static string SerializeProperties(this DsObject dso)
            {
            // Cloning with forJson adds a "$key_datatype" entry beside each key so
            // DeserializeProperties can restore int, guid, datetime and nested types. The set is
            // wrapped under a root "Properties" member, which is the name DeserializeProperties
            // looks for.
            DsPropertySet jsonPropertySet = dso.CloneProperties(true);
            return "{ \"Properties\": " + JsonSerializer.Serialize(jsonPropertySet, new JsonSerializerOptions { WriteIndented = true, PropertyNameCaseInsensitive = true }) + " }";
            }

        /// <summary>
        /// Converts the Json into a DsPropertySet object
        /// </summary>
        /// <param name="json">JSON Text</param>
        /// <returns></returns>
        public static DsPropertySet DeserializeProperties(this string json)
            {
            // Malformed JSON throws from JsonDocument.Parse. Valid JSON without a root
            // "Properties" member gives an empty set.
            JsonDocument jsonDocument = JsonDocument.Parse(json);
            var root = jsonDocument.RootElement;
            if (root.TryGetProperty("Properties", out JsonElement properties))
                {
                return ProcessPropertySet(properties);
                }
            return new DsPropertySet();
            }

        /// <summary>
        /// Recursively process the JsonElement into a DsPropertySet
        /// </summary>
        /// <param name="jsonElement"></param>
        /// <returns></returns>
        public static DsPropertySet ProcessPropertySet(this JsonElement jsonElement)
            {

            DsPropertySet newPropertySet = new();

            // Keys starting with "$" are type hints, not values. They are skipped here and only
            // read as the companion of their value key.
            foreach (JsonProperty nextElement in jsonElement.EnumerateObject().Where(e => e.Name.StartsWith("$") == false))
                {

                // With no hint key the lookup yields a default element whose text is empty, so the
                // JSON value kind decides the type below. Two members with the same hint name make
                // SingleOrDefault throw.
                string? varType = jsonElement.EnumerateObject().SingleOrDefault(e => e.Name == "$" + nextElement.Name + "_datatype").Value.ToString();

                switch (varType)
                    {
                    case "array":
                        // Every array element is read as a nested property set, so only lists of
                        // DsPropertySet round-trip through arrays.
                        List<DsPropertySet> propertySetList = nextElement.Value.EnumerateArray().Cast<JsonElement>().Select(jo => ProcessPropertySet(jo)).ToList();

                        newPropertySet[nextElement.Name] = propertySetList;
                        continue;
                    case "propertyset":
                        newPropertySet[nextElement.Name] = ProcessPropertySet(nextElement.Value);
                        continue;
                    }

                // Booleans need no hint. JSON null values, and number or string values with a hint
                // not listed below, are left out of the result entirely.
                if (nextElement.Value.ValueKind == JsonValueKind.True)
                    {
                    newPropertySet[nextElement.Name] = true;
                    continue;
                    }

                if (nextElement.Value.ValueKind == JsonValueKind.False)
                    {
                    newPropertySet[nextElement.Name] = false;
                    }
                else if (nextElement.Value.ValueKind == JsonValueKind.Number)
                    {
                    // Numbers without a hint become long.
                    if (Strings.IsEmpty(varType))
                        {
                        varType = "long";
                        }

                    // TryGet results are ignored, so a number that does not fit the hinted type is
                    // stored as that type's default. For example, 3000000000 hinted as int is
                    // stored as 0, and 2.5 with no hint is stored as 0L.
                    switch (varType)
                        {
                        case "int":
                            nextElement.Value.TryGetInt32(out int intNum);
                            newPropertySet[nextElement.Name] = intNum;
                            break;
                        case "long":
                            nextElement.Value.TryGetInt64(out long longNum);
                            newPropertySet[nextElement.Name] = longNum;
                            break;
                        case "decimal":
                            nextElement.Value.TryGetDecimal(out decimal outDecimal);
                            newPropertySet[nextElement.Name] = outDecimal;
                            break;
                        case "double":
                            nextElement.Value.TryGetDouble(out double dblNum);
                            newPropertySet[nextElement.Name] = dblNum;
                            break;
                        }
                    }
                else if (nextElement.Value.ValueKind == JsonValueKind.String)
                    {
                    // Strings without a hint stay strings. The "guid" and "datetime" hints parse
                    // the text, and unparseable text is stored as an empty Guid or a default
                    // DateTimeOffset.
                    if (Strings.IsEmpty(varType))
                        {
                        varType = "string";
                        }

                    switch (varType)
                        {
                        case "string":
                            newPropertySet[nextElement.Name] = nextElement.Value.ToString();
                            break;
                        case "guid":
                            nextElement.Value.TryGetGuid(out Guid outGuid);
                            newPropertySet[nextElement.Name] = outGuid;
                            break;
                        case "datetime":
                            nextElement.Value.TryGetDateTimeOffset(out DateTimeOffset outDateTimeOffset);
                            newPropertySet[nextElement.Name] = outDateTimeOffset;
                            break;
                        }
                    }
                }

            return newPropertySet;
            }

        #endregion


        } // End of class
    } // End of namespace
