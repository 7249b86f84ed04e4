/*
 * Holds four string settings, all empty by default: a REST URL, a status URL, an abort URL and a
 * button text.
 */
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Configurations;

public sealed class MakeRestCallConfiguration
{
    /// <summary>
    /// The attribute ties each property to its configuration key in lower camel case, for example
    /// RestUrl to "restUrl". MakeRestCallDataTypeConfig mirrors the same four values alongside the
    /// base settings.
    /// </summary>
    [ConfigurationField("restUrl")]
    public string RestUrl { get; set; } = string.Empty;
    [ConfigurationField("statusRestUrl")]
    public string StatusRestUrl { get; set; } = string.Empty;
    [ConfigurationField("abortRestUrl")]
    public string AbortRestUrl { get; set; } = string.Empty;
    [ConfigurationField("buttonText")]
    public string ButtonText { get; set; } = string.Empty;
}

public sealed class MakeRestCallDataTypeConfig : DataTypeConfigBase
{
    public string RestUrl { get; set; } = string.Empty;
    public string StatusRestUrl { get; set; } = string.Empty;
    public string AbortRestUrl { get; set; } = string.Empty;
    public string ButtonText { get; set; } = string.Empty;
}
