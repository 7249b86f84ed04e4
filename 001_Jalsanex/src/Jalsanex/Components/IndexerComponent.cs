/*
 * Subscribes to the external Examine index so that each type derived from ExamineCustomFields can
 * add or change fields on every item as it is indexed. On start it looks up the index, creates one
 * instance per derived type in name order, gives each the service provider, calls Init on it and
 * then attaches the handler. For each item, the handler copies the item's values into one mutable
 * dictionary, runs each instance's ProcessValues on it in turn under a lock, and writes the
 * dictionary back. TerminateAsync detaches the handler. If the index is missing or is not a
 * BaseIndexProvider, nothing is registered.
 */
using Examine;
using Jalsanex.Extensions;
using Jalsanex.Models.Search;
using Umbraco.Cms.Core.Composing;

namespace Jalsanex.Components;

/// <summary>
/// Fills the fields of all ExamineCustomFields types (e.g. pathPhrase) while the ExternalIndex
/// indexes an item.
/// </summary>
public sealed class IndexerComponent : IAsyncComponent
{
    private readonly IExamineManager _examineManager;
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Filled once in InitializeAsync, and also used as the lock object in
    /// OnTransformingIndexValues.
    /// </summary>
    private readonly List<ExamineCustomFields> _customFields = [];

    public IndexerComponent(IExamineManager examineManager, IServiceProvider serviceProvider)
    {
        _examineManager = examineManager;
        _serviceProvider = serviceProvider;
    }

    public Task InitializeAsync(bool isRestarting, CancellationToken cancellationToken)
    {
        if (!_examineManager.TryGetIndex(Umbraco.Cms.Core.Constants.UmbracoIndexes.ExternalIndexName, out IIndex index) || index is not BaseIndexProvider indexProvider)
        {
            return Task.CompletedTask;
        }

        // Ordering by name fixes the processing order, so a later type sees the fields an earlier
        // type added or changed in the shared dictionary.
        foreach (Type x in typeof(ExamineCustomFields).GetInheritedTypes().OrderBy(o => o.Name))
        {
            // Each type needs a parameterless constructor, and ServiceProvider is set before Init
            // is called.
            var instance = Activator.CreateInstance(x) as ExamineCustomFields ?? throw new Exception($"Jalsanex => Could not instantiate IExamineFields object for {x.Name}");
            instance.ServiceProvider = _serviceProvider;
            instance.Init();
            _customFields.Add(instance);
        }

        // The handler is attached only after the list is complete, so it never runs over a partly
        // built list.
        indexProvider.TransformingIndexValues += OnTransformingIndexValues;

        return Task.CompletedTask;
    }

    public Task TerminateAsync(bool isRestarting, CancellationToken cancellationToken)
    {
        if (_examineManager.TryGetIndex(Umbraco.Cms.Core.Constants.UmbracoIndexes.ExternalIndexName, out IIndex index) && index is BaseIndexProvider indexProvider)
        {
            // Uses the same lookup as InitializeAsync, and removing a handler that was never added
            // has no effect.
            indexProvider.TransformingIndexValues -= OnTransformingIndexValues;
        }

        return Task.CompletedTask;
    }

    private void OnTransformingIndexValues(object? sender, IndexingItemEventArgs e)
    {
        // All types work on one copy of the values, which then replaces the item's values. The
        // instances are shared, so items are processed one at a time.
        var values = e.ValueSet.Values.ToDictionary(x => x.Key, x => x.Value.ToList<object?>());

        lock (_customFields)
        {
            foreach (ExamineCustomFields customFields in _customFields)
            {
                // The event args and values are per-item state held on shared instances, which is
                // why this loop runs under the lock.
                customFields.IndexingItemEventArgs = e;
                customFields.Values = values;
                customFields.ProcessValues();
            }
        }

        e.SetValues(values.ToDictionary(x => x.Key, x => (IEnumerable<object>)x.Value!));
    }
}
