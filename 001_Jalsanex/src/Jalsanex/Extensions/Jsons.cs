using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Humanizer;
using JsonCons.JsonPath;

namespace Jalsanex.Extensions;

/// <summary>
/// Provides extension methods and helpers for JSON serialization, deserialization, and manipulation
/// using System.Text.Json, including advanced path-based access (JSONPath), camelCase conversions,
/// and SQL OUTER APPLY utilities.
/// </summary>
public static class Jsons
{
    /// <summary>
    /// Gets a typed value from the <see cref="JsonElement"/> using a JSONPath expression.
    /// </summary>
    /// <typeparam name="T">The requested .NET type (bool, int, long, float, double, decimal, DateTime, DateTimeOffset, string, string[], JsonArray, JsonObject).</typeparam>
    /// <param name="jsonElement">Source JSON element.</param>
    /// <param name="jsonPath">JSONPath expression to evaluate.</param>
    /// <param name="defaultValue">The default value to return if value not found.</param>
    /// <returns>The matched value converted to <typeparamref name="T"/> or <paramref name="defaultValue"/> if not found / conversion fails.</returns>
    public static T? GetValue<T>(this JsonElement jsonElement, string jsonPath, T? defaultValue = default)
    {
        // The two container types are handled before the scalar path, because they use all matches
        // or the raw text, not one typed value.
        if (typeof(T) == typeof(JsonArray))
        {
            IList<JsonElement> result = JsonSelector.Parse(jsonPath).Select(jsonElement);
            if (result.Count == 0)
            {
                return defaultValue;
            }

            // Every match of the path becomes an element, so a wildcard path such as
            // "$.items[*].id" yields one entry per item.
            JsonArray jsonArray = [];
            foreach (JsonElement jsonArrayItem in result)
            {
                jsonArray.Add(jsonArrayItem);
            }

            return (T?)(object)jsonArray;
        }

        if (typeof(T) == typeof(JsonObject))
        {
            IList<JsonElement> result = JsonSelector.Parse(jsonPath).Select(jsonElement);
            if (result.Count == 0)
            {
                return defaultValue;
            }

            // Only the first match is used. Its raw JSON is deserialized, so the returned object
            // is independent of the source element.
            return JsonSerializer.Deserialize<T>(result[0].GetRawText());
        }

        IList<JsonElement> elements = JsonSelector.Select(jsonElement, jsonPath);
        if (elements.Count == 0)
        {
            return defaultValue;
        }

        // Scalar conversions look only at the first match, even when the path selects several.
        JsonElement element = elements[0];

        if (typeof(T) == typeof(bool) && element.ValueKind == JsonValueKind.False)
        {
            return (T?)(object)false;
        }

        if (typeof(T) == typeof(bool) && element.ValueKind == JsonValueKind.True)
        {
            return (T?)(object)true;
        }

        // Each numeric branch requires both a JSON number and a value that fits the target. A
        // number that is too large or fractional, e.g. 3.5 read as int, falls through and ends at
        // defaultValue.
        if (typeof(T) == typeof(int) && element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out int intVal))
        {
            return (T?)(object)intVal;
        }

        if (typeof(T) == typeof(long) && element.ValueKind == JsonValueKind.Number && element.TryGetInt64(out long longVal))
        {
            return (T?)(object)longVal;
        }

        if (typeof(T) == typeof(float) && element.ValueKind == JsonValueKind.Number && element.TryGetSingle(out float floatVal))
        {
            return (T?)(object)floatVal;
        }

        if (typeof(T) == typeof(double) && element.ValueKind == JsonValueKind.Number && element.TryGetDouble(out double doubleVal))
        {
            return (T?)(object)doubleVal;
        }

        if (typeof(T) == typeof(decimal) && element.ValueKind == JsonValueKind.Number && element.TryGetDecimal(out decimal decimalVal))
        {
            return (T?)(object)decimalVal;
        }

        // Dates must be JSON strings in the format TryGetDateTime accepts; a numeric timestamp
        // returns defaultValue.
        if (typeof(T) == typeof(DateTime) && element.ValueKind == JsonValueKind.String && element.TryGetDateTime(out DateTime dateTimeVal))
        {
            return (T?)(object)dateTimeVal;
        }

        if (typeof(T) == typeof(DateTimeOffset) && element.ValueKind == JsonValueKind.String && element.TryGetDateTimeOffset(out DateTimeOffset dateTimeOffsetVal))
        {
            return (T?)(object)dateTimeOffsetVal;
        }

        if (typeof(T) == typeof(string) && element.ValueKind == JsonValueKind.String)
        {
            // A JSON string is returned as-is, so "" stays "" and is not replaced by defaultValue.
            return (T?)(object)(element.GetString() ?? defaultValue as string ?? string.Empty);
        }

        // Numbers are rendered as text with the narrowest type tried first, so 42 becomes "42",
        // not "42.0". A non-integer goes through float only when float holds it exactly, e.g. 0.5;
        // 0.123456789 goes through double and stays "0.123456789".
        if (typeof(T) == typeof(string) && element.ValueKind == JsonValueKind.Number)
        {
            if (element.TryGetInt32(out int asInt))
            {
                return (T?)(object)asInt.ToString();
            }

            if (element.TryGetInt64(out long asLong))
            {
                return (T?)(object)asLong.ToString();
            }

            if (element.TryGetSingle(out float asFloat) && asFloat == element.GetDouble())
            {
                return (T?)(object)asFloat.ToString(CultureInfo.InvariantCulture);
            }

            if (element.TryGetDouble(out double asDouble))
            {
                return (T?)(object)asDouble.ToString(CultureInfo.InvariantCulture);
            }

            if (element.TryGetDecimal(out decimal asDecimal))
            {
                return (T?)(object)asDecimal.ToString(CultureInfo.InvariantCulture);
            }

            return (T?)(object)(element.GetString() ?? defaultValue as string ?? string.Empty);
        }

        if (typeof(T) == typeof(string[]) && elements.All(o => o.ValueKind is JsonValueKind.String or JsonValueKind.Null))
        {
            // Uses every match, not just the first. A match of another kind, such as a number,
            // gives defaultValue, since GetString throws on it.
            return (T?)(object)elements.Select(o => o.GetString() ?? string.Empty).ToArray();
        }

        // Reached when the JSON kind does not suit T, e.g. T is bool but the value is the string
        // "true". No coercion between kinds is attempted.
        return defaultValue;
    }

    /// <summary>
    /// Overload for <see cref="GetValue{T}(JsonElement, string, T)"/> returning default if null.
    /// </summary>
    /// <typeparam name="T">Target type.</typeparam>
    /// <param name="jsonElement">Nullable JSON element.</param>
    /// <param name="jsonPath">JSONPath.</param>
    /// <param name="defaultValue">Fallback value.</param>
    /// <returns>Typed value or default.</returns>
    public static T? GetValue<T>(this JsonElement? jsonElement, string jsonPath, T? defaultValue = default)
    {
        return jsonElement.HasValue ? jsonElement.Value.GetValue(jsonPath, defaultValue) : defaultValue;
    }

    /// <summary>
    /// Attempts to retrieve a value from a System.Text.Json JsonElement using a JSONPath expression,
    /// converting the result to the specified runtime type. If conversion fails, the method falls
    /// back to returning the raw string form. This method never throws.
    /// </summary>
    /// <remarks>Common target types: string, Guid, int, long, decimal, double, float, DateTime, DateTimeOffset, TimeOnly, bool.
    /// All internal exceptions are swallowed; the returned value can thus be approximate if conversion is ambiguous.</remarks>
    /// <param name="jsonElement">The root JSON node to query.</param>
    /// <param name="jsonPath">JSONPath expression (e.g. $.customer.id, $.items[0].price).</param>
    /// <param name="type">The requested runtime type for the resulting value.</param>
    /// <returns>The extracted value converted to the requested type; if the path is not found or conversion fails,
    /// returns the raw string result (or empty string if nothing was found).</returns>
    public static object? GetValue(this JsonElement jsonElement, string jsonPath, Type type)
    {
        try
        {
            if (type == typeof(string))
            {
                return jsonElement.GetValue<string>(jsonPath);
            }

            if (type == typeof(Guid))
            {
                // A missing path yields "" here, which Guid.Parse rejects. The catch then returns
                // the string lookup, which gives null for a missing path.
                return Guid.Parse(jsonElement.GetValue<string>(jsonPath) ?? string.Empty);
            }

            if (type == typeof(int))
            {
                // Unlike the parse-based branches, a missing path for a numeric type or bool
                // returns 0 or false, not a string.
                return jsonElement.GetValue<int>(jsonPath);
            }

            if (type == typeof(long))
            {
                return jsonElement.GetValue<long>(jsonPath);
            }

            if (type == typeof(decimal))
            {
                return jsonElement.GetValue<decimal>(jsonPath);
            }

            if (type == typeof(double))
            {
                return jsonElement.GetValue<double>(jsonPath);
            }

            if (type == typeof(float))
            {
                return jsonElement.GetValue<float>(jsonPath);
            }

            if (type == typeof(DateTime))
            {
                return DateTime.Parse(jsonElement.GetValue<string>(jsonPath) ?? string.Empty);
            }

            if (type == typeof(DateTimeOffset))
            {
                return DateTimeOffset.Parse(jsonElement.GetValue<string>(jsonPath) ?? string.Empty);
            }

            if (type == typeof(TimeOnly))
            {
                return TimeOnly.Parse(jsonElement.GetValue<string>(jsonPath) ?? string.Empty);
            }

            if (type == typeof(bool))
            {
                return jsonElement.GetValue<bool>(jsonPath);
            }

            return jsonElement.GetValue<string>(jsonPath);
        }
        catch
        {
            // The fallback repeats the lookup as a string. It therefore returns the raw text of a
            // value that exists but failed to parse, such as "abc" asked for as a Guid.
            return jsonElement.GetValue<string>(jsonPath);
        }
    }

    /// <summary>
    /// Selects the first JsonElement from a sequence where the value at the specified JSONPath equals the given value.
    /// </summary>
    /// <remarks>If multiple elements match, the first one encountered in the sequence is returned. This method does not validate the input collection for null values or empty paths; ensure arguments are non-null and valid before calling.</remarks>
    /// <param name="documents">A collection of JsonElement objects to search.</param>
    /// <param name="jsonPath">The JSONPath expression used to locate the property within each JsonElement.</param>
    /// <param name="propertyValue">The string value to match at the specified property path.</param>
    /// <returns>A nullable JsonElement that contains the first matching element, or null if no element matches the specified property value.</returns>
    public static JsonElement? GetJsonElementByPropertyValue(this IEnumerable<JsonElement> documents, string jsonPath, string propertyValue) =>
        documents.Where(d => string.Equals(d.GetValue<string>(jsonPath), propertyValue)).Select(d => (JsonElement?)d).FirstOrDefault();

    /// <summary>
    /// The JsonObject indexer gives null both for a missing key and for an explicit JSON null, so
    /// both count as not existing.
    /// </summary>
    public static bool Exists(this JsonObject jsonObject, string key) =>
        jsonObject[key] != null;

    public static bool NotExists(this JsonObject jsonObject, string key) =>
        !jsonObject.Exists(key);

    /// <summary>
    /// Determines whether the specified JSON object contains a non-empty value for the given key and type.
    /// </summary>
    /// <typeparam name="T">The expected value type to check.</typeparam>
    /// <param name="jsonObject">The JSON object to inspect.</param>
    /// <param name="key">The key to look up within the JSON object.</param>
    /// <returns><see langword="true"/> if the specified key exists in the JSON object, has the expected type, and contains a non-empty value; otherwise, <see langword="false"/>.</returns>        
    public static bool HasValue<T>(this JsonObject jsonObject, string key)
    {
        // AsValue throws when the key holds an object or array, so this check is only meant for
        // scalar entries.
        bool hasValue = jsonObject[key] != null && jsonObject[key]?.AsValue().TryGetValue(out T? _) == true;

        if (!hasValue)
        {
            return false;
        }

        // DateTime.MinValue is treated as no value. That is the placeholder EnsureValueExists
        // writes, so a filled-in default still counts as empty here.
        if (typeof(T) == typeof(DateTime))
        {
            DateTime? dateTime = jsonObject[key]?.AsValue().GetValue<DateTime>();
            DateTime minValue = DateTime.MinValue;

            return dateTime != minValue;
        }

        if (typeof(T) == typeof(DateTimeOffset))
        {
            DateTimeOffset? dateTimeOffset = jsonObject[key]?.AsValue().GetValue<DateTimeOffset>();
            DateTimeOffset minValue = DateTimeOffset.MinValue;

            return dateTimeOffset != minValue;
        }

        if (typeof(T) == typeof(string))
        {
            // An empty string counts as no value, matching the empty placeholder written for other
            // types in EnsureValueExists.
            return jsonObject[key]?.AsValue().GetValue<string>() != string.Empty;
        }

        return hasValue;
    }

    public static bool HasNoValue<T>(this JsonObject jsonObject, string key) =>
        !jsonObject.Exists(key) || !jsonObject.HasValue<T>(key);

    public static JsonObject? EnsureObjectExists(this JsonObject jsonObject, string key)
    {
        // Replaces a missing or JSON-null entry with a new empty object. The returned reference is
        // the stored node, so changes to it land in jsonObject.
        if (jsonObject != null && jsonObject[key]?.AsObject() == null)
        {
            jsonObject[key] = new JsonObject();
        }

        return jsonObject?[key]?.AsObject();
    }

    /// <summary>
    /// Ensures that a value exists in the specified JSON object for the given key, and sets a default value if the key
    /// does not exist.
    /// </summary>
    /// <remarks>If the specified key does not exist in the JSON object, a default value is assigned based on
    /// the type of <paramref name="defaultValue"/>: <list type="bullet"> <item>For <see cref="bool"/>, <see
    /// cref="int"/>, <see cref="long"/>, <see cref="double"/>, <see cref="decimal"/>, <see cref="DateTime"/>, and <see
    /// cref="DateTimeOffset"/>, the value is cast to the corresponding .NET type, or a type-specific default if <see
    /// langword="null"/>.</item> <item>For <see cref="string"/>[], each non-null string in the array is added as a
    /// JSON array element. If the value is <see langword="null"/>, an empty JSON array is added.</item> <item>For <see
    /// cref="KeyValuePair{TKey,TValue}"/>&lt;string,string&gt; values, each pair is added as a JSON object within an
    /// array.</item> <item>For all other types, the value is converted to a JSON string representation.</item>
    /// </list></remarks>
    /// <typeparam name="T">The type of the value to use if the key does not exist in the JSON object. Supported types are limited to certain
    /// primitive types and collection types noted in the remarks.</typeparam>
    /// <param name="jsonObject">The JSON object to check for the presence of the key.</param>
    /// <param name="key">The key to check within the JSON object.</param>
    /// <param name="defaultValue">The value to assign to the key if it does not exist. Must match a supported type.</param>
    public static void EnsureValueExists<T>(this JsonObject jsonObject, string key, T? defaultValue)
    {
        // Continues only when the key is missing or holds JSON null. An existing value is never
        // overwritten, and an explicit null is replaced.
        if (!jsonObject.NotExists(key))
        {
            return;
        }

        if (typeof(T) == typeof(bool))
        {
            // A null defaultValue falls back to the zero value of the type, so the key always ends
            // up holding a typed scalar.
            jsonObject[key] = (bool?)(object?)defaultValue ?? false;
        }
        else if (typeof(T) == typeof(int))
        {
            jsonObject[key] = (int?)(object?)defaultValue ?? 0;
        }
        else if (typeof(T) == typeof(long))
        {
            jsonObject[key] = (long?)(object?)defaultValue ?? 0;
        }
        else if (typeof(T) == typeof(double))
        {
            jsonObject[key] = (double?)(object?)defaultValue ?? 0;
        }
        else if (typeof(T) == typeof(decimal))
        {
            jsonObject[key] = (decimal?)(object?)defaultValue ?? 0;
        }
        else if (typeof(T) == typeof(DateTime))
        {
            // Writes DateTime.MinValue when no default is given. HasValue<DateTime> treats that
            // value as empty.
            jsonObject[key] = (DateTime?)(object?)defaultValue ?? DateTime.MinValue;
        }
        else if (typeof(T) == typeof(DateTimeOffset))
        {
            jsonObject[key] = (DateTimeOffset?)(object?)defaultValue ?? DateTimeOffset.MinValue;
        }
        else if (typeof(T) == typeof(string[]))
        {
            List<JsonNode> jsonValues = [];
            string[] defaultValues = (string[]?)(object?)defaultValue ?? [];
            foreach (string value in defaultValues)
            {
                jsonValues.Add(value);
            }

            jsonObject[key] = new JsonArray([.. jsonValues]);
        }
        else if (typeof(T) == typeof(List<KeyValuePair<string, string>>))
        {
            List<JsonNode> jsonKeyValuePairs = [];
            // Each pair becomes its own single-property object, e.g. ("a","1"),("b","2") becomes
            // [{"a":"1"},{"b":"2"}].
            List<KeyValuePair<string, string>> defaultValues = (List<KeyValuePair<string, string>>?)(object?)defaultValue ?? [];

            foreach (KeyValuePair<string, string> kvp in defaultValues)
            {
                JsonObject jsonObj = [];
                jsonObj.Add(kvp.Key, kvp.Value);

                jsonKeyValuePairs.Add(jsonObj);
            }

            jsonObject[key] = new JsonArray([.. jsonKeyValuePairs]);
        }
        else
        {
            // Any other type is stored as its string form. A null default becomes "", since
            // Convert.ToString returns empty for null.
            jsonObject[key] = Convert.ToString(defaultValue) ?? string.Empty;
        }
    }

    /// <summary>
    /// Retrieves the value associated with the specified key from the JSON object, converting it to the requested
    /// type.
    /// </summary>
    /// <remarks>The value is converted to type T using standard .NET casting or conversion rules.</remarks>
    /// <typeparam name="T">The type to which the value will be converted. Must be a type supported by JSON deserialization.</typeparam>
    /// <param name="jsonObject">The JSON object from which to retrieve the value.</param>
    /// <param name="key">The key whose associated value is to be returned.</param>
    /// <param name="defaultValue">The value to return if the specified key does not exist in the JSON object.</param>
    /// <returns>The value associated with the specified key if it exists and can be converted to type T; otherwise, the value
    /// specified by defaultValue.</returns>
    public static T? GetValue<T>(this JsonObject jsonObject, string key, T? defaultValue)
    {
        // Gated by HasValue, so "" for string and MinValue for dates also return defaultValue, not
        // the stored value.
        return jsonObject.HasValue<T>(key) ? jsonObject[key]!.AsValue().GetValue<T>() : defaultValue;
    }

    /// <summary>
    /// Retrieves the object associated with the specified key from the JSON object.
    /// </summary>
    /// <param name="jsonObject">The JSON object from which to retrieve the value. Cannot be null.</param>
    /// <param name="key">The key whose associated object is to be returned. The search is case-sensitive.</param>
    /// <returns>A JsonObject representing the value associated with the specified key if it exists; otherwise, a new empty
    /// JsonObject.</returns>
    public static JsonObject? GetObject(this JsonObject jsonObject, string key) =>
        jsonObject[key]?.AsObject() ?? new JsonObject();

    /// <summary>
    /// Deserializes the specified JSON string to an instance of the specified type.
    /// </summary>
    /// <remarks>Trailing commas, case-insensitive property names, case-insensitive booleans and field
    /// deserialization are supported. This method does not throw exceptions if deserialization fails. For more control
    /// over deserialization behavior, use the JsonSerializer class directly.</remarks>
    /// <typeparam name="T">The type of the object to deserialize. Must match the structure of the provided JSON.</typeparam>
    /// <param name="json">The JSON string to deserialize. Must represent a valid instance of type T.</param>
    /// <returns>An instance of type T deserialized from the specified JSON string, or the default value for type T if
    /// deserialization fails.</returns>
    public static T? Deserialize<T>(this string json)
    {
        try
        {
            // Options are built on each call. Deserialization failures yield default(T), not an
            // exception.
            JsonSerializerOptions jsonOptions = new()
            {
                AllowTrailingCommas = true,
                IncludeFields = true,
                PropertyNameCaseInsensitive = true,
                Converters =
                {
                    new CaseInsensitiveBooleanConverter()
                }
            };

            return JsonSerializer.Deserialize<T>(json ?? string.Empty, jsonOptions);
        }
        catch
        {
            return default; // no exception
        }
    }

    /// <summary>
    /// Serializes the specified entity to its JSON string representation.
    /// </summary>
    /// <remarks>Property names are serialized in camelCase format. Properties with null values are omitted from the
    /// output.</remarks>
    /// <typeparam name="T">The type of the entity to serialize.</typeparam>
    /// <param name="entity">The entity instance to be serialized into JSON format.</param>
    /// <returns>A JSON string that represents the serialized form of the specified entity.</returns>
    public static string Serialize<T>(this T entity)
    {
        // Null properties are omitted, so a round trip through Deserialize leaves those members at
        // their defaults.
        JsonSerializerOptions jsonOptions = new()
        {
            Converters = { new JsonElementConverter() },
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DictionaryKeyPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
            IncludeFields = true,
            WriteIndented = false,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        return JsonSerializer.Serialize(entity, jsonOptions);
    }

    /// <summary>
    /// Serializes an object to a <see cref="JsonElement"/> using camelCase naming.
    /// </summary>
    /// <typeparam name="T">The type of entity to serialize.</typeparam>
    /// <param name="entity">Entity instance.</param>
    /// <returns>A cloned root <see cref="JsonElement"/> or null if serialization fails.</returns>
    public static JsonElement? SerializeToJsonElement<T>(T entity)
    {
        try
        {
            using JsonDocument document = JsonSerializer.SerializeToDocument(entity, new JsonSerializerOptions()
            {
                Converters = { new JsonElementConverter() },
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                DictionaryKeyPolicy = JsonNamingPolicy.CamelCase,
                PropertyNameCaseInsensitive = true,
                IncludeFields = true,
                WriteIndented = false,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            });

            // Clone is required because the document is disposed when this method returns.
            // Property names then go through ToCamelCase.
            return document.RootElement.Clone().ToCamelCase();
        }
        catch
        {
            return null; // no exception
        }
    }

    /// <summary>
    /// Parses a JSON string into a JsonElement instance, allowing trailing commas.
    /// </summary>
    /// <remarks>Trailing commas are allowed. Input must still be a valid JSON root element. For scalar values (number, string, boolean) no exception
    /// is thrown. All exceptions are caught internally.</remarks>
    /// <param name="json">The JSON string to parse. Can be null or empty.</param>
    /// <returns>A JsonElement representing the parsed JSON content, or null if the input is null, empty, or cannot be parsed.</returns>
    public static JsonElement? Parse(string json)
    {
        try
        {
            using JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions() { AllowTrailingCommas = true });

            // The element must be cloned before the using block disposes the document that backs
            // it. Parse failures, including null input, return null.
            return document.RootElement.Clone().ToCamelCase();
        }
        catch
        {
            return null; // no exception
        }
    }

    /// <summary>
    /// Creates a named JSON element containing the serialized representation of the specified entity.
    /// </summary>
    /// <remarks>The entity is serialized to JSON and the name and the serialized value are sanitized before the
    /// resulting object is parsed. All exceptions are caught internally.
    /// This method is useful for constructing JSON fragments dynamically for APIs or data exchange scenarios.</remarks>
    /// <param name="name">The name to use as the key for the JSON element. Cannot be null or empty.</param>
    /// <param name="entity">The value to associate with the specified name. Can be null or empty as input parameter, but Only certain value types are supported.
    /// The value to serialize as a JSON element. May be of type <see cref="JsonElement"/>-able value.</param>
    /// <returns>A <see cref="JsonElement"/> representing the JSON object with the specified name and value, or <see
    /// langword="null"/> if either parameter is null or serialization fails.</returns>
    public static JsonElement? CreateNamedJsonElement(string name, object entity)
    {
        // An empty name is rejected here because it would produce a blank key in the object built
        // below.
        if (name == null || entity == null || string.IsNullOrEmpty(name))
        {
            return null;
        }

        try
        {
            string json = Serialize(entity);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            // The name is camelized, so "FirstName" yields a key "firstName". A result that is no
            // longer valid JSON after sanitising comes back as null from Parse.
            return Parse($"{{\"{name.SqlSanitize().Camelize()}\": {json.SqlSanitize()}}}");
        }
        catch
        {
            return null; // no exception
        }
    }

    /// <summary>
    /// Converts the specified JsonElement to a JSON string using camelCase property naming conventions.
    /// </summary>
    /// <param name="jsonElement">The JsonElement to serialize, where all property names will be formatted in camelCase.</param>
    /// <returns>A JSON string representation of the JsonElement with camelCase property names.</returns>
    public static string ToCamelCaseJson(this JsonElement jsonElement)
    {
        JsonSerializerOptions jsonOptions = new()
        {
            Converters = { new JsonElementConverter() },
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DictionaryKeyPolicy = JsonNamingPolicy.CamelCase,
            IncludeFields = true,
            WriteIndented = false
        };

        return JsonSerializer.Serialize(jsonElement, jsonOptions);
    }

    /// <summary>
    /// Converts a JsonElement to a version where all property names are formatted in camelCase.
    /// </summary>
    /// <param name="jsonElement">The JsonElement whose property names will be converted to camelCase.</param>
    /// <returns>A new JsonElement with all property names converted to camelCase. The original JsonElement is not modified.</returns>
    public static JsonElement ToCamelCase(this JsonElement jsonElement)
    {
        using JsonDocument document = JsonDocument.Parse(jsonElement.ToCamelCaseJson());

        return document.RootElement.Clone();
    }

    public static List<JsonElement> ToJsonElementList<T>(this IEnumerable<T> entities)
    {
        List<JsonElement> list = [];

        // Entities whose serialization fails are dropped silently, so the list can be shorter than
        // the input.
        foreach (T entity in entities)
        {
            JsonElement? element = SerializeToJsonElement(entity);
            if (element != null)
            {
                list.Add(element.Value);
            }
        }

        return list;
    }

    /// <summary>
    /// Converts the type of the specified object to a JSON-compatible type name.
    /// </summary>
    /// <remarks>If the object is a <see cref="JsonElement"/>, its ValueKind is used to determine the type.
    /// Values of unrecognized types, including <see langword="null"/>, map to "Object".</remarks>
    /// <param name="value">The object whose type information will be converted to a JSON-compatible type name.</param>
    /// <returns>A string representing the JSON-compatible type of the specified object. The result is one of: "String",
    /// "Guid", "Boolean", "DateTime", "DateTimeOffset", "DateOnly", "TimeOnly", "Integer", "Long", "Float", "Double",
    /// "Decimal", "Array", "List", or "Object".</returns>
    public static string GetValueTypeForJson(this object? value)
    {
        string typeName = "String"; // default type
        Type? valueType = value?.GetType();

        // string is tested before the IEnumerable check, because string is itself IEnumerable and
        // would otherwise map to "List".
        if (valueType == typeof(string)) { typeName = "String"; }

        else if (valueType == typeof(Guid)) { typeName = "Guid"; }

        else if (valueType == typeof(bool)) { typeName = "Boolean"; }

        else if (valueType == typeof(DateTime)) { typeName = "DateTime"; }

        else if (valueType == typeof(DateTimeOffset)) { typeName = "DateTimeOffset"; }

        else if (valueType == typeof(DateOnly)) { typeName = "DateOnly"; }

        else if (valueType == typeof(TimeOnly)) { typeName = "TimeOnly"; }

        else if (valueType == typeof(int)) { typeName = "Integer"; }

        else if (valueType == typeof(long)) { typeName = "Long"; }

        else if (valueType == typeof(float)) { typeName = "Float"; }

        else if (valueType == typeof(double)) { typeName = "Double"; }

        else if (valueType == typeof(decimal)) { typeName = "Decimal"; }

        else if (typeof(System.Collections.IEnumerable).IsAssignableFrom(valueType)) { typeName = "List"; }

        else if (value is Array
            || (value is JsonElement element) && element.ValueKind == JsonValueKind.Array)
        {
            typeName = "Array";
        }
        else
        {
            // Also the result for null, because a null type is neither assignable to IEnumerable
            // nor an Array.
            typeName = "Object";
        }

        return typeName;
    }

    /// <summary>
    /// Converts the specified object to the type indicated by the given value type identifier, using predefined type
    /// mappings.
    /// </summary>
    /// <remarks>If the value cannot be converted to the specified type, the original object is returned. For
    /// "Array" and "Object" types, the input is returned unchanged. This method relies on predefined string identifiers
    /// for target types and uses standard .NET conversion methods where applicable.</remarks>
    /// <param name="objectValue">The object to convert. Can be null.</param>
    /// <param name="valueType">A string that identifies the target .NET type for conversion. Supported values include "String", "Boolean",
    /// "Guid", "DateTime", "DateTimeOffset", "DateOnly", "TimeOnly", "Integer", "Long", "Float", "Double", "Decimal",
    /// "Array", and "Object". The comparison is case-sensitive.</param>
    /// <returns>An object representing the input value converted to the specified type. If conversion is not possible, the
    /// original object is returned.</returns>
    public static object? ReCastByType(this object objectValue, string valueType)
    {
        object? convertedValue = objectValue; // default to original value

        if (valueType == "String")
        {
            // A null input stays null under "String"; it does not become an empty string.
            convertedValue = objectValue?.ToString() ?? null;
        }
        else if (valueType == "Boolean")
        {
            // Every branch parses the ToString form, with current-culture rules except for Float,
            // Double and Decimal, which read and write the invariant form, so "1.5" is one and a
            // half on any machine. On failure the original object is returned unchanged, not null.
            if (bool.TryParse(objectValue?.ToString(), out bool boolValue))
            {
                convertedValue = boolValue;
            }
        }
        else if (valueType == "Guid")
        {
            if (Guid.TryParse(objectValue?.ToString(), out Guid guidValue))
            {
                convertedValue = guidValue;
            }
        }
        else if (valueType == "DateTime")
        {
            if (DateTime.TryParse(objectValue?.ToString(), out DateTime dateTimeValue))
            {
                convertedValue = dateTimeValue;
            }
        }
        else if (valueType == "DateTimeOffset")
        {
            if (DateTimeOffset.TryParse(objectValue?.ToString(), out DateTimeOffset dateTimeOffsetValue))
            {
                convertedValue = dateTimeOffsetValue;
            }
        }
        else if (valueType == "DateOnly")
        {
            if (DateOnly.TryParse(objectValue?.ToString(), out DateOnly dateOnlyValue))
            {
                convertedValue = dateOnlyValue;
            }
        }
        else if (valueType == "TimeOnly")
        {
            if (TimeOnly.TryParse(objectValue?.ToString(), out TimeOnly timeOnlyValue))
            {
                convertedValue = timeOnlyValue;
            }
        }
        else if (valueType == "Integer")
        {
            if (int.TryParse(objectValue?.ToString(), out int intValue))
            {
                convertedValue = intValue;
            }
        }
        else if (valueType == "Long")
        {
            if (long.TryParse(objectValue?.ToString(), out long longValue))
            {
                convertedValue = longValue;
            }
        }
        else if (valueType == "Float")
        {
            if (float.TryParse(Convert.ToString(objectValue, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, out float floatValue))
            {
                convertedValue = floatValue;
            }
        }
        else if (valueType == "Double")
        {
            if (double.TryParse(Convert.ToString(objectValue, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, out double doubleValue))
            {
                convertedValue = doubleValue;
            }
        }
        else if (valueType == "Decimal")
        {
            if (decimal.TryParse(Convert.ToString(objectValue, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, out decimal decimalValue))
            {
                convertedValue = decimalValue;
            }
        }

        // No conversion for "Array" or "Object" types, return original value
        return convertedValue;
    }

    /// <summary>
    /// Converts a JSON path string to a valid SQL column name.
    /// </summary>
    /// <remarks>The returned SQL column name is sanitized to prevent SQL injection and to ensure
    /// compatibility with SQL identifiers. This does not have to be a unique column name, but can be reused and shared depending on the structure of the imbedded json and whether
    /// or not the underlying source data contains repeating values. Use caution when providing values for reading and writing.
    /// This method is useful for converting nested JSON paths into table references for any where limit clauses.
    /// A column path referencing $.demographics.gender compiles the sql column to [demographics_gender].</remarks>
    /// <param name="jsonPath">The JSON path to convert. May be <see langword="null"/> or empty; in such cases, an empty string is returned.</param>
    /// <returns>A string representing the converted SQL column name suitable for use in database queries. Returns an empty
    /// string if <paramref name="jsonPath"/> is <see langword="null"/> or empty.</returns>
    public static string JsonPathToSqlColumnName(this string jsonPath)
    {
        if (string.IsNullOrEmpty(jsonPath))
        {
            return string.Empty;
        }

        // "$$." is stripped before "$." because stripping "$." first would leave a stray "$".
        // Example before sanitising: "$$.skills[].name" becomes "[skills_name]" and "$.tags[*]"
        // becomes "[tags]".
        return ("[" + jsonPath.Replace("$$.", string.Empty)
            .Replace("$.", string.Empty)
            .Replace("[*]", string.Empty)
            .Replace("[]", string.Empty)
            .Replace(".", "_") + "]")
            .SqlSanitize();
    }

    /// <summary>
    /// Generates a list of unique SQL OUTER APPLY statements based on placeholder tokens within the provided native SQL
    /// query.(e.g. $$.Address.Streets[]: nvarchar(max), $$.customer.name: varchar(max) which perform JSON extraction into structured columns.
    /// " And with structured columns if they don't already have existing columns").
    /// </summary>
    /// <remarks>All *single columns* must be aligned abreast each other with no empty lines between column declarations,
    /// and or must be located at the top/bottom of the sql query. - Columns declared in non-top or bottom  positions
    /// of the query will be ignored. String columns of various size are supported (e.g. varchar(max), nvarchar(max)
    /// but numbers, booleans etc must follow the pattern that match your underlying
    /// typed source values, or II/empty or null resultsets may be returned to you.
    /// </remarks>
    /// <param name="nativeQuery">The native SQL query containing placeholder tokens to be processed and converted into OUTER APPLY
    /// statements.</param>
    /// <param name="skipSqlColumnNames">A collection of SQL column names to exclude from the generated OUTER APPLY statements. If null or empty, no columns
    /// are skipped.</param>
    /// <returns>The native query with its column declarations removed and the generated OUTER APPLY statements prepended.
    /// If no column declarations are found, the query is returned without prepended statements.</returns>
    public static string GenerateQueryOuterApplyStatements(string nativeQuery, IEnumerable<string>? skipSqlColumnNames = null)
    {
        StringBuilder query = new(nativeQuery);
        Dictionary<string, string> applies = [];
        // The lookbehind (^ or \n) and lookahead (\s*$) with Multiline mean a declaration must sit
        // alone on its own line, e.g. "$$.customer.name:varchar(max)". Declarations written inline
        // inside other SQL are not matched here and stay in the query.
        Regex columnPattern = new(@"(?<=^|\n)\s*\$\$\.([a-zA-Z\d_\.\]\[]+):(tinyint|smallint|int|bigint|numeric|decimal|smallmoney|money|float|real|char|nchar|uniqueidentifier|text|ntext|varchar|nvarchar|smalldatetime|datetimeoffset|datetime2|datetime|date|time|bit)(\([\d]+(?:,\s*[\d]+)?\))*(\(max\))*(?=\s*$)",
            RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        //column name-alize our new columns
        query.NormalizeLinebreaks("\n");
        // Rewrites [*] to [] across the whole query before matching, so "$$.tags[*]" and
        // "$$.tags[]" produce the same key and column name.
        query.Replace("[*]", "[]"); //allow this projection to use direct basic collection flat columns
        MatchCollection matches = columnPattern.Matches(query.ToString());

        Dictionary<string, string> references = [];

        if (matches.Count > 0)
        {
            while (matches.Count > 0)
            {
                Match match = matches.First();
                string reference = match.Value.Split(':')[0].Trim();

                // The skip list is compared against the converted column name such as
                // "[customer_name]", not against the raw path. When a path is declared twice, only
                // the type of its first declaration is kept.
                if (!(skipSqlColumnNames ?? []).Contains(reference.JsonPathToSqlColumnName()) && !references.ContainsKey(reference))
                {
                    references.Add(reference, match.Value.Split(':')[1]);
                }

                // Removes the matched declaration plus one following character, normally its
                // newline, so no blank line is left where it was. The length is clamped so a
                // declaration on the last line without a trailing newline does not run past the
                // end of the buffer.
                query.Remove(match.Index, Math.Min(match.Value.Length + 1, query.Length - match.Index));
                // Rescans after every removal because the earlier match indices are stale once
                // text has been cut out. The loop ends only because each pass removes the match it
                // just handled.
                matches = columnPattern.Matches(query.ToString());
            }
        }

        if (references.Count == 0) // no column declarations, so no need to generate outer apply statements
        {
            return query.ToString();
        }

        // Iterates over a copy because entries are removed from the dictionary inside the loop.
        // Removing them while enumerating the dictionary directly would throw.
        foreach (KeyValuePair<string, string> reference in references.ToList())
        {
            //handle top level array/object columns
            if ((reference.Key.Split("[]", StringSplitOptions.RemoveEmptyEntries)).Length == 1 && reference.Key.EndsWith("[]")) // only handle top level arrays
            {
                // Example: "$$.tags[]:nvarchar(50)" gives "outer apply openjson([json_data],
                // '$.tags') with ([tags] nvarchar(50) '$')". Each array element becomes one row
                // exposed as [tags].
                applies.TryAdd(reference.Key, $"outer apply openjson([json_data], '$.{reference.Key.TrimStart("$$.", StringComparison.Ordinal).TrimEnd("[]", StringComparison.Ordinal)}') with ({reference.Key.JsonPathToSqlColumnName()} {reference.Value} '$')");
                references.Remove(reference.Key);
            }
            //handle top level properties
            else if (!reference.Key.Contains("[]"))
            {
                string sqlColumn = reference.Key.JsonPathToSqlColumnName();

                // Example: "$$.customer.name:varchar(max)" gives "outer apply
                // openjson([json_data]) with ([customer_name] varchar(max) '$.customer.name')".
                applies.TryAdd(reference.Key, $"outer apply openjson([json_data]) with ({sqlColumn} {reference.Value} '$.{reference.Key.TrimStart("$$.", StringComparison.Ordinal)}')");
                references.Remove(reference.Key);
            }
        }

        //return unique set of top level apply statements
        if (references.Count == 0)
        {
            query.Insert(0, string.Join("\n", applies.Select(o => o.Value)));
            return query.ToString();
        }

        //now handle nested arrays/objects, statements and with clauses
        List<SqlApplyObject> arrayApplyStatements = [];

        // Ordering by key makes a parent path such as "$$.a[].b[]" come before "$$.a[].b[].c". The
        // parent's apply object then already exists when the child looks it up by
        // previousSqlColumnName.
        foreach (KeyValuePair<string, string> reference in references.OrderBy(o => o.Key))
        {
            // Example: "$$.skills[].atts[].fromDate" splits into "$$.skills", ".atts" and
            // ".fromDate". The first part always opens from [json_data]; each later part either
            // opens a deeper openjson or becomes a with column of the level above.
            string[] referenceParts = reference.Key.Split("[]", StringSplitOptions.RemoveEmptyEntries);
            if (referenceParts.Length >= 2)
            {
                string referenceRoot = string.Empty;
                string previousSqlColumnName = string.Empty;

                foreach (string part in referenceParts)
                {
                    string partNoLeadingPeriods = part.TrimStart('.');
                    if (part == referenceParts.First())
                    {
                        referenceRoot += partNoLeadingPeriods;
                        string sqlColumnName = referenceRoot.JsonPathToSqlColumnName();

                        // Several references can share the same root array, so the root apply is
                        // created only once per column name. Later references reuse it through
                        // previousSqlColumnName.
                        if (!arrayApplyStatements.Any(c => c.SqlColumn == sqlColumnName))
                        {
                            arrayApplyStatements.Add(new SqlApplyObject()
                            {
                                JsonPath = referenceRoot + "[]",
                                SqlColumn = sqlColumnName,
                                Statement = $"outer apply openjson([json_data], '$.{partNoLeadingPeriods.TrimStart("$$.", StringComparison.Ordinal)}')",
                            });
                        }

                        previousSqlColumnName = sqlColumnName;
                    }
                    else
                    {
                        referenceRoot += "." + partNoLeadingPeriods;
                        string sqlColumnName = referenceRoot.JsonPathToSqlColumnName();

                        // True only for a reference that itself ends in an array, e.g.
                        // "$$.tags[].names[]". Its last part ".names" must open a further openjson
                        // over the array, not become a plain column.
                        bool columnIsLastColumnAndLastPartWasAnArray = (part == referenceParts.Last() && reference.Key.EndsWith("[]"));

                        // Any part before the last one is an intermediate array level and needs
                        // its own openjson. The last part takes this branch only in the
                        // trailing-array case.
                        if (part != referenceParts.Last() | columnIsLastColumnAndLastPartWasAnArray)
                        {
                            //ok this problem is hard... we have a nested array, at any index up to the last element and due to the previous obstacle...
                            //this may be an object array at elem n-1... those need four things happening here.

                            // 1) a variation on the outer apply to select an array off the actual index object location in the tree
                            //      example: outer apply openjson([last_columnName]) OR outer apply openjson(column_name)..
                            //  ..depending on whether the underlying member data is an array or an object....

                            // 2)  the "With" statement from the prior outer apply that extracts the (n-1) array field.
                            //      example: openjson([skills]) with( skills_[] varchar(max) '$' as json )...

                            // 3) With statement definition below and deeper, demand an 'as json' suffix..otherwise you run the risk of null pointer column values
                            //      example: columnName_] varchar(max) '$.[field]' as json...

                            //4) in the event the lowest level cannot live as simple object root arrays, a final with statement is required ensuring the 'as json'
                            //      example: columnName_] varchar(max) '$.[field]' as json...

                            SqlApplyObject previousLevelStatement = arrayApplyStatements.FirstOrDefault(c => c.SqlColumn == previousSqlColumnName)!;
                            string with = string.Empty;

                            if (columnIsLastColumnAndLastPartWasAnArray)
                            {
                                // Example: "$$.tags[].names[]:nvarchar(50)" adds "outer apply
                                // openjson([tags_names_]) with ([tags_names] nvarchar(50) '$')".
                                // The "_]" suffix keeps the JSON-holding column of the parent
                                // apart from the scalar column [tags_names] that this level
                                // exposes.
                                arrayApplyStatements.Add(new SqlApplyObject()
                                {
                                    JsonPath = referenceRoot + "[]",
                                    SqlColumn = sqlColumnName,
                                    Statement = $"outer apply openjson({sqlColumnName.TrimEnd(']')}_])",
                                    WithStatements = { sqlColumnName + " " + reference.Value + " '$'" }
                                });

                                //we still are validating if these columns exist, so we stay varchar and add the as json clause to force a to-string conversion of the '$' or '$.field[]' extracted json value
                                with = sqlColumnName.TrimEnd(']') + "_] nvarchar(max) '$." + partNoLeadingPeriods + "' as json";
                            }
                            else
                            {
                                // Example: for the ".atts" part of "$$.skills[].atts[].fromDate",
                                // this adds "outer apply openjson([skills_atts])". Its with
                                // columns are filled in by the deeper parts.
                                arrayApplyStatements.Add(new SqlApplyObject()
                                {
                                    JsonPath = referenceRoot + "[]",
                                    SqlColumn = sqlColumnName,
                                    Statement = $"outer apply openjson({sqlColumnName})"
                                });

                                //we still are validating if these columns exist, so we stay varchar and add the as json clause to force a to-string conversion of the '$' or '$.field[]' extracted json value
                                with = sqlColumnName + " nvarchar(max) '$." + partNoLeadingPeriods + "' as json";
                            }

                            //Bubble up root structure - what is necessary if nulls get passed back from inconsistent results in resultsets. This 'as json' statement adds some level of protection.
                            //if we tried as varchar and got a null or type empty column default it'll blow the lid off any validators capable of validating further down the structure
                            if (previousLevelStatement != null && !previousLevelStatement.WithStatements.Any(c => c.Contains(sqlColumnName)))
                            {
                                previousLevelStatement.WithStatements.Add(with); //creates root cols as initial json fields
                            }

                            // Moving the cursor to this level makes the next part attach its with
                            // clause to the openjson just created, not to the root.
                            previousSqlColumnName = sqlColumnName;
                        }
                        else
                        {
                            //handle direct object / property with statement, because this is the final level of the hierarchy...
                            SqlApplyObject previousLevelStatement = arrayApplyStatements.FirstOrDefault(c => c.SqlColumn == previousSqlColumnName)!;
                            // Last part of a path whose final segment is a plain property.
                            // Example: ".fromDate" adds "[skills_atts_fromDate] date '$.fromDate'"
                            // to the [skills_atts] apply.
                            if (previousLevelStatement != null && !previousLevelStatement.WithStatements.Any(c => c.Contains(sqlColumnName)))
                            {
                                previousLevelStatement.WithStatements.Add($"{sqlColumnName} {reference.Value} '$.{partNoLeadingPeriods}'");
                            }
                        }
                    }
                }
            }
        }

        //prepend object root [json_data] projection/decomposition.
        foreach (SqlApplyObject arrayApply in arrayApplyStatements)
        {
            // Keyed by JsonPath with TryAdd, so a top-level statement already stored under the
            // same key is kept and the nested one is dropped. Otherwise statements are emitted in
            // the order the levels were created, parents first, which openjson chaining needs.
            applies.TryAdd(arrayApply.JsonPath, arrayApply.Statement + " with (" + string.Join(", ", arrayApply.WithStatements) + ")");
        }

        // The trailing newline separates the last generated statement from the rest of the query.
        query.Insert(0, string.Join("\n", applies.Select(o => o.Value)) + "\n");

        return query.ToString();
    }

    /// <summary>
    /// Generates a single SQL OUTER APPLY statement based on the provided match from a placeholder token.
    /// </summary>
    /// <remarks>This method processes a single column and does not handle nested structures beyond the
    /// specified JSON path. It's important to ensure that the nativeQueryMatch JSON path is correctly formatted
    /// to avoid generating invalid SQL statements.</remarks>
    /// <param name="nativeQueryMatch">The match containing the JSON path and type information. Example: $$.address.jsonstuff[].text:nvarchar(max)</param>
    /// <returns>A string representing the generated OUTER APPLY SQL statement for the specified JSON path and type.</returns>
    public static string GenerateSingleOuterApplyStatements(string nativeQueryMatch)
    {
        //we process one column at a time in this instance
        nativeQueryMatch = nativeQueryMatch.Trim();
        // A single declaration is normalised the same way as in the multi-column generator, so [*]
        // and [] give identical SQL.
        nativeQueryMatch = nativeQueryMatch.Replace("[*]", "[]"); //allow bracket asterisk jsonpath projection to propagate bracket bracket json path

        // parts[1] is the SQL type, e.g. "nvarchar(max)". A path containing a colon would shift
        // the type into a later element.
        string[] parts = nativeQueryMatch.Split(':');
        string referencePart = parts[0];

        string[] referenceParts = referencePart.Split("[]", StringSplitOptions.RemoveEmptyEntries);

        // A path with no "[]" or only a trailing one needs just one apply against [json_data].
        // Deeper paths fall through to the chained openjson logic below.
        if (referenceParts.Length == 1)
        {
            string sqlColumn = referencePart.JsonPathToSqlColumnName();

            if (referencePart.EndsWith("[]"))
            {
                // Example: "$$.tags[]:int" gives "outer apply openjson([json_data], '$.tags') with
                // ([tags] int '$')".
                return $"outer apply openjson([json_data], '$.{referencePart.TrimStart("$$.", StringComparison.Ordinal).TrimEnd("[]", StringComparison.Ordinal)}') with ({sqlColumn} {parts[1]} '$')";
            }
            else
            {
                // Example: "$$.customer.name:varchar(max)" gives "outer apply
                // openjson([json_data]) with ([customer_name] varchar(max) '$.customer.name')".
                return $"outer apply openjson([json_data]) with ({sqlColumn} {parts[1]} '$.{referencePart.TrimStart("$$.", StringComparison.Ordinal)}')";
            }
        }

        // Built fresh for each declaration, so unlike the multi-column generator nothing is shared
        // between separate declarations. Each one yields its own complete chain.
        List<SqlApplyObject> arrayApplyStatements = [];
        // $$.skills[].atts[].attHelper[].fromDate: date

        string referenceRoot = string.Empty;

        // Track the previous column name to use in the with clause of subsequent levels
        string previousSqlColumnName = string.Empty;

        foreach (string part in referenceParts)
        {
            string partNoLeadingPeriods = part.TrimStart('.');
            if (part == referenceParts.First())
            {
                //handle first column at level n, which is conventionally an array index such as the $$.skills[]... per our sample immediately above in the comment.
                referenceRoot += partNoLeadingPeriods;
                string sqlColumnName = referenceRoot.JsonPathToSqlColumnName();

                if (!arrayApplyStatements.Any(c => c.SqlColumn == sqlColumnName))
                {
                    arrayApplyStatements.Add(new SqlApplyObject()
                    {
                        JsonPath = referenceRoot + "[]",
                        SqlColumn = sqlColumnName,
                        Statement = $"outer apply openjson([json_data], '$.{partNoLeadingPeriods.TrimStart("$$.", StringComparison.Ordinal)}')",
                    });
                }

                previousSqlColumnName = sqlColumnName;
            }
            else
            {
                referenceRoot += "." + partNoLeadingPeriods;
                string sqlColumnName = referenceRoot.JsonPathToSqlColumnName();

                // Distinguishes "$$.a[].b[]" (the last part opens another array) from "$$.a[].b"
                // (the last part is a scalar column of the level above).
                bool columnIsLastColumnAndLastPartWasAnArray = (part == referenceParts.Last() && referencePart.EndsWith("[]"));

                //handle levels 2-n, which can either be a with statement(closing columns of the outer apply), or the next nested level.
                //complexity - only objects handle root level arrays, but arrays and objects can handle anything nested within the root array.
                if (part != referenceParts.Last() | columnIsLastColumnAndLastPartWasAnArray)
                {
                    //ok this problem is hard... we have a nested array, at any index up to the last element and due to the previous obstacle...
                    //this may be an object array at elem n-1... those need four things happening here.

                    // 1) a variation on the outer apply to select an array off the actual index object location in the tree
                    //      example: outer apply openjson([last_columnName]) OR outer apply openjson(columnName)..
                    //  ..depending on whether the underlying member data is an array or an object....

                    // 2)  the "With" statement from the prior outer apply that extracts the (n-1) array field.
                    //      example: openjson([skills]) with( skills_[] nvarchar(max) '$' as json )...

                    // 3) With statement definition below and deeper, demand an 'as json' suffix..otherwise you run the risk of null pointer column values
                    //      example: columnName_] varchar(max) '$.[field]' as json...

                    //4) in the event the lowest level cannot live as simple object root arrays, a final with statement is required ensuring the 'as json'
                    //      example: columnName_] nvarchar(max) '$.[field]' as json...

                    SqlApplyObject previousLevelStatement = arrayApplyStatements.FirstOrDefault(c => c.SqlColumn == previousSqlColumnName)!;
                    string with = string.Empty;
                    if (columnIsLastColumnAndLastPartWasAnArray)
                    {
                        //#1 says we do this select nested array at column ordinal n, which makes sense...outer apply is the smallest safest uqery or readablity etc.
                        arrayApplyStatements.Add(new SqlApplyObject()
                        {
                            JsonPath = referenceRoot + "[]",
                            SqlColumn = sqlColumnName,
                            Statement = $"outer apply openjson({sqlColumnName.TrimEnd(']')}_])",
                            WithStatements = { sqlColumnName + " " + parts[1] + " '$'" } //#4  
                        });

                        //#2  we still are validating if these columns exist, so we stay nvarchar(max) and add the as json clause to force a to-string conversion of the 
                        //'$' or '$.field[]' extracted json value; yes nvarchar(max) for t-sql, and varchar(max) for postgres. In postgres json data types can handle most these cominations of mixed json object/array tokens
                        with = sqlColumnName.TrimEnd(']') + "_] nvarchar(max) '$." + partNoLeadingPeriods + "' as json";
                    }
                    else
                    {
                        //#1 says we do this select nested array at column ordinal n, which makes sense...outer apply is the smallest safest uqery or readablity etc.
                        arrayApplyStatements.Add(new SqlApplyObject()
                        {
                            JsonPath = referenceRoot + "[]",
                            SqlColumn = sqlColumnName,
                            Statement = $"outer apply openjson({sqlColumnName})"
                        });

                        //#2  we still are validating if these columns exist, so we stay nvarchar(max) and add the as json clause to force a to-string conversion of the 
                        //'$' or '$.field[]' extracted json value; yes nvarchar(max) for T-SQL, and varchar(max) for postgres.  In postgres json data types can handle most these cominations of mixed json object/array tokens
                        with = sqlColumnName + " nvarchar(max) '$." + partNoLeadingPeriods + "' as json";
                    }

                    //Bubble up root structure - what is necessary if nulls get passed back from inconsistent results in resultsets. This 'as json' statement adds some level of protection.
                    //if we tried as varchar and got a null or type empty column default it'll blow the lid off any validators capable of validating further down the structure
                    if (previousLevelStatement != null && !previousLevelStatement.WithStatements.Any(c => c.Contains(sqlColumnName)))
                    {
                        // The parent apply is always created first because parts are visited left
                        // to right. A match is therefore found unless the column name was already
                        // present.
                        previousLevelStatement.WithStatements.Add(with); //creates root cols as initial json fields
                    }

                    previousSqlColumnName = sqlColumnName;
                }
                else
                {
                    //#3
                    //handle direct object / property with statement, because this is the final level of the hierarchy...
                    SqlApplyObject previousLevelStatement = arrayApplyStatements.FirstOrDefault(c => c.SqlColumn == previousSqlColumnName)!;
                    if (previousLevelStatement != null && !previousLevelStatement.WithStatements.Any(c => c.Contains(sqlColumnName)))
                    {
                        previousLevelStatement.WithStatements.Add($"{sqlColumnName} {parts[1]} '$.{partNoLeadingPeriods}'");
                    }
                }
            }
        }

        //if more than one outer apply - for some reason - no one said it wasn't possible...return back the statements in order
        StringBuilder sb = new StringBuilder();
        foreach (SqlApplyObject arrayApply in arrayApplyStatements)
        {
            // Each statement ends in "\n", so the caller's text replacement drops in complete
            // lines.
            sb.Append(arrayApply.Statement + " with (" + string.Join(", ", arrayApply.WithStatements) + ")\n");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Processes a SQL query by replacing specific outer apply statements with a simplified open JSON syntax.
    /// </summary>
    /// <remarks>This method uses regular expressions to identify and modify SQL statements within the provided
    /// query. It's useful for transforming queries to improve readability or to meet specific formatting requirements.</remarks>
    /// <param name="nativeQuery">The SQL query string to be processed. This should contain standard SQL statements that may include outer apply
    /// JSON functions.</param>
    /// <returns>A string representing the modified SQL query, where certain outer apply JSON statements have been replaced with
    /// a more concise open JSON syntax. If the query contains no column declarations, the original query is returned unchanged.</returns>
    public static string ProcessSingleApplyStatements(string nativeQuery)
    {
        StringBuilder query = new(nativeQuery);
        // Unlike the multi-column pattern this one is not line-anchored, so a declaration is found
        // anywhere, including right after FROM or inside a line of other SQL.
        Regex columnPattern = new(@"\$\$\.([a-zA-Z\d_\.\]\[]+):(tinyint|smallint|int|bigint|numeric|decimal|smallmoney|money|float|real|char|nchar|uniqueidentifier|text|ntext|varchar|nvarchar|smalldatetime|datetimeoffset|datetime2|datetime|date|time|bit)(\([\d]+(?:,\s*[\d]+)?\))*(\(max\))*",
            RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        // A declaration written directly after FROM turns into "from outer apply openjson(", which
        // is not valid SQL. This pattern turns it into a plain "from openjson(" table source.
        Regex applicationPattern = new(@"from\s+outer apply openjson\(",
            RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        query.Trim();

        //column name-alize our new columns
        query.NormalizeLinebreaks("\n");
        query.Replace("[*]", "[]"); //allow bracket asterisk jsonpath projection
        MatchCollection columnMatches = columnPattern.Matches(query.ToString());

        if (columnMatches.Count == 0)
        {
            // Returns the caller's original text, not the trimmed and normalised buffer, so a
            // query without declarations comes back byte for byte.
            return nativeQuery;
        }

        while (columnMatches.Count > 0)
        {
            Match columnMatch = columnMatches.First();

            string arrayApplyStatement = GenerateSingleOuterApplyStatements(columnMatch.Value);
            // Replace swaps every occurrence of the same declaration text at once. The generated
            // SQL contains no "$$.", so the rescan cannot match it again and the loop terminates.
            query.Replace(columnMatch.Value, arrayApplyStatement);

            columnMatches = columnPattern.Matches(query.ToString());
        }

        MatchCollection applyMatches = applicationPattern.Matches(query.ToString());
        while (applyMatches.Count > 0)
        {
            Match match = applyMatches.First();
            // Rescanned after each replacement for the same reason as above: positions change as
            // text shrinks.
            query.Replace(match.Value, "from openjson(");
            applyMatches = applicationPattern.Matches(query.ToString());
        }

        return query.ToString();
    }

    /// <summary>
    /// Processes the specified SQL query by replacing JSON document references ($$) with their
    /// process SQL column names.
    /// </summary>
    /// <remarks>JSON document path references within the query are normalized to ensure that queries can use JSONPath notation
    /// in place of direct SQL calculated column references.</remarks>
    /// <param name="nativeQuery">The SQL query string to analyze for JSON column references. This parameter cannot be null.</param>
    /// <returns>A string containing the SQL query with processed JSON column references. If the query does not contain any
    /// matching JSON references, the method returns the original query unchanged.</returns>
    public static string ProcessJsonColumnReferences(string nativeQuery)
    {
        StringBuilder query = new(nativeQuery);

        Regex reArrangeJsonColumnPattern = new(@"\$\$\.([a-zA-Z\d_\.\]\[]+)",
            RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        query.Trim();

        //column name-alize our new columns
        query.NormalizeLinebreaks("\n");
        // Normalising [*] first makes "$$.tags[*]" map to the same column name, [tags], as the
        // declaration generators produced.
        query.Replace("[*]", "[]"); //align with the independent styled projection containers [] and the rest of the dialog where its just returning structured sql
        MatchCollection renameMatches = reArrangeJsonColumnPattern.Matches(query.ToString());

        if (renameMatches.Count == 0)
        {
            return nativeQuery;
        }

        while (renameMatches.Count > 0)
        {
            Match match = renameMatches.First();
            // The column name contains no "$$.", so the replacement cannot be matched again. Only
            // this match is rewritten, e.g. "$$.demographics.gender" becomes "[demographics_gender]",
            // so a longer path that starts with the same text, such as "$$.demographics.genders",
            // keeps its own name.
            query.Remove(match.Index, match.Length).Insert(match.Index, match.Value.JsonPathToSqlColumnName());
            renameMatches = reArrangeJsonColumnPattern.Matches(query.ToString());
        }

        return query.ToString();
    }
}
