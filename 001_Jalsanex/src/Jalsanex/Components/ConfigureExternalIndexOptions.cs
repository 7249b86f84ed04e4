/*
 * Adds the field definitions of each ExamineCustomFields subtype to the external index's options
 * as those options are built, and leaves every other named index as it is. The subtypes come from
 * GetInheritedTypes and are ordered by name. Each one is created through its parameterless
 * constructor and given the service provider. Its fields are then copied into the options, and
 * finally Init is called on it.
 */
using Examine;
using Examine.Lucene;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using Jalsanex.Extensions;
using Jalsanex.Models.Search;
using Umbraco.Cms.Core.Cache;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Sync;
using Umbraco.Extensions;

namespace Jalsanex.Components;

/// <summary>
/// Configures the ExternalIndex upon application startup
/// </summary>
/// <remarks>
/// This adds the field definitions of all ExamineCustomFields types to the ExternalIndex
/// </remarks>
public class ConfigureExternalIndexOptions : IConfigureNamedOptions<LuceneDirectoryIndexOptions>
{
    private readonly IServiceProvider _serviceProvider;

    public ConfigureExternalIndexOptions(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public void Configure(string name, LuceneDirectoryIndexOptions options)
    {
        // A null name compares as null rather than true, so it also returns here. The unnamed
        // overload passes an empty string, so it never changes the options.
        if (name?.Equals(Umbraco.Cms.Core.Constants.UmbracoIndexes.ExternalIndexName) != true)
        {
            return;
        }

        foreach (Type x in typeof(ExamineCustomFields).GetInheritedTypes().OrderBy(o => o.Name))
        {
            var instance = Activator.CreateInstance(x) as ExamineCustomFields ?? throw new Exception($"Jalsanex => Could not instantiate IExamineFields object for {x.Name}");
            instance.ServiceProvider = _serviceProvider;

            foreach (FieldDefinition fieldDefinition in instance.FieldDefinitions)
            {
                options.FieldDefinitions.TryAdd(fieldDefinition);
                Log.Information("Jalsanex => Added Examine field " + fieldDefinition.Name);
            }

            instance.Init();
        }
    }

    public void Configure(LuceneDirectoryIndexOptions options) =>
        Configure(string.Empty, options);
}
