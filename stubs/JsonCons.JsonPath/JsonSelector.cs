// Stand-in for the JsonCons.JsonPath package, which is not served here: the members that
// Jalsanex.Extensions.Jsons calls, selecting with a plain JSONPath subset ($, .name, ['name'],
// [index], [*], .* and ..name).
using System.Text.Json;

namespace JsonCons.JsonPath;

public sealed class JsonSelector
{
    private readonly List<string> _steps = [];

    private JsonSelector(string path)
    {
        var i = path.StartsWith('$') ? 1 : 0;

        while (i < path.Length)
        {
            if (path[i] == '.')
            {
                var recursive = i + 1 < path.Length && path[i + 1] == '.';
                i += recursive ? 2 : 1;
                var end = i;
                while (end < path.Length && path[end] != '.' && path[end] != '[') end++;
                _steps.Add((recursive ? ".." : string.Empty) + path[i..end]);
                i = end;
            }
            else if (path[i] == '[')
            {
                var end = path.IndexOf(']', i);
                if (end < 0) throw new ArgumentException($"Unclosed '[' in JSONPath '{path}'");
                // Bracket contents are taken as a literal name or index, so filters, slices such
                // as [1:3] and unions such as [0,1] select nothing here, whereas JsonCons.JsonPath
                // evaluates them.
                _steps.Add(path[(i + 1)..end].Trim().Trim('\'', '"'));
                i = end + 1;
            }
            else
            {
                throw new ArgumentException($"Unexpected '{path[i]}' in JSONPath '{path}'");
            }
        }
    }

    public static JsonSelector Parse(string path) => new(path);

    public static IList<JsonElement> Select(JsonElement root, string path) => Parse(path).Select(root);

    public IList<JsonElement> Select(JsonElement root)
    {
        IEnumerable<JsonElement> current = [root];

        foreach (var step in _steps)
        {
            current = step.StartsWith("..")
                ? current.SelectMany(Descendants).SelectMany(e => Children(e, step[2..])).ToList()
                : current.SelectMany(e => Children(e, step)).ToList();
        }

        return current.ToList();
    }

    private static IEnumerable<JsonElement> Descendants(JsonElement element)
    {
        yield return element;

        var children = element.ValueKind switch
        {
            JsonValueKind.Object => element.EnumerateObject().Select(p => p.Value),
            JsonValueKind.Array => element.EnumerateArray(),
            _ => []
        };

        foreach (var descendant in children.SelectMany(Descendants))
        {
            yield return descendant;
        }
    }

    private static IEnumerable<JsonElement> Children(JsonElement element, string step)
    {
        if (step == "*")
        {
            return element.ValueKind switch
            {
                JsonValueKind.Object => element.EnumerateObject().Select(p => p.Value).ToList(),
                JsonValueKind.Array => element.EnumerateArray().ToList(),
                _ => []
            };
        }

        if (element.ValueKind == JsonValueKind.Array && int.TryParse(step, out var index))
        {
            var length = element.GetArrayLength();
            if (index < 0) index += length;
            return index >= 0 && index < length ? [element[index]] : [];
        }

        return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(step, out var value) ? [value] : [];
    }
}
