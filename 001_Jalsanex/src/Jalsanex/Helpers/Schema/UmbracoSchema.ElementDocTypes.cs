/*
 * Builds element types and page compositions in code, as extension methods on IContentTypeService.
 * Each method follows the same sequence: fill a DocumentTypeDto with the fixed key, name, alias,
 * icon and folder path, and return false if the resulting DocumentTypeBase is not valid. It then
 * adds one tab, adds each property with a fixed key, editor alias, storage type and group, and
 * finally calls Save. Keys, names and aliases come from Identifiers. Several property aliases here
 * are the ones the block labels in AddBlockListLabels read through {umbValue:alias}. An exception
 * at any step before Save returns false, so Save is skipped.
 */
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Models.Schema;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema
{
    /// <summary>
    /// The element types that blocks, settings and page compositions use. Like their siblings, each
    /// method returns false when the definition is rejected or anything throws.
    /// </summary>
    public static partial class UmbracoSchema
    {
        #region Document Types

        /// <summary>
        /// Builds the Site Access Key element type used by the settings' site access keys block list.
        /// </summary>
        public static bool CreateSiteAccessKeyDocType(this IContentTypeService contentTypeService)
        {
            // Every exception, whether from the builder, a data type lookup or Save, turns into
            // false without being logged or rethrown.
            try
            {
                // Index 0 of Identifiers.SiteAccessKey is the type key, and indexes 1 and 2 become
                // the two property keys below, so every run produces the same keys.
                DocumentTypeBase documentTypeBase = new(new DocumentTypeDto()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.SiteAccessKey[0],
                    Name = Identifiers.SiteAccessKey.Name,
                    Alias = Identifiers.SiteAccessKey.Alias,
                    Description = "Key that gives visitors access to a private site",
                    Icon = "icon-key",
                    IsElement = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Platform"]
                });
                // Nothing is added or saved when the definition is rejected.
                if (documentTypeBase.IsValid == false) return false;

                // Both properties below name content as their GroupAlias, which matches this tab's
                // alias.
                documentTypeBase.AddContentTab("content", "Content");

                // accessKey is Mandatory. It is also the first value in the block label
                // "{umbValue:accessKey} / Exp: {umbValue:expirationDate}".
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.SiteAccessKey[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "accessKey",
                    Name = "Access Key",
                    Description = "Visitors open the site once with this key as the first path segment",
                    SortOrder = 0
                });

                // Stored with ValueStorageType.Date and not Mandatory, so a key can be saved
                // without an expiration date.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.SiteAccessKey[2],
                    PropertyEditorAlias = "Umbraco.DateTime",
                    ValueStorageType = ValueStorageType.Date,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "expirationDate",
                    Name = "Expiration Date",
                    Description = "Empty means the key does not expire",
                    SortOrder = 1
                });

                // Save is the last step, so an exception in either AddPropertyType call means it
                // is never reached.
                documentTypeBase.Save();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the Injectable Code element type read by the page code injection (location,
        /// environment, visitor agreement and the code itself).
        /// </summary>
        public static bool CreateInjectableCodeDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            try
            {
                // Uses keys 0 to 5 of Identifiers.InjectableCode: 0 for the type, then 1 to 5 for
                // blockName, location, environment, requiresVisitorAgreement and code, in that
                // order. Its folder path stops at Entities, one level above the Site Access Key's
                // Platform folder.
                DocumentTypeBase documentTypeBase = new(new DocumentTypeDto()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.InjectableCode[0],
                    Name = Identifiers.InjectableCode.Name,
                    Alias = Identifiers.InjectableCode.Alias,
                    Description = "Code injected into pages",
                    Icon = "icon-binarycode",
                    IsElement = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities"]
                });
                if (documentTypeBase.IsValid == false) return false;

                documentTypeBase.AddContentTab("content", "Content");

                // blockName is the last part of this type's block label, "Injected Code /
                // {umbValue:environment} / {umbValue:blockName}".
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.InjectableCode[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "blockName",
                    Name = "Block Name",
                    Description = "Shown in the block list only",
                    SortOrder = 0
                });

                // This property and the next two pass a whole Identifiers entry to the data type
                // helper. If that lookup throws, the catch returns false and the type is not
                // saved.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.InjectableCode[2],
                    PropertyEditorAlias = "Umbraco.RadioButtonList",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.RadioListCodeLocation),
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "location",
                    Name = "Location",
                    Description = "Where the code is placed in the page",
                    SortOrder = 1
                });

                // Mandatory, and it is the middle part of the block label, so each injected code
                // block shows its environment in the list.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.InjectableCode[3],
                    PropertyEditorAlias = "Umbraco.RadioButtonList",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.RadioListEnvironment),
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "environment",
                    Name = "Environment",
                    Description = "Environment in which the code is injected",
                    SortOrder = 2
                });

                // A true/false value stored as an integer. It uses ToggleDisabled, the same data
                // type the block settings use for Hidden and Cache Block.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.InjectableCode[4],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "requiresVisitorAgreement",
                    Name = "Requires Visitor Agreement",
                    Description = "Only inject the code when the visitor accepted all cookies",
                    SortOrder = 3
                });

                // Stored as Ntext, the storage type this file uses for text areas, block lists and
                // the tree picker.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.InjectableCode[5],
                    PropertyEditorAlias = "Umbraco.TextArea",
                    ValueStorageType = ValueStorageType.Ntext,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "code",
                    Name = "Code",
                    Description = "Markup or script to inject",
                    SortOrder = 4
                });

                documentTypeBase.Save();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the Block Settings element type that every content block carries (hidden, cached,
        /// anchor and static id).
        /// </summary>
        public static bool CreateBlockSettingsDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            try
            {
                // Filed directly under Settings and Jalsanex. Keys 1 to 4 go to jalsanexHidden,
                // jalsanexCacheBlock, jalsanexAnchorText and jalsanexStaticId. BlockLabels has no
                // entry for this key, so AddBlockListLabels never sets a label on blocks of this
                // type.
                DocumentTypeBase documentTypeBase = new(new DocumentTypeDto()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.BlockSettings[0],
                    Name = Identifiers.BlockSettings.Name,
                    Alias = Identifiers.BlockSettings.Alias,
                    Description = "Settings for a content block",
                    Icon = "icon-equalizer",
                    IsElement = true,
                    ContainerPath = ["Settings", "Jalsanex"]
                });
                if (documentTypeBase.IsValid == false) return false;

                // The single tab is settings rather than content, and every property below uses
                // that GroupAlias.
                documentTypeBase.AddContentTab("settings", "Settings");

                // These property aliases carry the jalsanex prefix, unlike the property aliases of
                // the other types in this file.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.BlockSettings[1],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "settings",
                    GroupName = "Settings",
                    Alias = "jalsanexHidden",
                    Name = "Hidden",
                    Description = "Do not show this block",
                    SortOrder = 0
                });

                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.BlockSettings[2],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "settings",
                    GroupName = "Settings",
                    Alias = "jalsanexCacheBlock",
                    Name = "Cache Block",
                    Description = "Cache the rendered block",
                    SortOrder = 1
                });

                // Neither text field is Mandatory, so a block can be saved with no anchor text and
                // no static id.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.BlockSettings[3],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "settings",
                    GroupName = "Settings",
                    Alias = "jalsanexAnchorText",
                    Name = "Anchor Text",
                    Description = "Adds a page anchor before the block",
                    SortOrder = 2
                });

                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.BlockSettings[4],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "settings",
                    GroupName = "Settings",
                    Alias = "jalsanexStaticId",
                    Name = "Static ID",
                    Description = "Fixed element id for the block",
                    SortOrder = 3
                });

                // Save runs only after all four settings have been added.
                documentTypeBase.Save();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the Shared Block Block element type: a content block that shows a shared block
        /// item picked from the settings' shared blocks.
        /// </summary>
        public static bool CreateSharedBlockBlockDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            try
            {
                // Keys 1 and 2 become blockName and sharedBlock. Key 0 is also in BlockLabels,
                // whose "Shared / {umbValue:blockName}" label reads the first property.
                DocumentTypeBase documentTypeBase = new(new DocumentTypeDto()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.SharedBlockBlock[0],
                    Name = Identifiers.SharedBlockBlock.Name,
                    Alias = Identifiers.SharedBlockBlock.Alias,
                    Description = "Shows a shared block",
                    Icon = "icon-shipping",
                    IsElement = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Shared Blocks"]
                });
                if (documentTypeBase.IsValid == false) return false;

                documentTypeBase.AddContentTab("content", "Content");

                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.SharedBlockBlock[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "blockName",
                    Name = "Block Name",
                    Description = "Shown in the block list only",
                    SortOrder = 0
                });

                // The picker's configuration comes from the MntpSharedBlock data type, and its
                // value is stored as Ntext. Mandatory means a block of this type needs a picked
                // item before it can be saved.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.SharedBlockBlock[2],
                    PropertyEditorAlias = "Umbraco.MultiNodeTreePicker",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.MntpSharedBlock),
                    ValueStorageType = ValueStorageType.Ntext,
                    Mandatory = true,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "sharedBlock",
                    Name = "Shared Block",
                    Description = "Shared block to show",
                    SortOrder = 1
                });

                documentTypeBase.Save();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the Page Advanced Settings composition: search indexing, browser caching and the
        /// inherited and isolated injected code the pages read.
        /// </summary>
        public static bool CreatePageAdvancedSettingsDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            try
            {
                // A composition, yet it is built with IsElement true like the element types. It is
                // filed under Compositions and Jalsanex, with an empty description.
                DocumentTypeBase documentTypeBase = new(new DocumentTypeDto()
                {
                    ContentTypeService = contentTypeService,
                    ContainerPath = ["Compositions", "Jalsanex"],
                    Key = Identifiers.PageAdvancedSettings[0],
                    Name = Identifiers.PageAdvancedSettings.Name,
                    Alias = Identifiers.PageAdvancedSettings.Alias,
                    Description = "",
                    Icon = "icon-equalizer",
                    IsElement = true
                });
                if (documentTypeBase.IsValid == false) return false;

                // The tab alias advancedSettings is the prefix of both group aliases below;
                // Umbraco reads a tab/group alias as a group inside that tab.
                documentTypeBase.AddContentTab("advancedSettings", "Advanced", 13);

                // Both toggles in the behavior group use ToggleEnabled, unlike the ToggleDisabled
                // toggles of the element types above.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.PageAdvancedSettings[1],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleEnabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "advancedSettings/behavior",
                    GroupName = "Behavior",
                    Alias = "allowSearchIndexing",
                    Name = "Allow Search Indexing",
                    Description = "List the page in the XML site map",
                    SortOrder = 0
                });

                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.PageAdvancedSettings[2],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleEnabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "advancedSettings/behavior",
                    GroupName = "Behavior",
                    Alias = "allowBrowserCache",
                    Name = "Allow Browser Cache",
                    Description = "When off, the page is sent with no-cache headers",
                    SortOrder = 1
                });

                // Both code injection lists share the BlockListInjectedCode data type, so they
                // have the same configuration and differ only in key, alias and description.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.PageAdvancedSettings[3],
                    PropertyEditorAlias = "Umbraco.BlockList",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.BlockListInjectedCode),
                    ValueStorageType = ValueStorageType.Ntext,
                    GroupAlias = "advancedSettings/codeInjection",
                    GroupName = "Code Injection",
                    Alias = "inheritedInjectedCode",
                    Name = "Inherited Injected Code",
                    Description = "Injected into this page and the pages below it",
                    SortOrder = 2
                });

                // Sort orders run from 0 to 3 across both groups of the tab, which makes this the
                // last property.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.PageAdvancedSettings[4],
                    PropertyEditorAlias = "Umbraco.BlockList",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.BlockListInjectedCode),
                    ValueStorageType = ValueStorageType.Ntext,
                    GroupAlias = "advancedSettings/codeInjection",
                    GroupName = "Code Injection",
                    Alias = "isolatedInjectedCode",
                    Name = "Isolated Injected Code",
                    Description = "Injected into this page only",
                    SortOrder = 3
                });

                documentTypeBase.Save();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the Page Properties composition with the page's meta title and description.
        /// </summary>
        public static bool CreatePagePropertiesDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            try
            {
                // The only type in this file marked VaryByCulture. Each of its properties also
                // sets VaryByCulture, because in Umbraco a property can vary by culture only when
                // its content type does.
                DocumentTypeBase documentTypeBase = new(new DocumentTypeDto()
                {
                    ContentTypeService = contentTypeService,
                    ContainerPath = ["Compositions", "Jalsanex"],
                    Key = Identifiers.PageProperties[0],
                    Name = Identifiers.PageProperties.Name,
                    Alias = Identifiers.PageProperties.Alias,
                    Description = "",
                    Icon = "icon-document",
                    IsElement = true,
                    VaryByCulture = true
                });
                if (documentTypeBase.IsValid == false) return false;

                documentTypeBase.AddContentTab("pageProperties", "Page", 11);

                // Uses the Constants.PropertyEditors.Aliases constants where the other methods
                // write the editor alias as a string. These constants hold the same
                // Umbraco.TextBox and Umbraco.TextArea aliases.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.PageProperties[1],
                    PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                    ValueStorageType = ValueStorageType.Nvarchar,
                    VaryByCulture = true,
                    GroupAlias = "pageProperties/metadata",
                    GroupName = "Metadata",
                    Alias = "metaTitle",
                    Name = "Meta Title",
                    Description = "When not set the page name is used",
                    SortOrder = 0
                });

                // metaDescription is a text area stored as Ntext, while metaTitle above is a text
                // box stored as Nvarchar.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.PageProperties[2],
                    PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextArea,
                    ValueStorageType = ValueStorageType.Ntext,
                    VaryByCulture = true,
                    GroupAlias = "pageProperties/metadata",
                    GroupName = "Metadata",
                    Alias = "metaDescription",
                    Name = "Meta Description",
                    Description = "Summary of the page for search engines",
                    SortOrder = 1
                });

                // Save runs only after both culture-varying properties have been added.
                documentTypeBase.Save();
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
