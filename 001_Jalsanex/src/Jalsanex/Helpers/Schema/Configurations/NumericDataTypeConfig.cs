using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Configurations;

/// <summary>
/// Defaults limit values to 1 through 10 and step by 1.
/// </summary>
public sealed class NumericDataTypeConfig : DataTypeConfigBase
{
    /// <summary>
    /// Service Provider
    /// </summary>
    public IServiceProvider ServiceProvider { get; set; }

    /// <summary>
    /// Minimum numeric value
    /// </summary>
    public int Minimum { get; set; } = 1;

    /// <summary>
    /// Maximum numeric value
    /// </summary>
    public int Maximum { get; set; } = 10;

    /// <summary>
    /// Value to increase or decrease by when clicking the numeric up/down buttons
    /// </summary>
    public int StepSize { get; set; } = 1;
}
