/*
 * Holds the settings shared by data type configs: a key, an editor name, a property editor
 * collection and a configuration serializer. For block lists it adds live and inline editing
 * flags, both off, and an empty list of block configurations.
 */
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Configurations;

public sealed class BlockListDataTypeConfig : DataTypeConfigBase
{
    public bool UseLiveEditing { get; set; } = false;
    public bool UseInlineEditingAsDefault { get; set; } = false;
    public List<BlockListConfiguration.BlockConfiguration> BlockConfigurations { get; set; } = [];
}

public class DataTypeConfigBase
{
    public Guid Key { get; set; } = Guid.NewGuid();
    public string EditorName { get; set; } = string.Empty;
    public PropertyEditorCollection PropertyEditorCollection { get; set; }
    public IConfigurationEditorJsonSerializer ConfigurationEditorJsonSerializer { get; set; }
}
