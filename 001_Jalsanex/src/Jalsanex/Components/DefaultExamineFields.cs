using Examine;
using Examine.Lucene;
using Jalsanex.Models.Search;

namespace Jalsanex.Components;

/// <summary>
/// Adds a full-text path phrase field to the index.
/// </summary>
public class DefaultExamineFields : ExamineCustomFields
{
    public DefaultExamineFields()
    {
        // pathPhrase holds the path with commas turned into spaces, so its ids become separate
        // full-text tokens. For example, "-1,1051,1060" becomes "-1 1051 1060".
        FieldDefinitions.Add(new FieldDefinition("pathPhrase", FieldDefinitionTypes.FullText));
    }

    public override void Init()
    {
        //Use this method for any additional setup code that might be needed to get your models initialized.
    }

    public override void ProcessValues()
    {
        // An item without a usable path value gets no pathPhrase field.
        if (Values is null || IndexingItemEventArgs is null)
        {
            return;
        }

        if (!IndexingItemEventArgs.ValueSet.Values.TryGetValue("path", out IReadOnlyList<object> pathArray))
        {
            return;
        }

        if (pathArray.Count == 0)
        {
            return;
        }

        var value = pathArray[0].ToString()?.Replace(",", " ") ?? string.Empty;

        Values["pathPhrase"] = [value];
    }
}
