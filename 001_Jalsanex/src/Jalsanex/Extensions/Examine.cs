/*
 * Builds Examine queries from search options and adds numeric equality helpers. StartExamineQuery
 * looks up the named index through the global state service and creates a query for the options'
 * category. It then applies whichever content type, parent and ancestor filters are set, falls
 * back to a match on every level when none is set, and applies the sort if one is given. The Equal
 * and NotEqual helpers express numeric comparisons as range queries; a not-equal is built from the
 * two open ranges on either side of the value.
 */
using Examine;
using Examine.Search;
using Jalsanex.Models.Search;
using Umbraco.Cms.Core;
using Umbraco.Extensions;

namespace Jalsanex.Extensions;

public static class Examine
{
    public static IBooleanOperation StartExamineQuery(this SearchOptions searchOptions)
    {
        // A missing service and an unknown index name both give null rather than a query, so
        // callers must check the result.
        if (searchOptions.GlobalStateService is null)
        {
            return null;
        }

        if (!searchOptions.GlobalStateService.ExamineManager.TryGetIndex(searchOptions.IndexName, out IIndex index))
        {
            return null;
        }

        // The options' Category is passed to CreateQuery, which scopes the query to that category
        // of the index, such as content or media.
        IQuery innerQuery = index.Searcher.CreateQuery(searchOptions.Category);

        IBooleanOperation query = null;

        if (!string.IsNullOrEmpty(searchOptions.ContentTypeAlias))
        {
            query = innerQuery.NodeTypeAlias(searchOptions.ContentTypeAlias);
        }

        // A single alias uses the node type alias match, while several aliases are ORed on the
        // "__NodeTypeAlias" field.
        if (searchOptions.ContentTypeAliases.Any())
        {
            if (searchOptions.ContentTypeAliases.Count() == 1)
            {
                query = innerQuery.NodeTypeAlias(searchOptions.ContentTypeAliases.First());
            }
            else
            {
                query = innerQuery.GroupedOr(["__NodeTypeAlias"], [..searchOptions.ContentTypeAliases]);
            }
        }

        // For ParentId and AncestorId, a value of -1 or less counts as unset.
        if (searchOptions.ParentId > -1)
        {
            query = innerQuery.ParentId(searchOptions.ParentId);
        }

        if (searchOptions.ParentIds.Any())
        {
            if (searchOptions.ParentIds.Count() == 1)
            {
                query = innerQuery.ParentId(searchOptions.ParentIds.First());
            }
            else
            {
                // The ids are turned into strings because GroupedOr matches string values.
                query = innerQuery.GroupedOr(["parentID"], [.. searchOptions.ParentIds.Select(id=> id.ToString())]);
            }
        }

        if (searchOptions.AncestorId > -1)
        {
            // An ancestor is matched by its id appearing in the "pathPhrase" field.
            query = innerQuery.Field("pathPhrase", searchOptions.AncestorId.ToString());
        }

        if (searchOptions.AncestorIds.Any())
        {
            if (searchOptions.AncestorIds.Count() == 1)
            {
                query = innerQuery.Field("pathPhrase", searchOptions.AncestorIds.First().ToString());
            }
            else
            {
                query = innerQuery.GroupedOr(["pathPhrase"], [.. searchOptions.AncestorIds.Select(id=> id.ToString())]);
            }
        }

        // When no filter is set, every document with a level from 0 up matches, so a usable query
        // is still returned.
        if (query is null)
        {
            query = innerQuery.RangeQuery<int>(["level"], 0, int.MaxValue, true, true);
        }

        if (searchOptions.OrderBy is null)
        {
            return query;
        }

        // Any direction other than Ascending sorts descending.
        if (searchOptions.OrderBy.Direction == Direction.Ascending)
        {
            query.OrderBy(searchOptions.OrderBy.SortableField);
        }
        else
        {
            query.OrderByDescending(searchOptions.OrderBy.SortableField);
        }

        return query;
    }

    /// <summary>
    /// QuickSearch starts from the same query, with its index, category and content types.
    /// </summary>
    public static IBooleanOperation StartExamineQuery(this QuickSearchOptions quickSearchOptions) =>
        new SearchOptions
        {
            GlobalStateService = quickSearchOptions.WebAppSettings?.GlobalStateService,
            IndexName = quickSearchOptions.IndexName,
            Category = quickSearchOptions.Category,
            ContentTypeAlias = quickSearchOptions.ContentTypeAlias,
            ContentTypeAliases = [.. quickSearchOptions.ContentTypeAliases]
        }.StartExamineQuery();

    public static IBooleanOperation IntEqual(this IQuery query, string fieldName, int value)
    {
        // Equality is an inclusive range from the value to the same value; for example,
        // IntEqual("level", 2) matches exactly 2.
        return query.RangeQuery<int>([fieldName], value, value, true, true);
    }

    public static IBooleanOperation IntNotEqual(this IQuery query, string fieldName, int value)
    {
        // At the type's minimum only the range above remains, (MinValue, MaxValue], and at the
        // maximum only [MinValue, MaxValue) remains. Any other value, such as 5, gives the OR of
        // [MinValue, 5) and (5, MaxValue].
        if (value == int.MinValue)
        {
            return query.RangeQuery<int>([fieldName], value, int.MaxValue, false, true);
        }

        if (value == int.MaxValue)
        {
            return query.RangeQuery<int>([fieldName], int.MinValue, value, true, false);
        }

        return query.Group(x => x.RangeQuery<int>([fieldName], int.MinValue, value, true, false).Or().RangeQuery<int>([fieldName], value, int.MaxValue, false, true), BooleanOperation.Or);
    }

    public static IBooleanOperation LongEqual(this IQuery query, string fieldName, long value)
    {
        return query.RangeQuery<long>([fieldName], value, value, true, true);
    }

    public static IBooleanOperation LongNotEqual(this IQuery query, string fieldName, long value)
    {
        // The same rule as IntNotEqual, applied over the long range.
        if (value == long.MinValue)
        {
            return query.RangeQuery<long>([fieldName], value, long.MaxValue, false, true);
        }

        if (value == long.MaxValue)
        {
            return query.RangeQuery<long>([fieldName], long.MinValue, value, true, false);
        }

        return query.Group(x => x.RangeQuery<long>([fieldName], long.MinValue, value, true, false).Or().RangeQuery<long>([fieldName], value, long.MaxValue, false, true), BooleanOperation.Or);
    }

    public static IBooleanOperation FloatEqual(this IQuery query, string fieldName, float value)
    {
        return query.RangeQuery<float>([fieldName], value, value, true, true);
    }

    public static IBooleanOperation FloatNotEqual(this IQuery query, string fieldName, float value)
    {
        // Math.Abs(x) <= 0 holds only when the value equals the bound exactly. NaN fails both
        // tests and takes the grouped two-range form.
        if (Math.Abs(value - float.MinValue) <= 0)
        {
            return query.RangeQuery<float>([fieldName], value, float.MaxValue, false, true);
        }

        if (Math.Abs(value - float.MaxValue) <= 0)
        {
            return query.RangeQuery<float>([fieldName], float.MinValue, value, true, false);
        }

        return query.Group(x => x.RangeQuery<float>([fieldName], float.MinValue, value, true, false).Or().RangeQuery<float>([fieldName], value, float.MaxValue, false, true), BooleanOperation.Or);
    }

    public static IBooleanOperation DoubleEqual(this IQuery query, string fieldName, double value)
    {
        // This is exact floating-point equality, so only values stored as exactly this number
        // match.
        return query.RangeQuery<double>([fieldName], value, value, true, true);
    }

    public static IBooleanOperation DoubleNotEqual(this IQuery query, string fieldName, double value)
    {
        // The same bound checks as FloatNotEqual, applied over the double range.
        if (Math.Abs(value - double.MinValue) <= 0)
        {
            return query.RangeQuery<double>([fieldName], value, double.MaxValue, false, true);
        }

        if (Math.Abs(value - double.MaxValue) <= 0)
        {
            return query.RangeQuery<double>([fieldName], double.MinValue, value, true, false);
        }

        return query.Group(x => x.RangeQuery<double>([fieldName], double.MinValue, value, true, false).Or().RangeQuery<double>([fieldName], value, double.MaxValue, false, true), BooleanOperation.Or);
    }
}
