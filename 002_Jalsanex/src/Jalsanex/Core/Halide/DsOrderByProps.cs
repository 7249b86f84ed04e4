/*
 * Builds the ORDER BY text of a shared DsOrderBy one column at a time through a two-step fluent
 * chain. There is one pair of classes per value kind: DateTime, Decimal, Double, Guid, Int, Long
 * and Text. A *Prop method registers the property with DsOrderBy and records it as the last
 * property. It then appends the bracketed field name to DsOrderBy.OrderBy and returns the matching
 * *PropDirection, whose Ascending or Descending appends the keyword and hands back the same
 * DsOrderBy for the next column. When AddCrossApplyWithFieldName reports true, the direction
 * object also stores a cross-apply entry built by the DataStore helper for that kind. Every object
 * here holds and mutates the one DsOrderBy it was given, so the prop call must come before its
 * direction call.
 */
namespace Jalsanex.Core.Halide
{
    /// <summary>
    /// DsOrderByDateTimeProp
    /// </summary>
    public class DsOrderByDateTimeProp
    {
        /// <summary>
        /// The builder being filled in; DateTimeProp passes this same reference to the direction
        /// object, so both write to one clause.
        /// </summary>
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByDateTimeProp(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// DateTimeProp
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public DsOrderByDateTimePropDirection DateTimeProp(string propertyName)
        {
            // Registration comes first. Its result decides whether a cross-apply entry is added at
            // the end, and the field-name lookup below runs only after the name has been
            // registered here.
            var addedToCrossApply = OrderBy.AddCrossApplyWithFieldName(propertyName);

            // LastPropertyName and LastFieldName carry this column over to the direction object.
            // Its AddCrossApplyWithField reads them instead of taking parameters, so they must be
            // set before that call at the end of this method.
            OrderBy.LastPropertyName = propertyName;
            OrderBy.LastFieldName = OrderBy.CrossApplyWithFieldNames[propertyName];

            // A separator is added only when the clause already HasValue. The first column gets
            // none and later ones are comma-joined.
            if (OrderBy.OrderBy.HasValue()) OrderBy.OrderBy += ", ";

            // Example: with field name F on an empty clause the text becomes "[F] ", and after
            // Ascending it reads "[F] ASC". A second column G followed by Descending gives "[F]
            // ASC, [G] DESC". The trailing space is what separates the name from the keyword.
            OrderBy.OrderBy += "[" + OrderBy.LastFieldName + "] ";

            var dbopdir = new DsOrderByDateTimePropDirection(OrderBy);

            // Runs only when registration returned true, so ordering on the same property twice
            // does not add a second CrossApplyWithFields entry under that name.
            if (addedToCrossApply)
                dbopdir.AddCrossApplyWithField();

            // The caller still has to pick Ascending or Descending; until then the clause ends
            // with the bare field name and a space.
            return dbopdir;
        }
    }

    /// <summary>
    /// DsOrderByDateTimePropDirection
    /// </summary>
    public class DsOrderByDateTimePropDirection
    {
        /// <summary>
        /// Same DsOrderBy instance the prop class wrote to; this class completes the column
        /// appended most recently.
        /// </summary>
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByDateTimePropDirection(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// Ascending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Ascending()
        {
            // Appends directly to the column just added, relying on the space left after its
            // bracketed name.
            OrderBy.OrderBy += "ASC";
            // Returns the shared builder rather than a new object, so further columns keep
            // appending to the same clause.
            return OrderBy;
        }

        /// <summary>
        /// Descending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Descending()
        {
            // Each call appends again, so the chain expects exactly one direction call per column.
            OrderBy.OrderBy += "DESC";
            return OrderBy;
        }

        /// <summary>
        /// AddCrossApplyWithField
        /// </summary>
        public void AddCrossApplyWithField()
        {
            // Keys the entry by LastPropertyName and builds it from the last property and field
            // names through DataStore.GetCrossApplyWithDateTimeProp. It therefore describes only
            // the column most recently added; after another prop call it would use that later
            // column instead.
            OrderBy.CrossApplyWithFields.Add(OrderBy.LastPropertyName, DataStore.GetCrossApplyWithDateTimeProp(OrderBy.LastPropertyName, OrderBy.LastFieldName));
        }
    }

    /// <summary>
    /// DsOrderByDecimalProp
    /// </summary>
    public class DsOrderByDecimalProp
    {
        /// <summary>
        /// Shared builder, handed on unchanged to DsOrderByDecimalPropDirection.
        /// </summary>
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByDecimalProp(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// DecimalProp
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public DsOrderByDecimalPropDirection DecimalProp(string propertyName)
        {
            // Same sequence as DateTimeProp: register, record as last property, append "[field] ",
            // and add the decimal cross-apply entry only when registration returned true.
            var addedToCrossApply = OrderBy.AddCrossApplyWithFieldName(propertyName);

            OrderBy.LastPropertyName = propertyName;
            OrderBy.LastFieldName = OrderBy.CrossApplyWithFieldNames[propertyName];

            if (OrderBy.OrderBy.HasValue()) OrderBy.OrderBy += ", ";

            // Uses the field name looked up for this property, not the property name itself.
            OrderBy.OrderBy += "[" + OrderBy.LastFieldName + "] ";

            var dbopdir = new DsOrderByDecimalPropDirection(OrderBy);

            if (addedToCrossApply)
                dbopdir.AddCrossApplyWithField();

            return dbopdir;
        }
    }

    /// <summary>
    /// DsOrderByDecimalPropDirection
    /// </summary>
    public class DsOrderByDecimalPropDirection
    {
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByDecimalPropDirection(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// Ascending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Ascending()
        {
            OrderBy.OrderBy += "ASC";
            return OrderBy;
        }

        /// <summary>
        /// Descending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Descending()
        {
            OrderBy.OrderBy += "DESC";
            return OrderBy;
        }

        /// <summary>
        /// AddCrossApplyWithField
        /// </summary>
        public void AddCrossApplyWithField()
        {
            // DataStore.GetCrossApplyWithDecimalProp is the only part that differs from the other
            // kinds' direction classes; the entry is keyed by the last property name.
            OrderBy.CrossApplyWithFields.Add(OrderBy.LastPropertyName, DataStore.GetCrossApplyWithDecimalProp(OrderBy.LastPropertyName, OrderBy.LastFieldName));
        }
    }

    /// <summary>
    /// DsOrderByDoubleProp
    /// </summary>
    public class DsOrderByDoubleProp
    {
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByDoubleProp(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// DoubleProp
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public DsOrderByDoublePropDirection DoubleProp(string propertyName)
        {
            // Registration result gates the cross-apply step below, exactly as for the other
            // kinds.
            var addedToCrossApply = OrderBy.AddCrossApplyWithFieldName(propertyName);

            OrderBy.LastPropertyName = propertyName;
            OrderBy.LastFieldName = OrderBy.CrossApplyWithFieldNames[propertyName];

            // Comma only when earlier columns exist, so mixing kinds in one chain yields one
            // comma-separated list.
            if (OrderBy.OrderBy.HasValue()) OrderBy.OrderBy += ", ";

            OrderBy.OrderBy += "[" + OrderBy.LastFieldName + "] ";

            var dbopdir = new DsOrderByDoublePropDirection(OrderBy);

            if (addedToCrossApply)
                dbopdir.AddCrossApplyWithField();

            return dbopdir;
        }
    }

    /// <summary>
    /// DsOrderByDoublePropDirection
    /// </summary>
    public class DsOrderByDoublePropDirection
    {
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByDoublePropDirection(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// Ascending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Ascending()
        {
            OrderBy.OrderBy += "ASC";
            return OrderBy;
        }

        /// <summary>
        /// Descending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Descending()
        {
            OrderBy.OrderBy += "DESC";
            return OrderBy;
        }

        /// <summary>
        /// AddCrossApplyWithField
        /// </summary>
        public void AddCrossApplyWithField()
        {
            // Reads the last names set by DoubleProp, so it must run before any further prop call
            // changes them.
            OrderBy.CrossApplyWithFields.Add(OrderBy.LastPropertyName, DataStore.GetCrossApplyWithDoubleProp(OrderBy.LastPropertyName, OrderBy.LastFieldName));
        }
    }

    /// <summary>
    /// DsOrderByGuidProp
    /// </summary>
    public class DsOrderByGuidProp
    {
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByGuidProp(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// GuidProp
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public DsOrderByGuidPropDirection GuidProp(string propertyName)
        {
            // Guid columns follow the same order: register, set last names, append, then
            // optionally add the cross-apply entry.
            var addedToCrossApply = OrderBy.AddCrossApplyWithFieldName(propertyName);

            OrderBy.LastPropertyName = propertyName;
            OrderBy.LastFieldName = OrderBy.CrossApplyWithFieldNames[propertyName];

            if (OrderBy.OrderBy.HasValue()) OrderBy.OrderBy += ", ";

            // Example: after an earlier "[F] DESC", a Guid field H gives "[F] DESC, [H] ", which
            // Ascending completes to "[F] DESC, [H] ASC".
            OrderBy.OrderBy += "[" + OrderBy.LastFieldName + "] ";

            var dbopdir = new DsOrderByGuidPropDirection(OrderBy);

            if (addedToCrossApply)
                dbopdir.AddCrossApplyWithField();

            return dbopdir;
        }
    }

    /// <summary>
    /// DsOrderByGuidPropDirection
    /// </summary>
    public class DsOrderByGuidPropDirection
    {
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByGuidPropDirection(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// Ascending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Ascending()
        {
            OrderBy.OrderBy += "ASC";
            return OrderBy;
        }

        /// <summary>
        /// Descending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Descending()
        {
            OrderBy.OrderBy += "DESC";
            return OrderBy;
        }

        /// <summary>
        /// AddCrossApplyWithField
        /// </summary>
        public void AddCrossApplyWithField()
        {
            // Built with DataStore.GetCrossApplyWithGuidProp from the last property and field
            // names.
            OrderBy.CrossApplyWithFields.Add(OrderBy.LastPropertyName, DataStore.GetCrossApplyWithGuidProp(OrderBy.LastPropertyName, OrderBy.LastFieldName));
        }
    }

    /// <summary>
    /// DsOrderByIntProp
    /// </summary>
    public class DsOrderByIntProp
    {
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByIntProp(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// IntProp
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public DsOrderByIntPropDirection IntProp(string propertyName)
        {
            // Registration must precede the CrossApplyWithFieldNames lookup on the next lines.
            var addedToCrossApply = OrderBy.AddCrossApplyWithFieldName(propertyName);

            OrderBy.LastPropertyName = propertyName;
            OrderBy.LastFieldName = OrderBy.CrossApplyWithFieldNames[propertyName];

            if (OrderBy.OrderBy.HasValue()) OrderBy.OrderBy += ", ";

            OrderBy.OrderBy += "[" + OrderBy.LastFieldName + "] ";

            var dbopdir = new DsOrderByIntPropDirection(OrderBy);

            // Skipped when the property was already registered, so the existing entry for that
            // name is kept.
            if (addedToCrossApply)
                dbopdir.AddCrossApplyWithField();

            return dbopdir;
        }
    }

    /// <summary>
    /// DsOrderByIntPropDirection
    /// </summary>
    public class DsOrderByIntPropDirection
    {
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByIntPropDirection(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// Ascending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Ascending()
        {
            OrderBy.OrderBy += "ASC";
            return OrderBy;
        }

        /// <summary>
        /// Descending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Descending()
        {
            OrderBy.OrderBy += "DESC";
            return OrderBy;
        }

        /// <summary>
        /// AddCrossApplyWithField
        /// </summary>
        public void AddCrossApplyWithField()
        {
            // Built with DataStore.GetCrossApplyWithIntProp and keyed by LastPropertyName.
            OrderBy.CrossApplyWithFields.Add(OrderBy.LastPropertyName, DataStore.GetCrossApplyWithIntProp(OrderBy.LastPropertyName, OrderBy.LastFieldName));
        }
    }

    /// <summary>
    /// DsOrderByLongProp
    /// </summary>
    public class DsOrderByLongProp
    {
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByLongProp(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// LongProp
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public DsOrderByLongPropDirection LongProp(string propertyName)
        {
            // Long columns use the same steps; only the direction type and DataStore helper
            // differ.
            var addedToCrossApply = OrderBy.AddCrossApplyWithFieldName(propertyName);

            OrderBy.LastPropertyName = propertyName;
            OrderBy.LastFieldName = OrderBy.CrossApplyWithFieldNames[propertyName];

            if (OrderBy.OrderBy.HasValue()) OrderBy.OrderBy += ", ";

            OrderBy.OrderBy += "[" + OrderBy.LastFieldName + "] ";

            // The direction object receives the same builder, so its Ascending or Descending
            // finishes this column.
            var dbopdir = new DsOrderByLongPropDirection(OrderBy);

            if (addedToCrossApply)
                dbopdir.AddCrossApplyWithField();

            return dbopdir;
        }
    }

    /// <summary>
    /// DsOrderByLongPropDirection
    /// </summary>
    public class DsOrderByLongPropDirection
    {
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByLongPropDirection(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// Ascending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Ascending()
        {
            OrderBy.OrderBy += "ASC";
            return OrderBy;
        }

        /// <summary>
        /// Descending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Descending()
        {
            OrderBy.OrderBy += "DESC";
            return OrderBy;
        }

        /// <summary>
        /// AddCrossApplyWithField
        /// </summary>
        public void AddCrossApplyWithField()
        {
            // Built with DataStore.GetCrossApplyWithLongProp from the names recorded by LongProp.
            OrderBy.CrossApplyWithFields.Add(OrderBy.LastPropertyName, DataStore.GetCrossApplyWithLongProp(OrderBy.LastPropertyName, OrderBy.LastFieldName));
        }
    }

    /// <summary>
    /// DsOrderByTextProp
    /// </summary>
    public class DsOrderByTextProp
    {
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByTextProp(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// TextProp
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public DsOrderByTextPropDirection TextProp(string propertyName)
        {
            // Text columns follow the same register, record, append and conditional cross-apply
            // order.
            var addedToCrossApply = OrderBy.AddCrossApplyWithFieldName(propertyName);

            OrderBy.LastPropertyName = propertyName;
            OrderBy.LastFieldName = OrderBy.CrossApplyWithFieldNames[propertyName];

            if (OrderBy.OrderBy.HasValue()) OrderBy.OrderBy += ", ";

            // Appends the bracketed field name and a space, leaving the direction keyword to
            // DsOrderByTextPropDirection.
            OrderBy.OrderBy += "[" + OrderBy.LastFieldName + "] ";

            var dbopdir = new DsOrderByTextPropDirection(OrderBy);

            if (addedToCrossApply)
                dbopdir.AddCrossApplyWithField();

            return dbopdir;
        }
    }

    /// <summary>
    /// DsOrderByTextPropDirection
    /// </summary>
    public class DsOrderByTextPropDirection
    {
        private DsOrderBy OrderBy { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderBy"></param>
        public DsOrderByTextPropDirection(DsOrderBy orderBy)
        {
            OrderBy = orderBy;
        }

        /// <summary>
        /// Ascending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Ascending()
        {
            OrderBy.OrderBy += "ASC";
            return OrderBy;
        }

        /// <summary>
        /// Descending
        /// </summary>
        /// <returns></returns>
        public DsOrderBy Descending()
        {
            OrderBy.OrderBy += "DESC";
            return OrderBy;
        }

        /// <summary>
        /// AddCrossApplyWithField
        /// </summary>
        public void AddCrossApplyWithField()
        {
            // Built with DataStore.GetCrossApplyWithTextProp and keyed by LastPropertyName.
            OrderBy.CrossApplyWithFields.Add(OrderBy.LastPropertyName, DataStore.GetCrossApplyWithTextProp(OrderBy.LastPropertyName, OrderBy.LastFieldName));
        }
    }
}
