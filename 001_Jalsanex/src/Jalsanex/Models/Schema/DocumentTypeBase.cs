/*
 * Creates or updates an Umbraco document type from a DocumentTypeDto and saves it, all during
 * construction. The DTO constructor copies every setting and then runs CreateOrUpdate. That step
 * validates, resolves or creates the container folder, matches an existing type by key, applies
 * the settings and saves through the content type service. IsValid then reports whether an entity
 * is held. AddContentTab and AddPropertyType change that held entity in memory only, so Save must
 * be called after them to persist the changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;
using Jalsanex.Helpers.Schema.Helpers;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;
using Umbraco.Extensions;

namespace Jalsanex.Models.Schema
{
    public class DocumentTypeBase
    {
        /// <summary>
        /// The entity being built. It is cleared at the start of CreateOrUpdate and on any
        /// exception there, so IsValid is false after a failed validation, a failed container
        /// creation or a throwing step.
        /// </summary>
        private IContentType? _documentTypeObject;

        /// <summary>
        /// A new helper with default configuration per instance, handed to every ContentType and
        /// PropertyType this class constructs.
        /// </summary>
        public IShortStringHelper ShortStringHelper { get; } = new DefaultShortStringHelper(new DefaultShortStringHelperConfig());
        public Guid Key { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Alias { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
        /// <summary>
        /// Used as the parent only when no container path resolves; a found or created container's
        /// Id replaces it.
        /// </summary>
        public int ParentId { get; set; } = -1;
        /// <summary>
        /// The DTO constructor assigns the DTO's own list here, so both objects share one list
        /// rather than a copy.
        /// </summary>
        public List<string> ContainerPath { get; } = new();

        /// <summary>
        /// Leaves ContentTypeService null and creates nothing. The Add methods need
        /// DocumentTypeObject assigned first, and Save will log and return false.
        /// </summary>
        public DocumentTypeBase()
        {

        }

        public IContentTypeService? ContentTypeService { get; }
        public bool IsElement { get; set; }
        public bool AllowedAsRoot { get; set; }
        public bool VaryByCulture { get; set; }
        public bool EnableListView { get; set; }
        public List<ITemplate>? AllowedTemplates { get; set; }
        public List<ContentTypeSort>? AllowedContentTypes { get; set; }

        public bool IsValid => _documentTypeObject is not null;

        public IContentType? DocumentTypeObject
        {
            get { return _documentTypeObject; }
            set { _documentTypeObject = value; }
        }

        /// <summary>
        /// All persistence happens here. The bool from CreateOrUpdate is discarded, so callers must
        /// check IsValid to learn the outcome.
        /// </summary>
        public DocumentTypeBase(DocumentTypeDto dto) : this()
        {
            ContentTypeService = dto.ContentTypeService;
            ContainerPath = dto.ContainerPath;
            Key = dto.Key;
            Name = dto.Name;
            Description = dto.Description;
            Alias = dto.Alias;
            Icon = dto.Icon;
            ParentId = dto.ParentId;
            IsElement = dto.IsElement;
            AllowedAsRoot = dto.AllowedAsRoot;
            AllowedTemplates = dto.AllowedTemplates;
            AllowedContentTypes = dto.AllowedContentTypes;
            VaryByCulture = dto.VaryByCulture;
            EnableListView = dto.EnableListView;
            CreateOrUpdate();
        }

        /// <summary>
        /// Name, Alias and Icon are required; Description may be empty. Only the first missing
        /// value is logged.
        /// </summary>
        private bool PassesValidation()
        {
            if (string.IsNullOrEmpty(Name))
            {
                Log.Error("DocumentTypeBase => ERROR: Name is empty");
                return false;
            }

            if (string.IsNullOrEmpty(Alias))
            {
                Log.Error("DocumentTypeBase => ERROR: Alias is empty");
                return false;
            }

            if (string.IsNullOrEmpty(Icon))
            {
                Log.Error("DocumentTypeBase => ERROR: Icon is empty");
                return false;
            }

            return true;
        }

        private bool CreateOrUpdate()
        {
            _documentTypeObject = null;

            if (!PassesValidation())
            {
                return false;
            }

            EntityContainer? container = null;

            // Looks the path up first and creates it only if absent. With a null service both
            // comparisons see null rather than false, so both steps are skipped and container
            // stays null.
            if (ContainerPath.Count > 0)
            {
                if (ContentTypeService?.TryContainerExists(ContainerPath.ToArray(), out container) == false)
                {
                    if (ContentTypeService?.TryCreateContainer(ContainerPath.ToArray(),  out container) == false)
                    {
                        Log.Error($"DocumentTypeBase => Could not create destination container \"{string.Join<string>('/', ContainerPath)}\"");
                        return false;
                    }
                }
            }

            if (container is not null)
            {
                ParentId = container.Id;
            }

            // An existing type with this Alias but a different Key is deleted, so the Key decides
            // identity. The lookup by Key then finds the type to update, even if it is stored
            // under another alias, and that type is renamed to Alias below.
            _documentTypeObject = ContentTypeService?.Get(Alias);

            if (_documentTypeObject is not null
                && _documentTypeObject.Key != Key)
            {
                ContentTypeService?.Delete(_documentTypeObject);
            }

            _documentTypeObject = ContentTypeService?.Get(Key);

            try
            {
                if (_documentTypeObject == null)
                {
                    // The icon gets " color-black" appended unless it already contains " color-"
                    // with the leading space. For example, "icon-document" becomes "icon-document
                    // color-black", while "icon-doc color-red" is kept as it is.
                    _documentTypeObject = new ContentType(ShortStringHelper, ParentId)
                    {
                        Key = Key,
                        Name = Name,
                        Description = Description,
                        Alias = Alias,
                        Icon = $"{Icon}{(Icon.Contains(" color-") ? string.Empty : " color-black")}",
                        IsElement = IsElement,
                        ListView = EnableListView
                            ? Constants.DataTypes.Guids.ListViewContentGuid
                            : null,
                        AllowedAsRoot = AllowedAsRoot,
                        AllowedTemplates = AllowedTemplates,
                        AllowedContentTypes = AllowedContentTypes,
                        Variations = VaryByCulture
                            ? ContentVariation.Culture
                            : ContentVariation.Nothing
                    };
                }
                else
                {
                    // Every setting is overwritten, including ParentId, so a changed container
                    // path moves an existing type.
                    _documentTypeObject.ParentId = ParentId;
                    _documentTypeObject.Name = Name;
                    _documentTypeObject.Description = Description;
                    _documentTypeObject.Alias = Alias;
                    _documentTypeObject.Icon = $"{Icon}{(Icon.Contains(" color-") ? string.Empty : " color-black")}";
                    _documentTypeObject.IsElement = IsElement;
                    _documentTypeObject.AllowedAsRoot = AllowedAsRoot;
                    _documentTypeObject.ListView = EnableListView
                        ? Constants.DataTypes.Guids.ListViewContentGuid
                        : null;
                    _documentTypeObject.AllowedTemplates = AllowedTemplates;
                    _documentTypeObject.AllowedContentTypes = AllowedContentTypes;
                    _documentTypeObject.Variations = VaryByCulture
                        ? ContentVariation.Culture
                        : ContentVariation.Nothing;
                }

                // Save's result is not checked, so this path returns true even when the service
                // rejects the save.
                Save();

                return true;
            }
            catch (Exception e)
            {
                Log.Error($"DocumentTypeBase => Could not save document type; {e.Message}");
                _documentTypeObject = null;
                return false;
            }
        }

        public bool Save()
        {
            if (ContentTypeService is null)
            {
                Log.Error("DocumentTypeBase => ERROR: Content type Service is null");
                return false;
            }

            if (_documentTypeObject is null)
            {
                Log.Error("DocumentTypeBase => ERROR: Document Type entity is null");
                return false;
            }

            try
            {
                // HasIdentity chooses between updating a stored entity and creating a new one,
                // both as the super user. The async call is blocked on with Result. Only Success
                // is returned; failure details in the attempt are dropped.
                var attempt = _documentTypeObject.HasIdentity
                    ? ContentTypeService.UpdateAsync(_documentTypeObject, Constants.Security.SuperUserKey).Result
                    : ContentTypeService.CreateAsync(_documentTypeObject, Constants.Security.SuperUserKey).Result;

                return attempt.Success;
            }
            catch (Exception e)
            {
                Log.Error($"DocumentTypeBase => SAVE ERROR: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Adds a tab group in memory with no check for an existing alias. Call Save afterwards to
        /// persist it.
        /// </summary>
        public bool AddContentTab(string alias, string name, int sortOrder = 0)
        {
            if (_documentTypeObject is null)
            {
                Log.Error("DocumentTypeBase => ERROR: Document Type entity is null");
                return false;
            }

            try
            {
                // The new group starts with an empty property collection that supports publishing.
                var content = new PropertyGroup(new PropertyTypeCollection(supportsPublishing: true))
                {
                    Alias = alias,
                    Name = name,
                    Type = PropertyGroupType.Tab,
                    SortOrder = sortOrder
                };

                _documentTypeObject?.PropertyGroups.Add(content);
                return true;
            }
            catch (Exception e)
            {
                Log.Error($"DocumentTypeBase => ERROR: {e.Message}");
                return false;
            }
        }

        public bool AddPropertyType(PropertyTypeDto dto)
        {
            if (_documentTypeObject is null)
            {
                Log.Error("DocumentTypeBase => ERROR: Document Type entity is null");
                return false;
            }

            try
            {
                // Matches by alias or by key; a key match under a different alias is removed by its
                // own alias.
                var existingByKey = _documentTypeObject.PropertyTypes.FirstOrDefault(p => p.Key == dto.Key);
                if ((_documentTypeObject.PropertyTypes.FirstOrDefault(p => p.Alias == dto.Alias)
                    ?? existingByKey) is not null)
                {
                    _documentTypeObject.RemovePropertyType(dto.Alias);
                    if (existingByKey is not null)
                    {
                        _documentTypeObject.RemovePropertyType(existingByKey.Alias);
                    }
                }

                // Without a DataType the property is defined only by editor alias and storage
                // type. Otherwise it is also linked to the data type by both key and id.
                // GroupAlias and GroupName choose the group the property is placed in.
                if (dto.DataType is null)
                {
                    _documentTypeObject?.AddPropertyType(new PropertyType(ShortStringHelper, dto.PropertyEditorAlias, dto.ValueStorageType)
                    {
                        Key = dto.Key,
                        Alias = dto.Alias,
                        Name = dto.Name,
                        Description = dto.Description,
                        Mandatory = dto.Mandatory,
                        SortOrder = dto.SortOrder,
                        Variations = dto.VaryByCulture
                            ? ContentVariation.Culture
                            : ContentVariation.Nothing,
                        MandatoryMessage = string.Empty,
                        ValidationRegExpMessage = string.Empty
                    }, dto.GroupAlias, dto.GroupName);
                }
                else
                {
                    // Apart from the two data type links, these settings match the branch above.
                    // In both branches the mandatory and regex messages are set to empty strings.
                    _documentTypeObject?.AddPropertyType(new PropertyType(ShortStringHelper, dto.PropertyEditorAlias, dto.ValueStorageType)
                    {
                        DataTypeKey = dto.DataType.Key,
                        DataTypeId = dto.DataType.Id,
                        Key = dto.Key,
                        Alias = dto.Alias,
                        Name = dto.Name,
                        Description = dto.Description,
                        Mandatory = dto.Mandatory,
                        SortOrder = dto.SortOrder,
                        Variations = dto.VaryByCulture
                            ? ContentVariation.Culture
                            : ContentVariation.Nothing,
                        MandatoryMessage = string.Empty,
                        ValidationRegExpMessage = string.Empty
                    }, dto.GroupAlias, dto.GroupName);
                }

                // The property exists only in memory until Save is called.
                return true;
            }
            catch (Exception e)
            {
                Log.Error($"DocumentTypeBase => ERROR: {e.Message}");
                return false;
            }
        }
    }

    /// <summary>
    /// Input for the DocumentTypeBase constructor, including the service it saves through. If Key
    /// is left at its default, each run gets a fresh Guid. A type already stored under the same
    /// Alias is then deleted and recreated instead of updated.
    /// </summary>
    public sealed class DocumentTypeDto
    {
        public Guid Key { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Alias { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
        public int ParentId { get; set; } = -1;
        public List<string> ContainerPath { get; set; } = new();

        public bool IsElement { get; set; }
        public bool AllowedAsRoot { get; set; }
        public bool VaryByCulture { get; set; }
        public bool EnableListView { get; set; }
        public List<ITemplate>? AllowedTemplates { get; set; }
        public List<ContentTypeSort>? AllowedContentTypes { get; set; }
        public IContentTypeService? ContentTypeService { get; set; }
    }
}
