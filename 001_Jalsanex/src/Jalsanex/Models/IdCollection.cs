namespace Jalsanex.Models;

/// <summary>
/// The fixed name, alias and keys of one schema item. [0] is the key of the item itself; the
/// further keys belong to its parts, in the order the schema creates them.
/// </summary>
public sealed class IdCollection(string name, string alias, params Guid[] keys)
{
    public string Name { get; } = name;

    public string Alias { get; } = alias;

    public Guid this[int index] => keys[index];

    /// <summary>
    /// The key of the item itself ([0]).
    /// </summary>
    public Guid NodeKey => keys[0];
}
