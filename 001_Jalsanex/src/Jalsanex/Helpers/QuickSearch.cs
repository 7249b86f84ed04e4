/*
 * Runs an Examine search described by a QuickSearchOptions object and pairs each hit with its
 * Umbraco published content. GetResults gets a starting query from the options, adds one AND
 * clause for each query item based on its concrete type, adds the sort keys in list order, applies
 * Skip and Take as paging, and wraps every hit in a QuickSearchResult. The instance owns the
 * Results list and clears it at the start of each call, so a list returned earlier is emptied and
 * refilled when GetResults runs again.
 */
using Examine;
using Examine.Search;
using Humanizer;
using HtmlAgilityPack;
using Jalsanex.Extensions;
using Jalsanex.Models.Search;
using Umbraco.Cms.Core;

namespace Jalsanex.Helpers;

public sealed class QuickSearch
{
    public QuickSearch(QuickSearchOptions quickSearchOptions)
    {
        QuickSearchOptions = quickSearchOptions;
        Results = [];
    }

    public QuickSearchOptions QuickSearchOptions { get;}
    public List<QuickSearchResult> Results { get; }

    public List<QuickSearchResult> GetResults()
    {
        Results.Clear();
        
        // Without WebAppSettings there is no Umbraco context to look up content, so the cleared,
        // empty list comes back before any query runs.
        if(QuickSearchOptions.WebAppSettings == null) return Results;
        
        //================QUICKSEARCH-QUERYING: open->
        IBooleanOperation? booleanOperation = QuickSearchOptions.StartExamineQuery();
        // A null starting query leaves nothing to run, so the empty list is returned.
        if(booleanOperation == null) return Results;
        if (QuickSearchOptions.Querying.Count != 0)
        {
            // Clauses are joined with And, so a hit must match every item. An item whose type
            // matches none of the five branches, such as a plain QsQueryItemBase, adds no clause.
            foreach (var bItem in QuickSearchOptions.Querying)
            {
                // The pattern-matched variable reads the derived string Value, which hides the
                // base class's Value.
                if (bItem is QsTextQueryItem qsTextQueryItem)
                {
                    // A negated text item goes through GroupedNot with one field and one value,
                    // which excludes hits where that field matches.
                    if (bItem.Negate)
                        booleanOperation.And().GroupedNot([bItem.FieldName], [qsTextQueryItem.Value]);
                    else
                        booleanOperation.And().Field(bItem.FieldName, qsTextQueryItem.Value);
                }

                if (bItem is QsIntQueryItem qsIntQueryItem)
                {
                    if (bItem.Negate)
                        booleanOperation.And().IntNotEqual(bItem.FieldName, qsIntQueryItem.Value);
                    else
                        booleanOperation.And().IntEqual(bItem.FieldName, qsIntQueryItem.Value);
                }

                if (bItem is QsLongQueryItem qsLongQueryItem)
                {
                    if (bItem.Negate)
                        booleanOperation.And().LongNotEqual(bItem.FieldName, qsLongQueryItem.Value);
                    else
                        booleanOperation.And().LongEqual(bItem.FieldName, qsLongQueryItem.Value);
                }

                if (bItem is QsFloatQueryItem qsFloatQueryItem)
                {
                    if (bItem.Negate)
                        booleanOperation.And().FloatNotEqual(bItem.FieldName, qsFloatQueryItem.Value);
                    else
                        booleanOperation.And().FloatEqual(bItem.FieldName, qsFloatQueryItem.Value);
                }

                if (bItem is QsDoubleQueryItem qsDoubleQueryItem)
                {
                    if (bItem.Negate)
                        booleanOperation.And().DoubleNotEqual(bItem.FieldName, qsDoubleQueryItem.Value);
                    else
                        booleanOperation.And().DoubleEqual(bItem.FieldName, qsDoubleQueryItem.Value);
                }
            }
        }

        if (QuickSearchOptions.Ordering.Count != 0)
        {
            foreach (var orderItem in QuickSearchOptions.Ordering)
            {
                // Any Direction other than Ascending sorts descending, and sort keys are added in
                // the order of the Ordering list.
                if (orderItem.Direction == Direction.Ascending)
                    booleanOperation.OrderBy(orderItem.SortableField);
                else
                    booleanOperation.OrderByDescending(orderItem.SortableField);
            }
        }

        // With the defaults, Skip 0 and Take 50, this returns the first 50 hits.
        QueryOptions qo = new(QuickSearchOptions.Skip, QuickSearchOptions.Take);
        var          sr = booleanOperation.Execute(qo);
        //================:QUICKSEARCH-QUERYING: close<-
        

        foreach (var s in sr)
        {
            //================QUICKSEARCH-RESULTS: open->
            QuickSearchResult quickSearchResult = new()
            {
                Result = s,
                PubContent = QuickSearchOptions.WebAppSettings.UmbracoContext.Content?.GetById(int.Parse(s.Id))
            };

            // PubContent is null when the context has no content cache. Each hit's Id must parse
            // as an int, or int.Parse throws and the loop stops.
            Results.Add(quickSearchResult);
            //================QUICKSEARCH-RESULTS: close<-
        }
        
        return Results;
    }
}
