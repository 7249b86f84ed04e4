using System.Text.Json.Serialization;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;
using Umbraco.Cms.Core;
using ValueConverters = Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Cms.Infrastructure.ModelsBuilder;

namespace Jalsanex.Core.Models
{
	[JsonSerializable(typeof(FormResponseItemModel))]
	[JsonSourceGenerationOptions(WriteIndented = false, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
	internal partial class FormResponseItemModelJsonSerializerContext : JsonSerializerContext
	{
	}
}
