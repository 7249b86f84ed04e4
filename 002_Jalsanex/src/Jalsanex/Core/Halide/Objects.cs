using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using Newtonsoft.Json.Bson;
using System.Reflection;

namespace Jalsanex.Extensions
{
    /// <summary>
    /// Custom wrapper for Objects (<see cref="System.Object"/>) operations.
    /// </summary>
    public static class Objects
    {
        /// <summary>
        /// Converts an object to a string using Base64Url encoding. Optionally compresses the string.
        /// </summary>
        /// <typeparam name="T">Data type of the source object.</typeparam>
        /// <param name="source">Object to convert to Base64Url encoded string.</param>
        /// <param name="compress">Specifies whether to compress the string before converting to Base64Url encoded string. (OPTIONAL, Default = false)</param>
        /// <returns><see cref="System.String"/></returns>
        public static string PackageAndEncode<T>(this T source, bool compress = false)
        {
            return source.Package(compress).Base64UrlEncode();
        }

        /// <summary>
        /// Converts a Base64Url encoded string into an object. Optionally specify whether string was also compressed.
        /// </summary>
        /// <typeparam name="T">Data type of the object to create.</typeparam>
        /// <param name="source">Base64Url encoded to create object from.</param>
        /// <param name="isCompressed">Specifies whether the original string was also compressed. (OPTIONAL, Default = false)</param>
        /// <returns><see cref="System.Object"/></returns>
        public static T DecodeAndUnPackage<T>(this string source, bool isCompressed = false)
        {
            return source.Base64UrlDecodeToBytes().UnPackage<T>(isCompressed);
        }

        /// <summary>
        /// Converts a <see cref="System.Object"/> into an encoded byte array. Optionally compresses the byte array.
        /// </summary>
        /// <typeparam name="T">Data type of the source object.</typeparam>
        /// <param name="source">Object to convert to encoded byte array.</param>
        /// <param name="compress">Specifies whether to compress the encoded byte array. (OPTIONAL, Default = false)</param>
        /// <returns><see cref="System.Byte[]"/></returns>
        public static byte[] Package<T>(this T source, bool compress = false)
        {
            byte[] bData = null;
            if (source != null)
            {
                using (MemoryStream oStream = new())
                using (BsonDataWriter oWriter = new(oStream))
                {
                    JsonSerializer serializer = new() { TypeNameHandling = TypeNameHandling.Objects };
                    // BSON's root must be a document, so a simple value or a list is packaged under "value", as DeepCopy does.
                    serializer.Serialize(oWriter, IsPackagedAsValue(typeof(T)) ? new Dictionary<string, T> { { "value", source } } : source);
                    bData = oStream.ToArray();
                }
            }

            if (bData != null)
                return compress ? bData.Compress() : bData;
            else
                return null;
        }

        /// <summary>
        /// Converts an encoded byte array into a <see cref="System.Object"/>. Optionally specify whether byte array is compressed in addition to being encoded.
        /// </summary>
        /// <typeparam name="T">Data type of the object to create.</typeparam>
        /// <param name="source">Encoded byte array to create object from.</param>
        /// <param name="isCompressed">Specifies whether the encoded byte array is also compressed. (OPTIONAL, Default = false)</param>
        /// <returns><see cref="System.Object"/></returns>
        public static T UnPackage<T>(this byte[] source, bool isCompressed = false)
        {
            if (source == null || source.Length <= 0) return default;

            if (isCompressed)
                source = source.Decompress();

            if (source == null || source.Length <= 0) return default;
            
            using (MemoryStream oStream = new(source))
            using (BsonDataReader oReader = new(oStream))
            {
                // Type names in the data are skipped, so outside data cannot choose which types are created.
                JsonSerializer serializer = new() { TypeNameHandling = TypeNameHandling.None };
                return IsPackagedAsValue(typeof(T)) ? serializer.Deserialize<Dictionary<string, T>>(oReader)["value"] : serializer.Deserialize<T>(oReader);
            }
        }

        /// <summary>
        /// Converts a (serializable) <see cref="System.Object"/> into a unique duplicate.
        /// </summary>
        /// <typeparam name="T">Data type of the source object.</typeparam>
        /// <param name="source">Object to convert into unique duplicate.</param>
        /// <returns><paramref name="T"/></returns>
        public static T DeepCopy<T>(this T source)
        {
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", nameof(source));
            }

            T retval;
            byte[] bData;
            JsonSerializer serializer = new()
            {
                TypeNameHandling = TypeNameHandling.Objects,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateParseHandling = DateParseHandling.DateTime
            };
            using (MemoryStream oStream = new())
            using (BsonDataWriter oWriter = new(oStream))
            {
                oWriter.DateTimeKindHandling = DateTimeKind.Utc; // Ensures that Time information in DataTime objects are preserved when copying
                oWriter.DateTimeZoneHandling = DateTimeZoneHandling.Utc;  // Ensures that Time information in DataTime objects are preserved when copying
                oWriter.DateFormatHandling = DateFormatHandling.IsoDateFormat;  // Ensures that Time information in DataTime objects are preserved when copying
                
                serializer.Serialize(oWriter, new Dictionary<string, T> { { "value", source } });
                bData = oStream.ToArray();
            }

            using (MemoryStream oStream = new(bData))
            using (BsonDataReader oReader = new(oStream))
            {
                oReader.DateTimeKindHandling = DateTimeKind.Utc;  // Ensures that Time information in DataTime objects are preserved when copying
                oReader.DateTimeZoneHandling = DateTimeZoneHandling.Utc;  // Ensures that Time information in DataTime objects are preserved when copying
                oReader.DateParseHandling = DateParseHandling.DateTime;  // Ensures that Time information in DataTime objects are preserved when copying

                retval = serializer.Deserialize<Dictionary<string, T>>(oReader)["value"];
            }

            // Double check
            _ = Synchronize(source, retval);

            return retval;
        }


        /// <summary>
        /// Converts a (serializable) <see cref="System.Object"/> into a unique duplicate (alias for <see cref="Jalsanex.Core.Halide.Objects.DeepCopy"/>. 
        /// </summary>
        /// <typeparam name="T">Data type of the source object.</typeparam>
        /// <param name="source">Object to convert into unique duplicate (alias for <see cref="Jalsanex.Core.Halide.Objects.DeepCopy"/>.</param>
        /// <returns><paramref name="T"/></returns>
        public static T Clone<T>(this T source)
        {
            return source.DeepCopy();
        }

        /// <summary>
        /// Copies all the properties of one object to another object of the same type.
        /// </summary>
        /// <typeparam name="T">Data type of the objects.</typeparam>
        /// <param name="source">Object to copy properties from.</param>
        /// <param name="destination">Object to copy properties to.</param>
        public static void Copy<T>(T source, T destination)
        {
            var properties = typeof(T).GetProperties().Where(p => p.CanWrite);

            foreach (var property in properties)
            {
                property.SetValue(destination, property.GetValue(source, null), null);
            }
        }


        /// <summary>
        /// Copies all the properties of a source object to a destination object of the same type.
        /// </summary>
        /// <typeparam name="T">Data type of the objects.</typeparam>
        /// <param name="source">Object to copy properties from.</param>
        /// <param name="destination">Object to copy properties to.</param>
        public static void ClonePropertiesTo<T>(this T source, T destination)
        {
            if (destination == null)
                destination = (T)Activator.CreateInstance(typeof(T));

            var properties = typeof(T)
                .GetProperties(BindingFlags.Public
                               | BindingFlags.NonPublic
                               | BindingFlags.Instance);

            foreach (var property in properties)
            {
                if (!property.CanWrite)
                    continue;

                if (property.PropertyType.IsSimpleType())
                {
                    property.SetValue(destination, property.GetValue(source, null), null);
                }
                else
                {
                    var value = property.GetValue(source, null);
                    if (value == null)
                    {
                        property.SetValue(destination, null, null);
                        continue;
                    }

                    property.SetValue(destination, value.DeepCopy());
                }

            }

        }

        /// <summary>
        /// Determines if a type is seen as a simple type (primitive types, enum types, and string).
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsSimpleType(this Type type)
        {
            return type.IsValueType || type.IsEnum || type.Equals(typeof(string));
        }

        /// <summary>
        /// Gets the underlying type of a an IEnumerable element.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Type GetUnderlyingType(this Type type) => type.GetElementType() ?? type.GetGenericArguments().FirstOrDefault() ?? type;

        private static bool IsPackagedAsValue(Type type) =>
            type.IsSimpleType() || (typeof(System.Collections.IEnumerable).IsAssignableFrom(type) && !typeof(System.Collections.IDictionary).IsAssignableFrom(type));

        private static object CopyCollection(object value)
        {
            if (value is string || value is not System.Collections.IEnumerable || !value.GetType().IsSerializable)
                return value;
            return typeof(Objects).GetMethod(nameof(DeepCopy)).MakeGenericMethod(value.GetType()).Invoke(null, new[] { value });
        }

        /// <summary>
        /// Gets the classes in the loaded assemblies that can be created and derive from a base class, or implement an interface.
        /// </summary>
        /// <param name="baseType">Base class or interface.</param>
        /// <param name="isInterface">Match types that implement the interface rather than subclasses. (OPTIONAL, Default = false)</param>
        /// <returns>Non-abstract classes.</returns>
        public static IEnumerable<Type> GetInheritedTypes(this Type baseType, bool isInterface = false)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null);
                    }
                })
                .Where(t => t.IsClass && !t.IsAbstract && (isInterface ? baseType.IsAssignableFrom(t) : t.IsSubclassOf(baseType)));
        }


        /// <summary>
        /// Copy properties from source to destination based on properties names, not types, and returns whether the objects matched
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="listSortProperty"></param>
        /// <param name="ignoredProperties"></param>
        /// <param name="compareOnly"></param>
        /// <param name="maxDepth"></param>
        /// <returns></returns>
        public static bool Synchronize(object source, object destination, string listSortProperty = null, List<string> ignoredProperties = null, bool compareOnly = false, int maxDepth = 1000)
        {
            bool syncSucceeded = true;

            if (source != null && maxDepth >= 0)
            {
                if (destination == null)
                {
                    if (compareOnly)
                        return false;
                    else
                    {
                        syncSucceeded = false;
                        destination = Activator.CreateInstance(source.GetType());
                    }
                }
                else if (source.GetType() != destination.GetType()) //Type mismatch
                    return false;

                if (source is System.Collections.IEnumerable sourceIterator && !sourceIterator.GetType().GetUnderlyingType().IsSimpleType())
                {
                    if (destination is not System.Collections.IEnumerable destinationIterator)
                        return syncSucceeded;

                    List<object> sourceItems = sourceIterator.Cast<object>().ToList();
                    List<object> destinationItems = destinationIterator.Cast<object>().ToList();

                    if (listSortProperty is not null && listSortProperty.HasValue())
                    {
                        sourceItems = sourceItems.OrderBy(i => (i?.GetType().GetProperty(listSortProperty) != null && i.GetType().GetProperty(listSortProperty)?.GetValue(i) is IComparable) ? i.GetType().GetProperty(listSortProperty)?.GetValue(i) : 0).ToList();
                        destinationItems = destinationItems.OrderBy(i => (i.GetType().GetProperty(listSortProperty) != null && i.GetType().GetProperty(listSortProperty)?.GetValue(i) is IComparable) ? i.GetType().GetProperty(listSortProperty)?.GetValue(i) : 0).ToList();
                    }

                    for (int i = 0; i < sourceItems.Count; i++)
                    {
                        object sourceItem = sourceItems.ElementAt(i);
                        object destinationItem = destinationItems.Count > i ? destinationItems.ElementAt(i) : null;

                        if (sourceItem != null && destinationItem != null) 
                            syncSucceeded = Synchronize(sourceItem, destinationItem, listSortProperty, ignoredProperties, compareOnly, maxDepth - 1) && syncSucceeded;
                        else if (sourceItem != null || destinationItem != null)
                        {
                            syncSucceeded = false;
                            // A source item with no destination item is copied into the first null slot, or added at the end.
                            if (sourceItem != null && !compareOnly && destinationIterator is System.Collections.IList destinationList)
                            {
                                destinationItem = sourceItem.GetType().IsSimpleType() ? sourceItem : Activator.CreateInstance(sourceItem.GetType());
                                if (destinationItem != sourceItem)
                                    Synchronize(sourceItem, destinationItem, listSortProperty, ignoredProperties, compareOnly, maxDepth - 1);
                                if (destinationList.IndexOf(null) is int nullIndex and >= 0)
                                    destinationList[nullIndex] = destinationItem;
                                else
                                    destinationList.Add(destinationItem);
                            }
                        }
                    }

                }
                else
                {
                    if (compareOnly && source is System.DateTime o && destination is System.DateTime d)
                        return o.Kind == d.Kind && o.Year == d.Year && o.Month == d.Month && o.Day == d.Day && o.Hour == d.Hour && o.Minute == d.Minute && o.Second == d.Second && o.Millisecond == d.Millisecond;

                    foreach (var sourceField in source.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(f => (ignoredProperties == null || !ignoredProperties.Contains(f.Name)) && !f.Attributes.HasFlag(FieldAttributes.InitOnly)))
                    {
                        try
                        {
                            object sourceFieldValue = sourceField.GetValue(source);
                            object destinationFieldValue = sourceField.GetValue(destination);

                            if (sourceField.FieldType.GetUnderlyingType().IsSimpleType())
                            {
                                //Special check for strings as strings are IEnumerable
                                if (sourceField.FieldType != typeof(char[]) && sourceFieldValue is System.Collections.IEnumerable ls && destinationFieldValue is System.Collections.IEnumerable ld)
                                {
                                    List<object> sl = ls.Cast<object>().ToList();
                                    List<object> sd = ld.Cast<object>().ToList();

                                    if (listSortProperty is not null && listSortProperty.HasValue())
                                    {
                                        sl = sl.OrderBy(i => (i?.GetType().GetProperty(listSortProperty) != null && i.GetType().GetProperty(listSortProperty)?.GetValue(i) is IComparable) ? i.GetType().GetProperty(listSortProperty)?.GetValue(i) : 0).ToList();
                                        sd = sd.OrderBy(i => (i?.GetType().GetProperty(listSortProperty) != null && i.GetType().GetProperty(listSortProperty)?.GetValue(i) is IComparable) ? i.GetType().GetProperty(listSortProperty)?.GetValue(i) : 0).ToList();
                                    }

                                    if (sd.Count > sl.Count)
                                        syncSucceeded = false;

                                    for (int i = 0; i < sl.Count; i++)
                                    {
                                        object sl_ = sl.ElementAt(i);
                                        object sd_ = sd.Count > i ? sd.ElementAt(i) : null;

                                        if (sl_ != null)
                                        {
                                            if (sd_ == null || !sl_.Equals(sd_))
                                                syncSucceeded = false;
                                        }
                                    }
                                }
                                else
                                {
                                    if (sourceFieldValue != null)
                                    {
                                        if (destinationFieldValue == null || !sourceFieldValue.Equals(destinationFieldValue))
                                            syncSucceeded = false;
                                    }
                                }
                                if (!compareOnly)
                                    sourceField.SetValue(destination, CopyCollection(sourceFieldValue));
                            }
                            else
                            {
                                syncSucceeded = Synchronize(sourceFieldValue, destinationFieldValue, listSortProperty, ignoredProperties, compareOnly, maxDepth - 1) && syncSucceeded;
                            }
                        }
                        catch { }
                    }

                    foreach (var sourceProperty in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(p => (ignoredProperties == null || !ignoredProperties.Contains(p.Name)) && p.CanWrite))
                    {
                        try
                        {
                            object sourcePropertyValue = sourceProperty.GetValue(source);
                            object destinationPropertyValue = sourceProperty.GetValue(destination);

                            // May Need to be Expanded as a List Of Types for other Primitive Scenarios
                            if (sourceProperty.PropertyType.GetUnderlyingType().IsSimpleType())
                            {
                                // Special check for strings as strings are IEnumerable
                                if (sourceProperty.PropertyType != typeof(char[]) && sourcePropertyValue is System.Collections.IEnumerable ls && destinationPropertyValue is System.Collections.IEnumerable ld)
                                {
                                    List<object> sl = ls.Cast<object>().ToList();
                                    List<object> sd = ld.Cast<object>().ToList();

                                    if (listSortProperty is not null && listSortProperty.HasValue())
                                    {
                                        sl = sl.OrderBy(i => (i?.GetType().GetProperty(listSortProperty) != null && i.GetType().GetProperty(listSortProperty)?.GetValue(i) is IComparable) ? i.GetType().GetProperty(listSortProperty)?.GetValue(i) : 0).ToList();
                                        sd = sd.OrderBy(i => (i.GetType().GetProperty(listSortProperty) != null && i.GetType().GetProperty(listSortProperty)?.GetValue(i) is IComparable) ? i.GetType().GetProperty(listSortProperty)?.GetValue(i) : 0).ToList();
                                    }

                                    if (sd.Count > sl.Count)
                                        syncSucceeded = false;

                                    for (int i = 0; i < sl.Count; i++)
                                    {
                                        object sl_ = sl.ElementAt(i);
                                        object sd_ = sd.Count > i ? sd.ElementAt(i) : null;

                                        if (sl_ != null)
                                        {
                                            if (sd_ == null || !sl_.Equals(sd_))
                                                syncSucceeded = false;
                                        }
                                    }
                                }
                                else
                                {
                                    if (sourcePropertyValue != null)
                                    {
                                        if (destinationPropertyValue == null || !sourcePropertyValue.Equals(destinationPropertyValue))
                                            syncSucceeded = false;
                                    }
                                }
                                if (!compareOnly)
                                    sourceProperty.SetValue(destination, CopyCollection(sourcePropertyValue));
                            }
                            else
                            {
                                syncSucceeded = Synchronize(sourcePropertyValue, destinationPropertyValue, listSortProperty, ignoredProperties, compareOnly, maxDepth - 1) && syncSucceeded;
                            }
                        }
                        catch { }
                    }
                }
            }
            else if (destination != null)
                syncSucceeded = false;

            return syncSucceeded;
        }


        /// <summary>
        /// Syncs all properties from one object with the properties of another object, and returns whether the destination object was modified by comparing property values
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="listSortProperty"></param>
        /// <param name="ignoredProperties"></param>
        /// <param name="maxDepth"></param>
        /// <returns></returns>
        public static bool SynchronizeTo(this object source, object destination, string listSortProperty = null, List<string> ignoredProperties = null, int maxDepth = 1000)
        {
            return Synchronize(source, destination, listSortProperty, ignoredProperties, false, maxDepth);
        }

        /// <summary>
        /// Compares all properties from an object to another object, and returns whether the objects are the same
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="listSortProperty"></param>
        /// <param name="ignoredProperties"></param>
        /// <param name="maxDepth"></param>
        /// <returns></returns>
        public static bool SameAs(this object source, object destination, string listSortProperty = null, List<string> ignoredProperties = null, int maxDepth = 1000)
        {
            return Synchronize(source, destination, listSortProperty, ignoredProperties, true, maxDepth);
        }


        /// <summary>
        /// Creates a copy of an array with all items randomized.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="array"></param>
        /// <returns></returns>
        public static T[] RandomizeArray<T>(this T[] array)
        {
            if (array.Length == 0)
            {
                return Array.Empty<T>();
            }

            Random random = new((int)DateTime.Now.Ticks);
            T[] retval = array.DeepCopy();

            int n = array.Length;
            while (n > 1)
            {
                var p = random.Next(n--);
                (retval[n], retval[p]) = (retval[p], retval[n]);
            }

            return retval;
        }

        /// <summary>
        /// Concatenates a sequence of string elements without a delimiter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="stringSelector"></param>
        /// <returns></returns>
        public static string ToConcatenatedString<T>(this IEnumerable<T> source, Func<T, string> stringSelector)
        {
            return ToConcatenatedString(source, stringSelector, string.Empty);
        }

        /// <summary>
        /// Concatenates a sequence of string elements separated by the specified delimiter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="stringSelector"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        public static string ToConcatenatedString<T>(this IEnumerable<T> source, Func<T, string> stringSelector, string delimiter)
        {
            System.Text.StringBuilder sb = new();
            bool first = false;
            
            foreach (var item in source)
            {
                if (first)
                    sb.Append(delimiter);

                sb.Append(stringSelector(item));
                first = true;
            }
            
            return sb.ToString();
        }


        /// <summary>
        /// Serializes Object to byte array using Json BSON Serializer. Useful for storage of complex objects in database
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static byte[] ToObjectByteArray<T>(this T source)
        {
            byte[] bData = null;
            if (source == null) return bData;

            using MemoryStream oStream = new();
            using BsonDataWriter oWriter = new(oStream);
            JsonSerializer serializer = new()
            {
                TypeNameHandling = TypeNameHandling.Objects,
                
            };
            serializer.Serialize(oWriter, new Dictionary<string, T>{{"value", source}});
            bData = oStream.ToArray();
            return bData;
        }

        /// <summary>
        /// Unserializes Object from byte array using Json BSON Serializer. Useful for storage of complex objects in database
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public static T FromObjectByteArray<T>(this byte[] data)
        {
            T retval = default;

            if (data == null) return retval;
            
            using MemoryStream oStream = new(data);
            using BsonDataReader oReader = new(oStream);
            // Type names in the data are skipped, so outside data cannot choose which types are created.
            JsonSerializer serializer = new()
            {
                TypeNameHandling = TypeNameHandling.None
            };

            Dictionary<string, T> rawData = serializer.Deserialize<Dictionary<string, T>>(oReader);
            if (rawData != null)
                retval = rawData["value"];

            return retval;
        }


        /// <summary>
        /// Gets the value of an object property. If the source object is an instance of a generic object, it converts it to the object type first then gets the property value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static T GetPropertyValue<T>(this object item, string propertyName)
        {
            try
            {
                if (item is IConvertible || item.GetType().GetInterfaces().Any(i => i == typeof(IConvertible)) || item.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IConvertible)))
                {
                    return (T)Convert.ChangeType(item, typeof(T)).GetType().GetProperty(propertyName)?.GetValue(item);
                }
                else
                {
                    return (T)item.GetType().GetProperty(propertyName)?.GetValue(item, null);
                }
            }
            catch
            {
                return (T)item.GetType().GetProperty(propertyName)?.GetValue(item, null);
            }
        }


        
        /// <summary>
        /// Add or update a key/value pair to a Dictionary object.
        /// </summary>
        /// <typeparam name="TK"></typeparam>
        /// <typeparam name="TV"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddUpdate<TK, TV>(this Dictionary<TK, TV> dictionary, TK key, TV value)
        {
            if (dictionary.ContainsKey(key))
                dictionary[key] = value;
            else
                dictionary.Add(key, value);
        }


        /// <summary>
        /// Safely get a value from a dictionary, such that it will return default if the key is not present in the dictionary
        /// </summary>
        /// <typeparam name="TK"></typeparam>
        /// <typeparam name="TV"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static TV SafeGet<TK, TV>(this Dictionary<TK, TV> dictionary, TK key)
        {
            if (!dictionary.ContainsKey(key))
                return default;
            return dictionary[key];
        }


        /// <summary>
        /// Safely get a value from a dictionary, such that it will return a default value of your choosing if the key is not present in the dictionary
        /// </summary>
        /// <typeparam name="TK"></typeparam>
        /// <typeparam name="TV"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static TV SafeGet<TK, TV>(this Dictionary<TK, TV> dictionary, TK key, TV defaultValue)
        {
            if (!dictionary.ContainsKey(key))
                return defaultValue;
            return dictionary[key];
        }
    }
}
