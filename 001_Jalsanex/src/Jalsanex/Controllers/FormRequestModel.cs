namespace Jalsanex.Controllers;

/// <summary>
///     This class with the <see cref="FormRequestItemModel" /> are used to map the sent form object in to.
/// </summary>
public sealed class FormRequestModel
{
    /// <summary>
    /// Empty Guids mark ids that were not sent.
    /// </summary>
    public Guid FormId { get; set; } = Guid.Empty;

    /// <summary>
    /// Starts as an empty list, so a request without fields binds to zero items rather than null.
    /// </summary>
    public List<FormRequestItemModel> Fields { get; set; } = new();
}

public sealed class FormRequestItemModel
{
    public Guid Id { get; set; } = Guid.Empty;

    public string FieldName { get; set; } = string.Empty;

    public string Value { get; set; } = string.Empty;
}
