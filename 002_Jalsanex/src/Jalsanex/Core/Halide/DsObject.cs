using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Jalsanex.Extensions;

namespace Jalsanex.Core.Halide;

/// <summary>
/// Represents a DataStore object which can be a content item or media item
/// </summary>
public class DsObject
    {

    /// <summary>
    /// Basic constructor
    /// </summary>
    public DsObject()
        {
        // A new object gets a fresh Id and IsNew = true. The original dates, lineage and property
        // set start equal to the current ones, while OriginalId, OriginalParentId and
        // OriginalOwnerId stay null.
        Id = Guid.NewGuid();
        IsNew = true;   // indicates a new object needs to be written to the database
        CreateDate = DateTimeOffset.UtcNow;
        // LastDate takes the same timestamp as CreateDate, so the two start identical.
        LastDate = CreateDate;

        // Defaults
        OriginalCreateDate = CreateDate;
        OriginalLastDate = LastDate;
        Lineage = new List<Guid>();
        OriginalLineage = new List<Guid>();
        Properties = new DsPropertySet();
        OriginalProperties = new DsPropertySet();
        }

    /// <summary>
    /// Unique identifier for the item. Every item has a unique GUID key
    /// </summary>
    public Guid? Id { get; set; }

    /// <summary>
    /// Indicates a new DataStore object is going to be added to the database
    /// </summary>
    public bool IsNew { get; set; }

    /// <summary>
    /// The type of DataStore object (content, media, member, etc)
    /// </summary>
    public string? ObjectType { get; set; }

    /// <summary>
    /// The date and time the item was created
    /// </summary>
    public DateTimeOffset CreateDate { get; set; }

    /// <summary>
    /// The date and time the item was last saved
    /// </summary>
    public DateTimeOffset LastDate { get; set; }

    /// <summary>
    /// The ID of the parent, if applicable. This is typically the "parent" media folder. This would be null for content items or media items at the root level. Note that this does *not* take the place of a relationship. See the Relations table in the database schema.
    /// </summary>
    public Guid? ParentId { get; set; } = null;

    /// <summary>
    /// The ID of the owner. This is typically a user
    /// </summary>
    public Guid? OwnerId { get; set; }

    /// <summary>
    /// The lineage is a list of parents and their manufactured GUIDs to determine inheritance where global properties can be applied
    /// </summary>
    public List<Guid> Lineage { get; }

    /// <summary>
    /// Indicates if the item is deleted (soft delete). Query items as "not deleted" to get the current live items.
    /// </summary>
    public bool IsDeleted { get; set; }

    /// <summary>
    /// Indicates if the item is private and should only be returned when explicitly requested. This limits the item from items() query result for reader and viewer roles. See DataStore.Grants
    /// </summary>
    public bool IsPrivate { get; set; }

    /// <summary>
    /// Indicates if the item is read-only. Set the property via DataStore.Grants to assign roles as Read-Only. This is application specific. Halide does not enforce read only.
    /// </summary>
    public bool IsReadOnly { get; set; }

    /// <summary>
    /// Optional property to sort the items. When returning items in custom SQL queries (such as CTEs), you can sort ascending by this value across sets of children. For example, getItems(parent).OrderBy(i => i.Sort)
    /// </summary>
    public int Sort { get; set; } = 0;

    /// <summary>
    /// Optional property to store global levels in a SqlCTE document hierarchy of items. Halide does not have "provisioned" downline information fully loaded into the database like Umbraco. Instead of each item having a downline of all decendant items, Halide uses Common Table Expressions to recursively calculate the downline. Part of this process is also figureing out each item's depth in the CTE as the plan may not know this in advance (ex: starting at the top of and going downward). The depth value is hydrated into each item and is available for custom SQL to use when sorting and parsing downline items. The depth is relative to the starting depth which is at zero. It is not recommended to update this property as each item has this value calculated at runtime upon retrieval. 
    /// </summary>
    public int Depth { get; set; } = 0;

    /// <summary>
    /// Dynamic properties that are circumstantial to the item type. For example, a page item may have headline and teaser properties. These properties are defined by the project and are typically specific to each item type.
    /// </summary>
    public DsPropertySet Properties { get; set; }

    /// <summary>
    /// The persisted version of the item's properties
    /// </summary>
    public DsPropertySet OriginalProperties { get; set; }

    /// <summary>
    /// Ease of access property
    /// </summary>
    [JsonIgnore]
    public bool HasId => Id.HasValue;

    // These are reset after a save action

    /// <summary>
    /// Same as Id
    /// </summary>
    public Guid? OriginalId { get; set; }

    /// <summary>
    /// Same as ObjectType
    /// </summary>
    public string? OriginalObjectType { get; set; }

    /// <summary>
    /// Same as CreateDate
    /// </summary>
    public DateTimeOffset OriginalCreateDate { get; set; }

    /// <summary>
    /// Same as LastDate
    /// </summary>
    public DateTimeOffset OriginalLastDate { get; set; }

    /// <summary>
    /// Same as ParentId
    /// </summary>
    public Guid? OriginalParentId { get; set; } = null;

    /// <summary>
    /// Same as OwnerId
    /// </summary>
    public Guid? OriginalOwnerId { get; set; }

    /// <summary>
    /// Same as Lineage
    /// </summary>
    public List<Guid> OriginalLineage { get; }

    /// <summary>
    /// Same as IsDeleted
    /// </summary>
    public bool OriginalIsDeleted { get; set; }

    /// <summary>
    /// Same as IsPrivate
    /// </summary>
    public bool OriginalIsPrivate { get; set; }

    /// <summary>
    /// Same as IsReadOnly
    /// </summary>
    public bool OriginalIsReadOnly { get; set; }

    /// <summary>
    /// Same as Sort
    /// </summary>
    public int OriginalSort { get; set; } = 0;

    /// <summary>
    /// Same as Depth
    /// </summary>
    public int OriginalDepth { get; set; } = 0;


    /// <summary>
    /// Access Property values by key
    /// </summary>
    /// <param name="propertyName">Key</param>
    /// <returns>Property value as object</returns>
    public object this[string propertyName]
        {
        // Reads and writes go straight to Properties. OriginalProperties is not touched, so a
        // change shows up when the two are compared.
        get => Properties[propertyName];
        set => Properties[propertyName] = value;
        }

    /// <summary>
    /// Returns the property value as the specified type
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    /// <param name="propertyName">Key</param>
    /// <returns>Property value as Type is possible</returns>
    public T Value<T>(string propertyName)
        {
        // This is a plain cast with no conversion. A value deserialized without a hint is a boxed
        // long, so Value<int> on it throws InvalidCastException.
        return (T)Properties[propertyName];
        }

    /// <summary>
    /// Returns the property value as a string
    /// </summary>
    /// <param name="propertyName">Key</param>
    /// <returns>Property value as a string if possible</returns>
    public string Value(string propertyName)
        {
        // A null value returns null. A non-string value throws InvalidCastException.
        return (string)Properties[propertyName];
        }

    /// <summary>
    /// Access the Property value as a PropertySet object
    /// </summary>
    /// <param name="propertyName">Key</param>
    /// <returns>PropertySet</returns>
    public DsPropertySet PropertySet(string propertyName)
        {
        return (DsPropertySet)Properties[propertyName];
        }

    /// <summary>
    /// Access the Property value as a List of PropertySet
    /// </summary>
    /// <param name="propertyName">Key</param>
    /// <returns>List of PropertySet</returns>
    public List<DsPropertySet> PropertySetList(string propertyName)
        {
        return (List<DsPropertySet>)Properties[propertyName];
        }


    /// <summary>
    /// Returns the DsPropertySet after adding the value
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    /// <returns>DsPropertySet</returns>
    public DsPropertySet Add(string key, object value)
        {
        Properties.Add(key, value);
        return Properties;
        }

    /// <summary>
    /// Starts the process to add a Property Value PropertySet
    /// </summary>
    /// <param name="propertyName">Property Key</param>
    /// <returns>PropertySet that can then be added to</returns>
    public DsPropertySet AddPropertySet(string propertyName)
        {
        // Any existing value under the key is replaced. The returned set is the same instance
        // stored in Properties, so anything added to it fills the item's property.
        Properties[propertyName] = new DsPropertySet();
        return (DsPropertySet)Properties[propertyName];
        }

    /// <summary>
    /// Starts the process to add a Property Value List of PropertySet
    /// </summary>
    /// <param name="propertyName">Property Key</param>
    /// <returns>List of PropertySet that can then be added to</returns>
    public List<DsPropertySet> AddPropertySetList(string propertyName)
        {
        // Any existing value under the key is replaced. The returned list is the stored instance.
        Properties[propertyName] = new List<DsPropertySet>();
        return (List<DsPropertySet>)Properties[propertyName];
        }

    /// <summary>
    /// Sets the property value
    /// </summary>
    /// <param name="propertyName">Key</param>
    /// <param name="value">Value</param>
    /// <returns>DsPropertySet</returns>
    public DsPropertySet SetValue(string propertyName, object value)
        {
        Properties[propertyName] = value;
        return Properties;
        }

    /// <summary>
    /// Indicates if the property value has a value that is not null or empty
    /// </summary>
    /// <param name="propName">Key</param>
    /// <returns>True or false</returns>
    public bool HasValue(string propName)
        {
        // A missing key or a null value counts as no value. Otherwise the decision rests on the
        // value's string form, so 0 and false count as values.
        if (!Properties.ContainsKey(propName))
            {
            return false;
            }
        return (Properties[propName] != null && Strings.HasValue(Properties[propName].ToString()));
        }



    /// <summary>
    /// Checks to see if the Id, ParentId, OwnerId, ObjectType, CreateDate, LastDate, IsDeleted, IsNew, Depth, Sort, Lineage, and all Properties are equal
    /// </summary>
    /// <param name="dso2"></param>
    /// <returns></returns>
    public bool ObjectsAreEqual(DsObject dso2)
        {
        // A null argument is reported as equal.
        bool Modified = false;

        // Careful with nulls!
        if (dso2 == null)
            {
            return (!(Modified)); // Objects are the same if they are null I guess
            }

        // Nullable GUIDs differ when only one side has a value, or when both have values that
        // differ.
        if (Id.HasValue != dso2.Id.HasValue || (Id.HasValue && Id!.Value != dso2.Id!.Value))
            Modified = true;


        if (ParentId.HasValue != dso2.ParentId.HasValue || (ParentId.HasValue && ParentId!.Value != dso2.ParentId!.Value))
            Modified = true;


        if (OwnerId.HasValue != dso2.OwnerId.HasValue || (OwnerId.HasValue && OwnerId!.Value != dso2.OwnerId!.Value))
            Modified = true;

        Modified |= (ObjectType != dso2.ObjectType);

        // DateTimeOffset equality compares the UTC instant, so 10:00 +02:00 equals 08:00 +00:00.
        Modified |= (CreateDate != dso2.CreateDate);

        Modified |= (LastDate != dso2.LastDate);

        Modified |= (Depth != dso2.Depth);

        Modified |= (Sort != dso2.Sort);

        Modified |= (IsDeleted != dso2.IsDeleted);

        // IsNew is part of the comparison, so an unsaved object and an otherwise identical saved
        // one differ.
        Modified |= (IsNew != dso2.IsNew);

        Modified |= (IsPrivate != dso2.IsPrivate);

        Modified |= (IsReadOnly != dso2.IsReadOnly);


        // Lineage must match in both count and order. A null lineage on dso2 counts as a change.
        if ((dso2.Lineage != null) && (Lineage.Count == dso2.Lineage.Count))
            {
            if (Lineage.Count > 0)
                {
                for (int idx = 0; idx < Lineage.Count; idx++)
                    {
                    Modified |= Lineage[idx] != dso2.Lineage[idx];
                    }
                }
            }
        else
            {
            Modified = true;
            }

        // Properties are compared only when every other field already matches.
        if (Modified == false)
            {
            Modified |= (PropertySetsAreEqual(Properties, dso2.Properties) == false);
            }

        return (!(Modified));

        }


    /// <summary>
    /// Compares two PropertySets and returns true if they are equal
    /// </summary>
    /// <param name="propSet1"></param>
    /// <param name="dictionary2"></param>
    /// <returns></returns>
    public static bool PropertySetsAreEqual(DsPropertySet propSet1, DsPropertySet dictionary2)
        {
        // Two sets are equal only with the same key count and every key of the first present in
        // the second. Each value is then compared according to the runtime type of the first set's
        // value. Any type not listed below, such as DateTime, makes the sets unequal even against
        // an identical value.
        bool Modified = false;


        if (propSet1.Count == dictionary2.Count)
            {
            foreach (KeyValuePair<string, object?> pair in propSet1)
                {
                if (dictionary2.ContainsKey(pair.Key) == false)
                    {
                    Modified = true;
                    }
                }

            if (Modified == false)
                {
                foreach (KeyValuePair<string, object?> pair in propSet1)
                    {
                    // When one side is null and the other is not, they differ. When both are null,
                    // they are equal.
                    if ((pair.Value == null && dictionary2[pair.Key] != null) || (pair.Value != null && dictionary2[pair.Key] == null))
                        {
                        Modified = true;
                        }
                    else if (pair.Value == null && dictionary2[pair.Key] == null)
                        {
                        // Both objects are null, so they are equal
                        }
                    else if (pair.Value?.GetType() == typeof(string))
                        {
                        // Strings are compared by text, so the string "5" matches an int 5 in the
                        // second set.
                        Modified |= (pair.Value?.ToString() != dictionary2[pair.Key]?.ToString());
                        }
                    else if (pair.Value?.GetType() == typeof(Guid))
                        {
                        // From here on, the second value is cast to the first value's type, except
                        // that whole numbers compare as long, so an int matches the same value read
                        // back as a long. Another mismatch, such as a decimal against a double,
                        // throws InvalidCastException.
                        Modified |= ((Guid?)pair.Value != (Guid?)(dictionary2[pair.Key] ?? default(Guid)));
                        }
                    else if (pair.Value?.GetType() == typeof(int))
                        {
                        Modified |= ((int)pair.Value! != Convert.ToInt64(dictionary2[pair.Key] ?? 0));
                        }
                    else if (pair.Value?.GetType() == typeof(long))
                        {
                        Modified |= ((long)pair.Value! != Convert.ToInt64(dictionary2[pair.Key] ?? 0L));
                        }
                    else if (pair.Value?.GetType() == typeof(decimal))
                        {
                        Modified |= ((decimal?)pair.Value != (decimal?)(dictionary2[pair.Key] ?? 0m));
                        }
                    else if (pair.Value?.GetType() == typeof(double))
                        {
                        // The tolerance is double.Epsilon, so the comparison is effectively exact:
                        // 0.1 + 0.2 against 0.3 differs by about 5.5e-17 and counts as modified.
                        Modified |= (Math.Abs((double)pair.Value! - (double)(dictionary2[pair.Key] ?? 0d)) > double.Epsilon);
                        }
                    else if (pair.Value?.GetType() == typeof(bool))
                        {
                        Modified |= ((bool?)pair.Value != (bool?)(dictionary2[pair.Key] ?? false));
                        }
                    else if (pair.Value?.GetType() == typeof(DateTimeOffset) || dictionary2[pair.Key]?.GetType() == typeof(DateTimeOffset))
                        {
                        // DateTimeOffsets compare by UtcTicks, so the same instant with different
                        // offsets is equal.
                        Modified |= ((DateTimeOffset?)pair.Value ?? default(DateTimeOffset)).UtcTicks != ((DateTimeOffset)(dictionary2[pair.Key] ?? default(DateTimeOffset))).UtcTicks;
                        }
                    else if ((pair.Value?.GetType() == typeof(List<DsPropertySet>)) || (pair.Value?.GetType() == typeof(IEnumerable<DsPropertySet>)))
                        {
                        // The lists must hold as many items, and each item of the first must equal
                        // some item of the second. Order is not checked.
                        Modified |= (((List<DsPropertySet>?)pair.Value)?.Count ?? 0) != (((List<DsPropertySet>?)dictionary2[pair.Key])?.Count ?? 0);
                        foreach (DsPropertySet item1 in (List<DsPropertySet>?)pair.Value ?? new List<DsPropertySet>())
                            {
                            bool br = false;
                            foreach (DsPropertySet item2 in (List<DsPropertySet>?)(dictionary2[pair.Key]) ?? new List<DsPropertySet>())
                                {
                                br |= PropertySetsAreEqual(item1, item2);
                                }
                            Modified |= br == false;
                            }
                        }
                    else if (pair.Value?.GetType() == typeof(DsPropertySet))
                        {
                        // Nested sets are compared recursively. A null counterpart is treated as
                        // an empty set.
                        Modified |= PropertySetsAreEqual((DsPropertySet)pair.Value!, (DsPropertySet)(dictionary2[pair.Key] ?? new DsPropertySet())) == false;
                        }
                    else
                        {
                        // Default if unexpected
                        Modified = true;
                        }
                    }
                }

            }
        else
            {
            Modified = true;
            }

        return (!(Modified));

        }






    /// <summary>
    /// Copies the properties of this DsObject to the specified object
    /// </summary>
    /// <param name="dso2">DsObject to copy to</param>
    /// <param name="forJson">Indicates if the PropertySets are going to be consumed by System.Text.Json so that the proper datatype is included</param>
    public void CloneDsObjectTo(DsObject dso2, bool forJson = false)
        {

        // No need to clone to self
        if (ReferenceEquals(this, dso2))
            {
            return;
            }

        // Null check
        if (dso2 == null)
            {
            return;
            }

        // General properties - these do not rely on the Cloned() methods so they are set here
        dso2.Id = Id;
        dso2.ParentId = ParentId;
        dso2.OwnerId = OwnerId;
        dso2.ObjectType = ObjectType; // Not usually required but perfect to include just in case

        dso2.CreateDate = CreateDate;
        dso2.LastDate = LastDate;

        dso2.Depth = Depth;
        dso2.Sort = Sort;

        dso2.IsDeleted = IsDeleted;
        // IsNew is copied too, so a clone of an unsaved object is also treated as new.
        dso2.IsNew = IsNew;
        dso2.IsPrivate = IsPrivate;
        dso2.IsReadOnly = IsReadOnly;

        // Clear existing properties
        dso2.Properties.Clear();
        // Both sets receive equal cloned values, so the target starts with Properties equal to
        // OriginalProperties. OriginalProperties gets its own copy of each value, so editing a
        // nested set or list of Properties in place leaves it as it was.
        dso2.OriginalProperties.Clear();

        // Populate the Properties
        foreach (KeyValuePair<string, object?> propertyItem in this.CloneProperties(Properties, forJson))
            {
            // With forJson, the "$key_datatype" hint entries land in the target's Properties as
            // well.
            dso2.Properties.Add(propertyItem.Key, propertyItem.Value);

            // Replicate the properties to OrigionalProperties as that is what Halide expects after an object is retrieved (it is then cloned at that point)
            dso2.OriginalProperties.Add(propertyItem.Key, CloneProperties(new DsPropertySet { [propertyItem.Key] = propertyItem.Value })[propertyItem.Key]);
            }

        // Clear out the lineage and repopulate
        dso2.Lineage?.Clear();
        // Lineage is get-only, so it is refilled element by element. The two objects never share
        // one list.
        dso2.Lineage?.AddRange(Lineage);

        // Save off the "OriginalXYZ" properties
        dso2.OriginalId = OriginalId;
        dso2.OriginalParentId = OriginalParentId;
        dso2.OriginalOwnerId = OriginalOwnerId;

        dso2.OriginalObjectType = OriginalObjectType;

        dso2.OriginalCreateDate = OriginalCreateDate;
        dso2.OriginalLastDate = OriginalLastDate;

        dso2.OriginalDepth = OriginalDepth;
        dso2.OriginalSort = OriginalSort;

        dso2.OriginalIsDeleted = OriginalIsDeleted;
        dso2.OriginalIsPrivate = OriginalIsPrivate;
        dso2.OriginalIsReadOnly = OriginalIsReadOnly;

        dso2.OriginalLineage.Clear();
        dso2.OriginalLineage.AddRange(OriginalLineage);
        }
    

    /// <summary>
    /// Returns a PropertySet of PropertySet
    /// </summary>
    /// <param name="propertySet">PropertySet definition</param>
    /// <param name="forJson">Indicates if the PropertySet is going to be consumed by System.Text.Json so that the proper datatype is included. This is determined by specifying the key as "$" + key + "_datatype" so that the serializer can cast the value during deserialization even though their is no explicit schema.</param>
    /// <returns>PropertySet</returns>
    public DsPropertySet CloneProperties(DsPropertySet propertySet, bool forJson = false)
        {
        // Nested sets and lists are rebuilt at every depth. All other values are copied by
        // reference.
        DsPropertySet clonedPropertySet = new();

        foreach (KeyValuePair<string, object?> pair in propertySet)
            {
            if (pair.Value is DsPropertySet pairAsPropertySet)
                {
                if (forJson)
                    {
                    // The hint key for "Title" is "$Title_datatype". ProcessPropertySet reads the
                    // hint under this exact name.
                    clonedPropertySet.Add("$" + pair.Key + "_datatype", clonedPropertySet.GetDataType(pair.Value));
                    }
                clonedPropertySet.Add(pair.Key, CloneProperties(pairAsPropertySet, forJson));
                continue;
                }

            // Any IEnumerable<DsPropertySet> is rebuilt as a new List, so the clone always holds a
            // List.
            if (pair.Value is List<DsPropertySet> || pair.Value is IEnumerable<DsPropertySet>)
                {
                List<DsPropertySet> newPropertySetList = new();
                if (forJson)
                    {
                    clonedPropertySet.Add("$" + pair.Key + "_datatype", clonedPropertySet.GetDataType(pair.Value));
                    }
                foreach (DsPropertySet item in pair.Value as IEnumerable<DsPropertySet> ?? new List<DsPropertySet>())
                    {
                    newPropertySetList.Add(CloneProperties(item, forJson));
                    }
                clonedPropertySet.Add(pair.Key, newPropertySetList);
                continue;
                }

            if (forJson)
                {
                clonedPropertySet.Add("$" + pair.Key + "_datatype", clonedPropertySet.GetDataType(pair.Value));
                }
            clonedPropertySet.Add(pair.Key, pair.Value);
            }

        return clonedPropertySet;
        }


    /// <summary>
    /// Returns a PropertySet of PropertySet using the current Properties clone result
    /// </summary>
    /// <param name="forJson">Indicates if the PropertySet is going to be consumed by System.Text.Json.</param>
    /// <returns>PropertySet</returns>
    public DsPropertySet CloneProperties(bool forJson = false)
        {
        return CloneProperties(Properties, forJson);
        }

    }
