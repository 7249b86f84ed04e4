/*
 * Stores named values in a ConcurrentDictionary and normalizes each value on the way in. The shown
 * write paths reject keys containing a period and pass the value through TransformDataType. That
 * method keeps a fixed set of primitive types, widens short to int, turns DateTime into
 * DateTimeOffset, recurses into nested sets and lists of sets, and turns anything else into its
 * string. GetDataType maps a stored value back to a short type name. The indexer returns null for
 * a missing key, and the typed getters cast the stored value directly, so a value written as a
 * short must be read back as int. The factory overloads of GetOrAdd and AddOrUpdate throw, leaving
 * the normalizing overloads as the way to write.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalsanex.Extensions;

namespace Jalsanex.Core.Halide
{
    /// <summary>
    /// DsPropertySet
    /// </summary>
    public sealed class DsPropertySet : ConcurrentDictionary<string, object>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Halide.DsPropertySet"/> class.
        /// </summary>
        public DsPropertySet()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Halide.DsPropertySet"/> class.
        /// </summary>
        /// <param name="kvps">Kvps.</param>
        public DsPropertySet(IEnumerable<KeyValuePair<string, object>> kvps)
        {
            // Empty input returns at once; a null sequence makes Any throw ArgumentNullException.
            if (!kvps.Any()) return;
            // Keys beginning with $ are dropped and the rest go through AddOrUpdate. A later
            // duplicate key overwrites an earlier one, and a key with a period throws.
            foreach (var (key, value) in kvps.Where(k => !k.Key.StartsWith("$")))
                AddOrUpdate(key, value);
        }

        /// <summary>
        /// this[]
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public new object this[string key]
        {
            get
            {
                // A missing key yields null instead of the KeyNotFoundException the base indexer
                // throws.
                return !ContainsKey(key) ? null : base[key];
            }
            set
            {
                // Assignment goes through AddOrUpdate, so indexer writes are period-checked and
                // normalized like the other writes.
                AddOrUpdate(key, value);
            }
        }

        /// <summary>
        /// Value
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public T Value<T>(string propertyName) => (T)this[propertyName];

        /// <summary>
        /// Value
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public string Value(string propertyName) => (string)this[propertyName];

        /// <summary>
        /// PropertySet
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public DsPropertySet PropertySet(string propertyName) => (DsPropertySet)this[propertyName];

        /// <summary>
        /// PropertySetList
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public List<DsPropertySet> PropertySetList(string propertyName) => (List<DsPropertySet>)this[propertyName];

        /// <summary>
        /// GetOrAdd
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public object GetOrAdd(string key, object value)
        {
            // Checked before the lookup, so a key with a period throws even when it would only
            // have been read.
            if (key.Contains('.'))
                throw new Exception("Halide.DsPropertySet => property names cannot contain periods.");

            // An existing value is returned as stored and the passed value is ignored.
            if (ContainsKey(key))
                return this[key];

            // The normalized form is what gets returned, so for example a DateTime argument comes
            // back as a DateTimeOffset.
            var val = TransformDataType(value);
            // Add goes through TryAdd, which normalizes again; the second pass leaves an already
            // normalized value unchanged.
            Add(key, val);
            return val;
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public DsPropertySet Add(string key, object value)
        {
            // The TryAdd result is discarded: if the key exists the old value stays and nothing
            // signals it. The set is returned for chaining.
            TryAdd(key, value);
            return this;
        }

        /// <summary>
        /// AddOrUpdate
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public DsPropertySet AddOrUpdate(string key, object value)
        {
            if (key.Contains('.'))
                throw new Exception("Halide.DsPropertySet => property names cannot contain periods.");

            var val = TransformDataType(value);
            // The update callback ignores the old value and returns the new normalized one, making
            // this a plain overwrite.
            base.AddOrUpdate(key, val, (_, _) => val);
            return this;
        }

        /// <summary>
        /// TryAdd
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryAdd(string key, object value)
        {
            if (key.Contains('.'))
                throw new Exception("Halide.DsPropertySet => property names cannot contain periods.");

            object val = TransformDataType(value);
            // Returns false and stores nothing when the key is already present.
            return base.TryAdd(key, val);
        }

        /// <summary>
        /// TryAdd
        /// </summary>
        /// <param name="kvp"></param>
        /// <returns></returns>
        public bool TryAdd(KeyValuePair<string, object> kvp)
        {
            // Forwards key and value, so the same period check and normalization apply.
            return TryAdd(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// SetValue
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public DsPropertySet SetValue(string propertyName, object value)
        {
            // Goes through the indexer setter and thus AddOrUpdate; returns the set for chaining.
            this[propertyName] = value;
            return this;
        }

        /// <summary>
        /// AddPropertySet
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public DsPropertySet AddPropertySet(string propertyName)
        {
            // Replaces any existing value under this name with a new empty set and returns the
            // stored instance, so entries added to the result appear inside this set.
            this[propertyName] = new DsPropertySet();
            return (DsPropertySet)this[propertyName];
        }

        /// <summary>
        /// AddPropertySetList
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public List<DsPropertySet> AddPropertySetList(string propertyName)
        {
            // Likewise replaces any value with an empty list and returns the stored list, so sets
            // appended to it become part of this set.
            this[propertyName] = new List<DsPropertySet>();
            return (List<DsPropertySet>)this[propertyName];
        }

        /// <summary>
        /// TryRemove
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryRemove(string key, out object value)
        {
            // The period rule applies to removal too, so such a key throws rather than returning
            // false.
            if (key.Contains('.'))
                throw new Exception("Halide.DsPropertySet => property names cannot contain periods.");
            return base.TryRemove(key, out value);
        }

        /// <summary>
        /// TryRemove
        /// </summary>
        /// <param name="kvp"></param>
        /// <returns></returns>
        public bool TryRemove(KeyValuePair<string, object> kvp)
        {
            // Removes by key alone; the value in the pair is not compared.
            return TryRemove(kvp.Key, out _);
        }

        /// <summary>
        /// HasValue
        /// </summary>
        /// <param name="propName"></param>
        /// <returns></returns>
        public bool HasValue(string propName) => ContainsKey(propName) && this[propName] != null && this[propName].ToString().HasValue();

        /// <summary>
        /// GetOrAdd with factory
        /// </summary>
        /// <param name="key"></param>
        /// <param name="addValueFactory"></param>
        /// <returns></returns>
        public new object GetOrAdd(string key, Func<string, object> addValueFactory)
        {
            // This and the other factory overloads throw unconditionally; a factory's result would
            // otherwise reach the base dictionary without passing through TransformDataType.
            throw new Exception("GetOrAdd() with value factory is not supported.");
        }

        /// <summary>
        /// GetOrAdd with factory
        /// </summary>
        /// <param name="key"></param>
        /// <param name="valueFactory"></param>
        /// <param name="factoryArgument"></param>
        /// <returns></returns>
        public new T GetOrAdd<T>(string key, Func<string, T, object> valueFactory, T factoryArgument)
        {
            throw new Exception("GetOrAdd() with value factory is not supported.");
        }

        /// <summary>
        /// AddOrUpdate with factory
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="updateValueFactory"></param>
        /// <returns></returns>
        public new void AddOrUpdate(string key, object value, Func<string, object, object> updateValueFactory)
        {
            throw new Exception("AddOrUpdate() with value factory is not supported.");
        }

        /// <summary>
        /// AddOrUpdate with factories
        /// </summary>
        /// <param name="key"></param>
        /// <param name="addValueFactory"></param>
        /// <param name="updateValueFactory"></param>
        /// <returns></returns>
        public new void AddOrUpdate(string key, Func<string, object> addValueFactory, Func<string, object, object> updateValueFactory)
        {
            throw new Exception("AddOrUpdate() with value factories is not supported.");
        }

        /// <summary>
        /// AddOrUpdate with factories
        /// </summary>
        /// <param name="key"></param>
        /// <param name="addValueFactory"></param>
        /// <param name="updateValueFactory"></param>
        /// <param name="factoryArgument"></param>
        /// <returns></returns>
        public new T AddOrUpdate<T>(string key, Func<string, T, object> addValueFactory, Func<string, object, T, object> updateValueFactory, T factoryArgument)
        {
            throw new Exception("AddOrUpdate() with value factories is not supported.");
        }

        /// <summary>
        /// GetDataType
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetDataType(object value)
        {
            // Each test uses ?., so a null value fails every check and falls through to "string".
            if (value?.GetType() == typeof(bool)) return "bool";

            // DateTime and DateTimeOffset share "datetime"; after TransformDataType only
            // DateTimeOffset is stored.
            if (value?.GetType() == typeof(DateTimeOffset) || value?.GetType() == typeof(DateTime)) return "datetime";

            if (value?.GetType() == typeof(decimal)) return "decimal";

            if (value?.GetType() == typeof(double)) return "double";

            if (value?.GetType() == typeof(Guid)) return "guid";

            // short reports "int", matching the widening TransformDataType applies.
            if (value?.GetType() == typeof(int) || value?.GetType() == typeof(short)) return "int";

            if (value?.GetType() == typeof(long)) return "long";

            if (value?.GetType() == typeof(DsPropertySet)) return "propertyset";

            if (value?.GetType() == typeof(List<DsPropertySet>) || value?.GetType() == typeof(IEnumerable<DsPropertySet>)) return "array";

            // Any other type, such as float or an enum, reports "string", which matches
            // TransformDataType storing its text.
            return "string";
        }

        /// <summary>
        /// TransformDataType
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public object TransformDataType(object value)
        {
            // These types are already in stored form and pass through unchanged, so a repeated
            // normalization pass changes nothing. DateTime is absent here because it is converted
            // below.
            if (value?.GetType() == typeof(bool) ||
                value?.GetType() == typeof(DateTimeOffset) ||
                value?.GetType() == typeof(decimal) ||
                value?.GetType() == typeof(double) ||
                value?.GetType() == typeof(Guid) ||
                value?.GetType() == typeof(int) ||
                value?.GetType() == typeof(long) ||
                value?.GetType() == typeof(string))
                return value;

            if (value?.GetType() == typeof(DsPropertySet))
            {
                // A nested set is normalized in place and the same instance is returned.
                TransformDataTypes((DsPropertySet)value);
                return value;
            }

            // Tested with is, so any sequence of sets, List<DsPropertySet> included, has each
            // element normalized and is returned as the same object.
            if (value is IEnumerable<DsPropertySet>)
            {
                foreach (var v in (IEnumerable<DsPropertySet>)value)
                    TransformDataTypes(v);
                return value;
            }

            // Example: (short)7 is stored as int 7, so it must be read with Value<int>.
            if (value?.GetType() == typeof(short)) return (int)(short)value;

            if (value?.GetType() == typeof(DateTime))
            {
                var dateTime = (DateTime)value;
                // A UTC value becomes an offset of zero.
                if (dateTime.Kind == DateTimeKind.Utc) return new DateTimeOffset(dateTime);
                // Local and Unspecified kinds both take the machine's local offset for that
                // moment, so on a host at UTC+2 the result carries +02:00.
                return new DateTimeOffset(dateTime, TimeZoneInfo.Local.GetUtcOffset(dateTime));
            }

            // Null stays null. Any other type is stored as its ToString text, which for numbers
            // such as float depends on the current culture.
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// TransformDataTypes
        /// </summary>
        public void TransformDataTypes()
        {
            // Normalizes the whole set in place, including nested sets and lists of sets.
            TransformDataTypes(this);
        }

        /// <summary>
        /// TransformDataTypes
        /// </summary>
        public void TransformDataTypes(DsPropertySet dictionary)
        {
            // ConcurrentDictionary allows writes while it is enumerated, so reassigning each key
            // inside the loop does not throw. The indexer write normalizes the value a second
            // time, which leaves stored forms unchanged.
            foreach (var (key, value) in dictionary)
                dictionary[key] = TransformDataType(value);
        }
    }
}
