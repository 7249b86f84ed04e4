/*
 * Describes one property for DocumentTypeBase.AddPropertyType, which replaces any existing
 * property matching its Alias or Key.
 */
using System;
using Umbraco.Cms.Core.Models;

namespace Jalsanex.Models.Schema
{
    public sealed class PropertyTypeDto
    {
        public Guid Key { get; set; } = Guid.NewGuid();
        public string Alias { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string GroupAlias { get; set; } = string.Empty;
        public string GroupName { get; set; } = string.Empty;
        public string PropertyEditorAlias { get; set; }= string.Empty;
        public ValueStorageType ValueStorageType { get; set; } = ValueStorageType.Nvarchar;

        /// <summary>
        /// When null, the property is built from PropertyEditorAlias and ValueStorageType alone.
        /// </summary>
        public IDataType? DataType { get; set; }
        public bool Mandatory { get; set; }
        public int SortOrder { get; set; }
        public bool VaryByCulture { get; set; }
    }
}
