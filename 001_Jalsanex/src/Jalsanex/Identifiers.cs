using Jalsanex.Models;

namespace Jalsanex;

/// <summary>
/// The fixed names, aliases and keys of everything the code-first schema creates.
/// </summary>
public static class Identifiers
{
}
