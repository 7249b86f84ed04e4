/*
 * Builds an Umbraco media type from a MediaTypeDto and persists it through the media type service
 * while the object is being constructed. The DTO constructor copies the values and calls
 * CreateOrUpdate. CreateOrUpdate checks name, alias and icon, deletes a stored type that has the
 * same alias under another key, and loads the type by key or alias or builds a new one. It then
 * applies the values and saves. The resulting entity is held in _mediaTypeObject, and IsValid
 * reports it. AddContentTab, AddPropertyType and AddImageCropperPropertyType change only that held
 * entity in memory, so Save must be called afterwards to store their changes.
 */
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;

namespace Jalsanex.Models.Schema;

public class MediaTypeBase
{
  /// <summary>
  /// Null whenever validation, the save or an exception failed; all three Add methods and Save
  /// refuse to work while it is null.
  /// </summary>
  private IMediaType? _mediaTypeObject = null;

  /// <summary>
  /// A fresh default helper per instance, handed to every MediaType and PropertyType constructed
  /// here.
  /// </summary>
  public IShortStringHelper ShortStringHelper { get; } = new DefaultShortStringHelper(new DefaultShortStringHelperConfig());

  /// <summary>
  /// The key decides which stored type is kept: CreateOrUpdate deletes a same-alias type whose key
  /// differs from this one.
  /// </summary>
  public Guid Key { get; set; } = Guid.NewGuid();

  public string Name { get; set; } = string.Empty;

  public string Description { get; set; } = string.Empty;

  public string Alias { get; set; } = string.Empty;

  public string Icon { get; set; } = string.Empty;

  public int ParentId { get; set; } = -1;

  /// <summary>
  /// MediaTypeService has only a getter and is assigned solely in the DTO constructor, so Save on
  /// an instance built here always returns false.
  /// </summary>
  public MediaTypeBase()
  {

  }

  /// <summary>
  /// Takes the values from the DTO and creates or updates the media type at once; IsValid reports
  /// whether that worked.
  /// </summary>
  public MediaTypeBase(MediaTypeDto dto) : this()
  {
    MediaTypeService = dto.MediaTypeService;
    Key = dto.Key;
    Name = dto.Name;
    Description = dto.Description;
    Alias = dto.Alias;
    Icon = dto.Icon;
    ParentId = dto.ParentId;
    ListView = dto.ListView;
    AllowedContentTypes = dto.AllowedContentTypes;
    // Must stay last, because it reads every property assigned above.
    CreateOrUpdate();
  }

  /// <summary>
  /// Set only by the DTO constructor; without it every service call below is skipped or fails.
  /// </summary>
  public IMediaTypeService? MediaTypeService { get; }
  public bool IsContainer { get; set; }
  public List<ContentTypeSort>? AllowedContentTypes { get; set; }
  /// <summary>
  /// Applied only when non-null, so a null value leaves the stored list view of an existing type
  /// untouched.
  /// </summary>
  public Guid? ListView { get; set; }

  public bool IsValid
  {
    get
    {
      return _mediaTypeObject != null;
    }
  }

  /// <summary>
  /// The setter lets a caller swap the entity; Save and the Add methods then act on whatever was
  /// set.
  /// </summary>
  public IMediaType? MediaTypeObject
  {
    get
    {
      return _mediaTypeObject;
    }
    set
    {
      _mediaTypeObject = value;
    }
  }



  /// <summary>
  /// Checks Name, Alias and Icon in that order, logs only the first empty one and stops;
  /// Description may be empty.
  /// </summary>
  private bool PassesValidation()
  {
    if (string.IsNullOrEmpty(Name))
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: Name is empty");
      return false;
    }

    if (string.IsNullOrEmpty(Alias))
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: Alias is empty");
      return false;
    }

    if (string.IsNullOrEmpty(Icon))
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: Icon is empty");
      return false;
    }

    return true;
  }

  private bool CreateOrUpdate()
  {
    // Cleared first so that every early return or failure below leaves IsValid false.
    _mediaTypeObject = null;

    if (PassesValidation() == false)
    {
      return false;
    }

    // Example: a stored type with alias "photo" and key A, with this instance carrying key B, is
    // deleted, so the lookup below finds nothing and a new type with key B takes the alias.
    _mediaTypeObject = MediaTypeService?.Get(Alias);
    if (_mediaTypeObject != null && _mediaTypeObject.Key != Key)
    {
      // Delete the media type if it exists
      MediaTypeService?.Delete(_mediaTypeObject);
    }

    // The key lookup comes first, so a type found by key keeps its identity and gets its alias
    // renamed to Alias. If the service is null, this stays null, a new type is built, and Save
    // then fails.
    _mediaTypeObject = MediaTypeService?.Get(Key) ?? MediaTypeService?.Get(Alias) ?? null;

    try
    {
      if (_mediaTypeObject == null)
      {
        // The icon gets " color-black" unless it already contains " color-". For example,
        // "icon-picture" becomes "icon-picture color-black", while "icon-picture color-red" is
        // kept as is.
        _mediaTypeObject = new MediaType(ShortStringHelper, ParentId)
        {
          Key = Key,
          Name = Name,
          Description = Description,
          Alias = Alias,
          Icon = Icon + (Icon.Contains(" color-") ? string.Empty : " color-black"),
          IsElement = false,
          AllowedAsRoot = true,
          AllowedContentTypes = AllowedContentTypes,
          Thumbnail = "icon-picture",
          Variations = Umbraco.Cms.Core.Models.ContentVariation.Nothing
        };
      }
      else
      {
        // Set values to media type object
        _mediaTypeObject.Name = Name;
        _mediaTypeObject.Description = Description;
        _mediaTypeObject.Alias = Alias;
        _mediaTypeObject.Icon = Icon + (Icon.Contains(" color-") ? string.Empty : " color-black");
        _mediaTypeObject.IsElement = false;
        _mediaTypeObject.AllowedAsRoot = true;
        _mediaTypeObject.AllowedContentTypes = AllowedContentTypes;
        // On creation the parent goes through the constructor; on update it has to be reassigned
        // explicitly.
        _mediaTypeObject.ParentId = ParentId;
        _mediaTypeObject.Thumbnail = "icon-picture";
        _mediaTypeObject.Variations = Umbraco.Cms.Core.Models.ContentVariation.Nothing;
      }

      if (ListView != null)
      {
        _mediaTypeObject.ListView = ListView;
      }

      // A save that the service rejects is a failure too, so IsValid turns false.
      if (Save())
      {
        return true;
      }

      _mediaTypeObject = null;
      return false;
    }
    catch (Exception e)
    {
      // Exceptions from building or saving also clear the entity, so IsValid turns false.
      Serilog.Log.Error("MediaTypeBase => Could not save media type; " + e.Message);
      _mediaTypeObject = null;
      return false;
    }
  }


  /// <summary>
  /// Public so that changes made by the Add methods can be stored after construction; it returns
  /// the service's success flag, or false after logging.
  /// </summary>
  public bool Save()
  {
    if (MediaTypeService == null)
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: Media Type Service is null");
      return false;
    }

    if (_mediaTypeObject == null)
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: Media Type entity is null");
      return false;
    }

    try
    {
      Umbraco.Cms.Core.Attempt<Umbraco.Cms.Core.Services.OperationStatus.ContentTypeOperationStatus> result;
      // A MediaType built above has no identity yet and is created; one fetched from the service
      // has one and is updated.
      if (_mediaTypeObject.HasIdentity)
      {
        // Blocks on the task and acts as the super user; a faulted task surfaces as an exception
        // and is caught below.
        result = MediaTypeService.UpdateAsync(_mediaTypeObject, Constants.Security.SuperUserKey).Result;
        return result.Success;
      }
      else
      {
        result = MediaTypeService.CreateAsync(_mediaTypeObject, Constants.Security.SuperUserKey).Result;
        return result.Success;
      }
    }
    catch (Exception e)
    {
      Serilog.Log.Error("MediaTypeBase => SAVE ERROR: " + e.Message);
      return false;
    }
  }

  /// <summary>
  /// Adds the tab to the in-memory entity only; nothing is stored until Save runs.
  /// </summary>
  public bool AddContentTab(string alias, string name, int sortOrder = 0)
  {
    if (_mediaTypeObject == null)
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: Document Type entity is null");
      return false;
    }
    try
    {
      PropertyGroup propertyGroup = new(new PropertyTypeCollection(true))
      {
        Alias = alias,
        Name = name,
        Type = PropertyGroupType.Tab,
        SortOrder = sortOrder
      };

      _mediaTypeObject?.PropertyGroups.Add(propertyGroup);

      return true;
    }
    catch (Exception e)
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: " + e.Message);
      return false;
    }
  }

  public bool AddPropertyType(PropertyTypeDto dto)
  {
    if (_mediaTypeObject == null)
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: Document Type entity is null");
      return false;
    }
    try
    {
      // Looks up by alias first, then by key. Example: a property "altText" with a different key
      // is found by alias and takes dto.Key; its editor, data type and group are left as they
      // were.
      IPropertyType? existing = _mediaTypeObject.PropertyTypes.FirstOrDefault(p => p.Alias == dto.Alias) ?? _mediaTypeObject.PropertyTypes.FirstOrDefault(p => p.Key == dto.Key) ?? null;
      if (existing != null)
      {
        existing.Key = dto.Key;
        existing.Alias = dto.Alias;
        existing.Name = dto.Name;
        existing.Description = dto.Description;
        existing.Mandatory = dto.Mandatory;
        existing.SortOrder = dto.SortOrder;
        existing.Variations = Umbraco.Cms.Core.Models.ContentVariation.Nothing;
        return true;
      }

      // Without a DataType, the property is defined only by the editor alias and the storage type.
      // Otherwise it is also bound to that data type by key and id. In both cases it goes into the
      // group named by GroupAlias and GroupName.
      if (dto.DataType == null)
      {
        _mediaTypeObject?.AddPropertyType(new PropertyType(ShortStringHelper, dto.PropertyEditorAlias, dto.ValueStorageType)
        {
          Key = dto.Key,
          Alias = dto.Alias,
          Name = dto.Name,
          Description = dto.Description,
          Mandatory = dto.Mandatory,
          SortOrder = dto.SortOrder,
          Variations = Umbraco.Cms.Core.Models.ContentVariation.Nothing
        }, dto.GroupAlias, dto.GroupName);
      }
      else
      {
        _mediaTypeObject?.AddPropertyType(new PropertyType(ShortStringHelper, dto.PropertyEditorAlias, dto.ValueStorageType)
        {
          DataTypeKey = dto.DataType.Key,
          DataTypeId = dto.DataType.Id,
          Key = dto.Key,
          Alias = dto.Alias,
          Name = dto.Name,
          Description = dto.Description,
          Mandatory = dto.Mandatory,
          SortOrder = dto.SortOrder,
          Variations = Umbraco.Cms.Core.Models.ContentVariation.Nothing
        }, dto.GroupAlias, dto.GroupName);
      }

      return true;
    }
    catch (Exception e)
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: " + e.Message);
      return false;
    }
  }

  /// <summary>
  /// Like AddPropertyType, but the property is forced onto the "Umbraco.ImageCropper" editor and
  /// onto the data type the service returns for the name "Image Cropper".
  /// </summary>
  public bool AddImageCropperPropertyType(PropertyTypeDto dto, IDataTypeService dataTypeService)
  {
    if (_mediaTypeObject == null)
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: Document Type entity is null");
      return false;
    }
    if (dataTypeService == null)
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: dataTypeService is null");
      return false;
    }
    try
    {
      // Fetched before the existing-property check, so a missing cropper data type makes updates
      // fail too.
      IDataType? imageCropperDataType = dataTypeService.GetAsync("Image Cropper").GetAwaiter().GetResult();
      if (imageCropperDataType == null)
      {
        Serilog.Log.Error("MediaTypeBase => ERROR: Could not find Image Cropper data type");
        return false;
      }
      IPropertyType? existing = _mediaTypeObject.PropertyTypes.FirstOrDefault(p => p.Alias == dto.Alias) ?? _mediaTypeObject.PropertyTypes.FirstOrDefault(p => p.Key == dto.Key) ?? null;
      if (existing != null)
      {
        existing.Key = dto.Key;
        existing.Alias = dto.Alias;
        existing.Name = dto.Name;
        existing.Description = dto.Description;
        existing.Mandatory = dto.Mandatory;
        existing.SortOrder = dto.SortOrder;
        existing.Variations = Umbraco.Cms.Core.Models.ContentVariation.Nothing;
        // Unlike AddPropertyType, an existing property is rebound to the cropper editor and data
        // type here.
        existing.PropertyEditorAlias = "Umbraco.ImageCropper";
        existing.DataTypeId = imageCropperDataType.Id;
        existing.DataTypeKey = imageCropperDataType.Key;
        return true;
      }

      if (dto.DataType == null)
      {
        _mediaTypeObject?.AddPropertyType(new PropertyType(ShortStringHelper, imageCropperDataType)
        {
          Key = dto.Key,
          Alias = dto.Alias,
          PropertyEditorAlias = "Umbraco.ImageCropper",
          Name = dto.Name,
          Description = dto.Description,
          Mandatory = dto.Mandatory,
          SortOrder = dto.SortOrder,
          Variations = Umbraco.Cms.Core.Models.ContentVariation.Nothing
        }, dto.GroupAlias, dto.GroupName);
      }
      else
      {
        // A DataType given in the DTO overrides the cropper data type's key and id taken from the
        // constructor.
        _mediaTypeObject?.AddPropertyType(new PropertyType(ShortStringHelper, imageCropperDataType)
        {
          DataTypeKey = dto.DataType.Key,
          DataTypeId = dto.DataType.Id,
          Key = dto.Key,
          Alias = dto.Alias,
          PropertyEditorAlias = "Umbraco.ImageCropper",
          Name = dto.Name,
          Description = dto.Description,
          Mandatory = dto.Mandatory,
          SortOrder = dto.SortOrder,
          Variations = Umbraco.Cms.Core.Models.ContentVariation.Nothing
        }, dto.GroupAlias, dto.GroupName);
      }

      return true;
    }
    catch (Exception e)
    {
      Serilog.Log.Error("MediaTypeBase => ERROR: {0}", e.Message);
      return false;
    }
  }
}
