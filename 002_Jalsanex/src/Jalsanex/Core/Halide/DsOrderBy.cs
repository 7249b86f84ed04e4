using System;

namespace Jalsanex.Core.Halide;

/// <summary>
/// Wrapper class to provide access to advanced order by functionality. Some features such as sorting by boolean properties requires cross apply that is optional.
/// </summary>
public class DsOrderByBoolProp
    {
    private DsOrderBy OrderBy { get; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="orderBy"></param>
    public DsOrderByBoolProp(DsOrderBy orderBy)
        {
        OrderBy = orderBy;
        }

    /// <summary>
    /// Sorts the results by the specified Boolean property
    /// </summary>
    /// <param name="propertyName">Boolean property name</param>
    /// <returns>Available sorting directions</returns>
    public DsOrderByBoolPropDirection BoolProp(string propertyName)
        {

        // We need to add a cross apply with to access this property by name as a small table of GUIDs
        bool isNew = OrderBy.AddCrossApplyWithFieldName(propertyName);

        // Cross apply does not carry forward to the builder itself for recursive calls so we need to save off the info we need to add
        OrderBy.LastPropertyName = propertyName;
        // The field name comes from the map filled by AddCrossApplyWithFieldName, so repeated
        // sorts on one property reuse the same field.
        OrderBy.LastFieldName = OrderBy.CrossApplyWithFieldNames[propertyName];

        // The comma goes only between terms, so the first term has none.
        if (Strings.HasValue(OrderBy.OrderBy))
            {
            OrderBy.OrderBy += ", ";
            }

        // Assume this property is a Boolean type
        OrderBy.OrderBy += "[" + OrderBy.LastFieldName + "] ";

        DsOrderByBoolPropDirection direction = new(OrderBy);
        // The cross apply is registered only the first time a property is used, so each property
        // has a single entry.
        if (isNew)
            {
            direction.AddCrossApplyWithField();
            }

        return direction;

        }

    }



/// <summary>
/// Wrapper class to specify the sorting direction of a cross applied property
/// </summary>
public class DsOrderByBoolPropDirection
    {
    private DsOrderBy OrderBy { get; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="orderBy"></param>
    public DsOrderByBoolPropDirection(DsOrderBy orderBy)
        {
        OrderBy = orderBy;
        }

    /// <summary>
    /// Specifies an ascending sort
    /// </summary>
    /// <returns>DsOrderBy</returns>
    public DsOrderBy Ascending()
        {
        // This completes the "[field] " term that BoolProp started. Each BoolProp call needs
        // exactly one direction call after it.
        OrderBy.OrderBy += "ASC";
        return OrderBy;
        }

    /// <summary>
    /// Specifies a descending sort
    /// </summary>
    /// <returns>DsOrderBy</returns>
    public DsOrderBy Descending()
        {
        OrderBy.OrderBy += "DESC";
        return OrderBy;
        }

    /// <summary>
    /// Adds a cross apply
    /// </summary>
    public void AddCrossApplyWithField()
        {
        // This relies on LastPropertyName and LastFieldName set by the most recent BoolProp call,
        // so it must run before another BoolProp changes them.
        OrderBy.CrossApplyWithFields.Add(OrderBy.LastPropertyName, DataStore.GetCrossApplyWithBoolProp(OrderBy.LastPropertyName, OrderBy.LastFieldName));
        }
    }
