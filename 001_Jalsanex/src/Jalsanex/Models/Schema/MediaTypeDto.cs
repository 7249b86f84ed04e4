/*
 * Carries the values that the MediaTypeBase constructor copies; without MediaTypeService the save
 * fails and IsValid stays false.
 */
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Models.Schema;

public sealed class MediaTypeDto
{
  /// <summary>
  /// Left at its default, each DTO gets a new key, so a stored type with the same alias is deleted
  /// and recreated.
  /// </summary>
  public Guid Key { get; set; } = Guid.NewGuid();
  public string Name { get; set; } = string.Empty;
  public string Description { get; set; } = string.Empty;
  public string Alias { get; set; } = string.Empty;
  public string Icon { get; set; } = string.Empty;
  public int ParentId { get; set; } = -1;
  public Guid? ListView { get; set; }
  public List<ContentTypeSort>? AllowedContentTypes { get; set; } = null;
  public IMediaTypeService? MediaTypeService { get; set; }
}
