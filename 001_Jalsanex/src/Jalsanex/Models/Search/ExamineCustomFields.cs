using System;
using System.Collections.Generic;
using Examine;

namespace Jalsanex.Models.Search;

/// <summary>
/// Base for adding custom fields while indexing an item. The properties are set by the caller
/// before Init and ProcessValues run, and they stay null until then.
/// </summary>
public abstract class ExamineCustomFields
{
    public IServiceProvider ServiceProvider { get; set; } =  null!;
    public IndexingItemEventArgs IndexingItemEventArgs { get; set; } = null!;
    public Dictionary<string, List<object?>> Values { get; set; } = null!;
    public List<FieldDefinition> FieldDefinitions { get; } = new List<FieldDefinition>();

    public virtual void Init(){
        //Do nothing so nothing has to be implemented
    }

    public virtual void ProcessValues(){
        //Do nothing so nothing has to be implemented
    }
}
