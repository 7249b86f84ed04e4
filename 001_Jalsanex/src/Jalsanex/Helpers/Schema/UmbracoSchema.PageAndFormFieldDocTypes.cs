/*
 * Builds a set of Umbraco document types as extension methods on IContentTypeService: one
 * culture-varying social sharing composition, three page types (XML site map, page not found,
 * home) and three form element types. Each method fills a DocumentTypeDto with key, name, alias,
 * folder path and flags, and wraps it in a DocumentTypeBase. If IsValid is false it stops and
 * returns false; otherwise it adds tabs and property types and calls Save. The page types then set
 * a default template on DocumentTypeObject and create it through CreateAsync as the super user,
 * returning that call's Success flag. Call order matters, because compositions and allowed child
 * types are looked up by identifier and are skipped or left with an empty key when they don't
 * exist yet.
 */
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Models.Schema;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema
{
    public static partial class UmbracoSchema
    {
        #region Document Types
        /// <summary>
        /// Create the Page OpenGraph Document Type
        /// </summary>
        public static bool CreatePageSocialSharingDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // Assigned on every path that reaches the final return; the invalid-type branch
            // bypasses it and returns false directly.
            bool result;
            // Any exception from building the DTO, looking up data types, adding properties or
            // saving is swallowed below and reported only as false, so callers cannot tell which
            // step failed.
            try
            {
                // This is an element type (IsElement) with culture variation, kept in the
                // Compositions/Jalsanex folder so the page types below can compose it. Its Key is
                // element 0 of the identifier set, and each property takes the next element, 1 to
                // 4.
                var jalsanexDocType = new DocumentTypeDto()
                {
                    ContentTypeService = contentTypeService,
                    ContainerPath = ["Compositions", "Jalsanex"],
                    Key = Identifiers.PageSocialSharing[0],
                    Name = Identifiers.PageSocialSharing.Name,
                    Alias = Identifiers.PageSocialSharing.Alias,
                    Description = "",
                    Icon = "icon-share",
                    IsElement = true,
                    VaryByCulture = true
                };

                // The steps below use DocumentTypeBase in a fixed order: check IsValid, add tabs
                // and properties, then call Save.
                var docType = new DocumentTypeBase(jalsanexDocType);

                // When the wrapper reports invalid, no tab or property is added and Save is never
                // called.
                if (docType.IsValid == false)
                {
                    return false;
                }
                else
                {
                    // The tab is added before the properties that refer to it through their
                    // GroupAlias.
                    docType.AddContentTab("socialSharing", "Social Sharing", 12);
                    // GroupAlias uses the tab/group form, so these four properties sit in an
                    // OpenGraph Metadata group inside the socialSharing tab. SortOrder counts from
                    // 0 within that group, giving the order title, description, type, image.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.PageSocialSharing[1],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        VaryByCulture = true,
                        GroupAlias = "socialSharing/opengraphMetadata",
                        GroupName = "OpenGraph Metadata",
                        Alias = "ogPageTitle",
                        Name = "Page Title",
                        Description = "When not set the page meta title is used; this overrides that value",
                        SortOrder = 0
                    });
                    // The TextArea editor is paired with Ntext storage, unlike the Nvarchar used
                    // for the single-line TextBox title above.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.PageSocialSharing[2],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextArea,
                        ValueStorageType = ValueStorageType.Ntext,
                        VaryByCulture = true,
                        GroupAlias = "socialSharing/opengraphMetadata",
                        GroupName = "OpenGraph Metadata",
                        Alias = "ogDescription",
                        Name = "Description",
                        Description = "When not set the page meta description is used; this overrides that value",
                        SortOrder = 1
                    });
                    // The dropdown's options come from the data type found for
                    // Identifiers.DropdownWebPageType. The TextBox and TextArea properties above
                    // pass no DataType at all.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.PageSocialSharing[3],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.DropDownListFlexible,
                        DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.DropdownWebPageType),
                        ValueStorageType = ValueStorageType.Nvarchar,
                        VaryByCulture = true,
                        GroupAlias = "socialSharing/opengraphMetadata",
                        GroupName = "OpenGraph Metadata",
                        Alias = "ogPageType",
                        Name = "Page Type",
                        Description = "The type of content on the current page",
                        SortOrder = 2,
                    });
                    // The MediaPicker3 selection is stored as text, hence Ntext. The picker's
                    // configuration comes from the data type found for
                    // Identifiers.MediaPickerSocialSharing.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.PageSocialSharing[4],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.MediaPicker3,
                        DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.MediaPickerSocialSharing),
                        ValueStorageType = ValueStorageType.Ntext,
                        VaryByCulture = true,
                        GroupAlias = "socialSharing/opengraphMetadata",
                        GroupName = "OpenGraph Metadata",
                        Alias = "ogShareImage",
                        Name = "Share Image",
                        Description = "Used as a thumbnail for preview or cards when the page is shared on social networks",
                        SortOrder = 3,
                    });
                    // Save is the last step for this element type. Unlike the page-type methods,
                    // no default template, compositions or CreateAsync call follow it.
                    docType.Save();

                    // True here only means no exception was thrown along the way; Save's own
                    // outcome is not inspected.
                    result = true;
                }
            }
            catch
            {
                // This is reached for any exception in the try block, including one raised by Save
                // or by a data type lookup.
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Create the Xml Site Map Document Type
        /// </summary>
        public static bool CreateXmlSiteMapPageDocType(this IContentTypeService contentTypeService, ITemplateService templateService)
        {
            // Stays false unless CreateAsync reports success; every other branch below sets it to
            // false.
            bool result;
            try
            {
                // Blocks on the async template lookup by alias. A missing template gives null, and
                // the method returns false without building anything. If the task faults, Result
                // throws, and the catch below turns that into false.
                ITemplate? xmlSiteMapTemplate = templateService.GetAsync(Identifiers.XmlSiteMapPageTemplate.Alias).Result;

                if (xmlSiteMapTemplate != null)
                {
                    // This is a page type, not an element, placed in the Pages folder. The site
                    // map template is its only allowed template, and the type has no tabs or
                    // properties of its own.
                    var jalsanexDocType = new DocumentTypeDto()
                    {
                        ContentTypeService = contentTypeService,
                        ContainerPath = ["Pages"],
                        Key = Identifiers.XmlSiteMap[0],
                        Name = Identifiers.XmlSiteMap.Name,
                        Alias = Identifiers.XmlSiteMap.Alias,
                        Description = "",
                        Icon = "icon-code",
                        IsElement = false,
                        AllowedTemplates = [xmlSiteMapTemplate],
                    };

                    var docType = new DocumentTypeBase(jalsanexDocType);

                    // An invalid wrapper skips Save, the template step and creation.
                    if (docType.IsValid == false)
                    {
                        result = false;
                    }
                    else
                    {
                        // Save runs before DocumentTypeObject is read. The default template and
                        // CreateAsync are applied only after it.
                        docType.Save();
                        // The null-conditional skips setting the template when DocumentTypeObject
                        // is null; that case then returns false just below.
                        docType.DocumentTypeObject?.SetDefaultTemplate(xmlSiteMapTemplate);
                        if (docType.DocumentTypeObject != null)
                        {
                            // CreateAsync runs as Constants.Security.SuperUserKey and blocks on
                            // Result. Its Success flag becomes the return value, so a creation the
                            // service rejects returns false without any exception.
                            result = contentTypeService.CreateAsync(docType.DocumentTypeObject, Constants.Security.SuperUserKey).Result.Success;
                        }
                        else
                        {
                            // No document type object is available after Save, so nothing is
                            // created.
                            result = false;
                        }
                    }
                }
                else
                {
                    // No template was found under Identifiers.XmlSiteMapPageTemplate.Alias.
                    result = false;
                }
            }
            catch
            {
                // A faulted lookup, a failed Save or a failed CreateAsync task all end here.
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Create the Page Not Found Document Type
        /// </summary>
        public static bool CreatePageNotFoundDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService, ITemplateService templateService)
        {
            bool result;
            try
            {
                // Looks up the shared page template, the same one the home page uses. Without it
                // the method returns false and builds nothing.
                ITemplate? jalsanexPageTemplate = templateService.GetAsync(Identifiers.JalsanexPageTemplate.Alias).Result;

                if (jalsanexPageTemplate != null)
                {
                    // This page type lives in the Pages folder, with the shared page template as
                    // its only allowed template.
                    var jalsanexDocType = new DocumentTypeDto()
                    {
                        ContentTypeService = contentTypeService,
                        ContainerPath = ["Pages"],
                        Key = Identifiers.PageNotFound[0],
                        Name = Identifiers.PageNotFound.Name,
                        Alias = Identifiers.PageNotFound.Alias,
                        Description = "",
                        Icon = "icon-alert",
                        IsElement = false,
                        AllowedTemplates = [jalsanexPageTemplate],
                    };

                    var docType = new DocumentTypeBase(jalsanexDocType);

                    // Validation happens before any tab, property or template work.
                    if (docType.IsValid == false)
                    {
                        result = false;
                    }
                    else
                    {
                        // A single Content tab holds the one block list property added next.
                        docType.AddContentTab("content", "Content");
                        // Block list content is kept in Ntext storage, and the blocks editors may
                        // add come from the data type found for
                        // Identifiers.BlockListContentBlocks. Unlike the social sharing
                        // properties, no VaryByCulture is set here.
                        docType.AddPropertyType(new PropertyTypeDto()
                        {
                            Key = Identifiers.PageNotFound[1],
                            PropertyEditorAlias = Constants.PropertyEditors.Aliases.BlockList,
                            DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.BlockListContentBlocks),
                            ValueStorageType = ValueStorageType.Ntext,
                            GroupAlias = "content",
                            GroupName = "Content",
                            Alias = "blockContent",
                            Name = "Block Content",
                            Description = "",
                            SortOrder = 0,
                        });
                        // Save runs before the default template and compositions are applied to
                        // DocumentTypeObject.
                        docType.Save();

                        // If there is no object to configure, creation is skipped and false is
                        // returned.
                        if (docType.DocumentTypeObject != null)
                        {
                            // The template that was confirmed non-null above is set as the
                            // default.
                            docType.DocumentTypeObject.SetDefaultTemplate(jalsanexPageTemplate);

                            // These are the keys of three composition types. Index 0 of each
                            // identifier set is the type key, matching how Key is set in each DTO
                            // in this file. Their properties are merged into this page type
                            // through AddContentType.
                            Guid[] compositions = [
                                Identifiers.PageProperties[0],
                                Identifiers.PageSocialSharing[0],
                                Identifiers.PageAdvancedSettings[0]
                            ];

                            // Each composition key is looked up in turn. One that doesn't exist
                            // yet is skipped silently, so running this before
                            // CreatePageSocialSharingDocType yields a page type without the
                            // OpenGraph fields that can still return true.
                            foreach (Guid item in compositions)
                            {
                                // Lookup is by Guid key, so a composition is found regardless of
                                // its alias or folder.
                                IContentType? docTypeItem = contentTypeService.Get(item);
                                if (docTypeItem != null)
                                    docType.DocumentTypeObject.AddContentType(docTypeItem);
                            }

                            // Success of the creation, run as the super user, decides the result.
                            // The compositions added in the loop above are included in what is
                            // created.
                            result = contentTypeService.CreateAsync(docType.DocumentTypeObject, Constants.Security.SuperUserKey).Result.Success;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    // The shared page template was not found by alias.
                    result = false;
                }
            }
            catch
            {
                // Any exception, including one thrown by Result on a faulted task, ends here as
                // false.
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Create the Home Page Document Type
        /// </summary>
        public static bool CreateHomePageDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService, ITemplateService templateService)
        {
            bool result;
            try
            {
                // Uses the same shared page template as the page-not-found type; without it the
                // method returns false.
                ITemplate? jalsanexPageTemplate = templateService.GetAsync(Identifiers.JalsanexPageTemplate.Alias).Result;

                if (jalsanexPageTemplate != null)
                {
                    // AllowedAsRoot lets content of this type sit at the root of the content tree.
                    // AllowedContentTypes lists the three types editors may create beneath it,
                    // with sort orders 0, 1 and 2.
                    var jalsanexDocType = new DocumentTypeDto()
                    {
                        ContentTypeService = contentTypeService,
                        ContainerPath = ["Pages"],
                        Key = Identifiers.HomePage[0],
                        Name = Identifiers.HomePage.Name,
                        Alias = Identifiers.HomePage.Alias,
                        Description = "",
                        Icon = "icon-home",
                        IsElement = false,
                        AllowedAsRoot = true,
                        AllowedTemplates = [jalsanexPageTemplate],
                        AllowedContentTypes = [
                            new ContentTypeSort()
                            {
                                // Each child entry's Key is resolved from the document type that
                                // already exists. If that type isn't found, Key falls back to
                                // Guid.Empty while Alias is still set. These lookups run while the
                                // DTO is built, before IsValid is checked, so the Settings,
                                // page-not-found and site map types should be created before this
                                // method.
                                Alias = Identifiers.Settings.Alias,
                                SortOrder = 0,
                                Key = contentTypeService.GetDocumentType(Identifiers.Settings)?.Key ?? Guid.Empty,
                            },
                            new ContentTypeSort()
                            {
                                Alias = Identifiers.PageNotFound.Alias,
                                SortOrder = 1,
                                Key = contentTypeService.GetDocumentType(Identifiers.PageNotFound)?.Key ?? Guid.Empty,
                            },
                            new ContentTypeSort()
                            {
                                Alias = Identifiers.XmlSiteMap.Alias,
                                SortOrder = 2,
                                Key = contentTypeService.GetDocumentType(Identifiers.XmlSiteMap)?.Key ?? Guid.Empty,
                            },

                        ],
                    };

                    // The wrapper is built from the DTO after all three child lookups have already
                    // run.
                    var docType = new DocumentTypeBase(jalsanexDocType);

                    // An invalid wrapper returns false even though the child-type lookups above
                    // have already been made.
                    if (docType.IsValid == false)
                    {
                        result = false;
                    }
                    else
                    {
                        // Same single Content tab and block list property as the page-not-found
                        // type, using its own key from HomePage[1].
                        docType.AddContentTab("content", "Content");
                        // The block list data type comes from Identifiers.BlockListContentBlocks,
                        // shared with the page-not-found type. Both types therefore offer the same
                        // set of blocks.
                        docType.AddPropertyType(new PropertyTypeDto()
                        {
                            Key = Identifiers.HomePage[1],
                            PropertyEditorAlias = Constants.PropertyEditors.Aliases.BlockList,
                            DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.BlockListContentBlocks),
                            ValueStorageType = ValueStorageType.Ntext,
                            GroupAlias = "content",
                            GroupName = "Content",
                            Alias = "blockContent",
                            Name = "Block Content",
                            Description = "",
                            SortOrder = 0,
                        });
                        // Save comes before the template and compositions, in the same order as
                        // the page-not-found method.
                        docType.Save();

                        // A null object after Save means nothing can be configured or created, so
                        // the result is false.
                        if (docType.DocumentTypeObject != null)
                        {
                            // The shared page template is set as the default for this type.
                            docType.DocumentTypeObject.SetDefaultTemplate(jalsanexPageTemplate);

                            // These are the same three compositions as the page-not-found type, so
                            // both page types share the page properties, social sharing and
                            // advanced settings fields.
                            Guid[] compositions = [
                                Identifiers.PageProperties[0],
                                Identifiers.PageSocialSharing[0],
                                Identifiers.PageAdvancedSettings[0]
                            ];

                            // Compositions that can't be found by key are skipped without error,
                            // so the type is still created without them.
                            foreach (Guid item in compositions)
                            {
                                IContentType? docTypeItem = contentTypeService.Get(item);
                                if (docTypeItem != null)
                                    docType.DocumentTypeObject.AddContentType(docTypeItem);
                            }

                            // The return value is the Success flag of CreateAsync, run as the
                            // super user.
                            result = contentTypeService.CreateAsync(docType.DocumentTypeObject, Constants.Security.SuperUserKey).Result.Success;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    // The shared page template was not found, so nothing was built.
                    result = false;
                }
            }
            catch
            {
                // Exceptions, including faulted async calls surfaced through Result, become false
                // here.
                result = false;
            }
            return result;
        }
        #endregion

        #region Form Element Document Types
        /// <summary>
        /// Create the Form Select Item Document Type
        /// </summary>
        public static bool CreateSelectItemDocType(this IContentTypeService contentTypeService)
        {
            // Set only on the paths that reach the end of the try or enter the catch; an invalid
            // type returns false directly.
            bool result;
            try
            {
                // An element type in the Settings/Jalsanex/Entities/Forms folder, like the other
                // form types. No culture variation is set and no data type lookups are needed.
                var jalsanexDocType = new DocumentTypeDto()
                {
                    ContentTypeService = contentTypeService,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Forms"],
                    Key = Identifiers.FormSelectItem[0],
                    Name = Identifiers.FormSelectItem.Name,
                    Alias = Identifiers.FormSelectItem.Alias,
                    Description = "Select menu item",
                    Icon = "icon-circle-dotted-active",
                    IsElement = true
                };

                var docType = new DocumentTypeBase(jalsanexDocType);

                // An invalid wrapper skips the tab, both properties and Save.
                if (docType.IsValid == false)
                {
                    return false;
                }
                else
                {
                    // Both properties go into this one tab, through GroupAlias selectItem.
                    docType.AddContentTab("selectItem", "Select Item");
                    // Keys 1 and 2 of the identifier set go to the value and display text
                    // properties, in that order.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormSelectItem[1],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        GroupAlias = "selectItem",
                        GroupName = "Select Item",
                        Alias = "value",
                        Name = "Value",
                        Description = "Value for the selection (not shown to users)",
                        SortOrder = 0
                    });
                    // Neither property is Mandatory, so an item can be saved with either field
                    // empty.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormSelectItem[2],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        GroupAlias = "selectItem",
                        GroupName = "Select Item",
                        Alias = "displayText",
                        Name = "Display Text",
                        Description = "Text displayed in the menu for this selection",
                        SortOrder = 1,
                    });
                    // Save is the final step; element types here are not passed to CreateAsync.
                    docType.Save();

                    // True reflects only that no exception occurred.
                    result = true;
                }
            }
            catch
            {
                // Any exception raised while building or saving the type is reported as false.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Create the Form Checkbox Field Document Type
        /// </summary>
        public static bool CreateFormCheckboxFieldDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            bool result;
            try
            {
                // Form element type in the shared forms folder, with keys 1 to 8 of its identifier
                // set used by the eight properties in order.
                var jalsanexDocType = new DocumentTypeDto()
                {
                    ContentTypeService = contentTypeService,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Forms"],
                    Key = Identifiers.FormCheckBoxField[0],
                    Name = Identifiers.FormCheckBoxField.Name,
                    Alias = Identifiers.FormCheckBoxField.Alias,
                    Description = "Form checkbox field",
                    Icon = "icon-checkbox",
                    IsElement = true
                };

                var docType = new DocumentTypeBase(jalsanexDocType);

                // An invalid wrapper returns false before any tab is added.
                if (docType.IsValid == false)
                {
                    return false;
                }
                else
                {
                    // Three tabs are built in order: properties, validation, label. Each
                    // property's GroupAlias matches the tab alias added just before it.
                    docType.AddContentTab("properties", "Properties");
                    // fieldName is the only Mandatory property, so an editor cannot save a
                    // checkbox field without it.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormCheckBoxField[1],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        Mandatory = true,
                        GroupAlias = "properties",
                        GroupName = "Properties",
                        Alias = "fieldName",
                        Name = "Field Name",
                        Description = "Used for input name; just letters, no spaces",
                        SortOrder = 0
                    });
                    // Width is free text and is not validated here; the CSS grid values in the
                    // description are guidance only.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormCheckBoxField[2],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        GroupAlias = "properties",
                        GroupName = "Properties",
                        Alias = "width",
                        Name = "Width",
                        Description = "Column width for this field; Uses CSS grid column widths (e.g. \"1fr\", \"1/-1\", etc.)",
                        SortOrder = 1,
                    });
                    // The checkbox text is optional plain text with no DataType lookup.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormCheckBoxField[3],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        GroupAlias = "properties",
                        GroupName = "Properties",
                        Alias = "checkboxText",
                        Name = "Checkbox Text",
                        Description = "Shown to the right of the checkbox",
                        SortOrder = 2,
                    });
                    // Boolean toggles store 0 or 1, hence Integer storage. Their configuration
                    // comes from the data type found for Identifiers.ToggleDisabled.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormCheckBoxField[4],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean,
                        DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleDisabled),
                        ValueStorageType = ValueStorageType.Integer,
                        GroupAlias = "properties",
                        GroupName = "Properties",
                        Alias = "excludeFromEmail",
                        Name = "Exclude From Email",
                        Description = "Do not include this field in emails",
                        SortOrder = 3,
                    });
                    // The validation tab is added only after all four properties of the first tab.
                    docType.AddContentTab("validation", "Validation");
                    // This uses the same toggle data type as excludeFromEmail, with SortOrder
                    // restarting at 0 in the new group.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormCheckBoxField[5],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean,
                        DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleDisabled),
                        ValueStorageType = ValueStorageType.Integer,
                        GroupAlias = "validation",
                        GroupName = "Validation",
                        Alias = "required",
                        Name = "Required",
                        Description = "User must check the box",
                        SortOrder = 0,
                    });
                    // The required message is a plain text box placed second in the validation
                    // group.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormCheckBoxField[6],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        GroupAlias = "validation",
                        GroupName = "Validation",
                        Alias = "requiredMessage",
                        Name = "Required Message",
                        Description = "Shown to the user if the field is not completed",
                        SortOrder = 1,
                    });
                    // The label tab comes last and holds the text shown around the field.
                    docType.AddContentTab("label", "Label");
                    // The label property uses alias "label", the same as its tab and group alias.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormCheckBoxField[7],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        GroupAlias = "label",
                        GroupName = "Label",
                        Alias = "label",
                        Name = "Label",
                        Description = "Shown above the field",
                        SortOrder = 0
                    });
                    // The description property, second and last in the label group, takes the
                    // final key of the set.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormCheckBoxField[8],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        GroupAlias = "label",
                        GroupName = "Label",
                        Alias = "description",
                        Name = "Description",
                        Description = "Shown below the field",
                        SortOrder = 1,
                    });
                    // Save is the last step; no compositions or templates apply to this element
                    // type.
                    docType.Save();

                    // True means only that no exception reached the catch.
                    result = true;
                }
            }
            catch
            {
                // A failed data type lookup or a failed Save both end here.
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Create the Form File Upload Field Document Type
        /// </summary>
        public static bool CreateFormFileUploadFieldDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            bool result;
            try
            {
                // Form element type in the shared forms folder, used for both single and multiple
                // file uploads according to its description.
                var jalsanexDocType = new DocumentTypeDto()
                {
                    ContentTypeService = contentTypeService,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Forms"],
                    Key = Identifiers.FormFileUploadField[0],
                    Name = Identifiers.FormFileUploadField.Name,
                    Alias = Identifiers.FormFileUploadField.Alias,
                    Description = "Form single or multiple file upload field",
                    Icon = "icon-page-up",
                    IsElement = true
                };

                var docType = new DocumentTypeBase(jalsanexDocType);

                // An invalid wrapper returns false before any tab is added.
                if (docType.IsValid == false)
                {
                    return false;
                }
                else
                {
                    // The properties tab holds the five settings that define the upload field
                    // itself.
                    docType.AddContentTab("properties", "Properties");
                    // As in the checkbox type, fieldName is the only Mandatory property.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormFileUploadField[1],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        Mandatory = true,
                        GroupAlias = "properties",
                        GroupName = "Properties",
                        Alias = "fieldName",
                        Name = "Field Name",
                        Description = "Used for input name; just letters, no spaces",
                        SortOrder = 0
                    });
                    // The folder picker's configuration comes from Identifiers.MediaPickerFolder,
                    // and the selection is kept in Ntext storage. The fallback folder in the
                    // description is not applied in this method.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormFileUploadField[2],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.MediaPicker3,
                        DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.MediaPickerFolder),
                        ValueStorageType = ValueStorageType.Ntext,
                        GroupAlias = "properties",
                        GroupName = "Properties",
                        Alias = "mediaFolderPath",
                        Name = "Media Folder Path",
                        Description = "Select a folder where the form uploads will be saved in the media library; if this is left blank, it will default to saving uploads to a folder named after the form name and this field name",
                        SortOrder = 1,
                    });
                    // This is the same free-text width property as in the checkbox type, placed
                    // third in this tab.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormFileUploadField[3],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        GroupAlias = "properties",
                        GroupName = "Properties",
                        Alias = "width",
                        Name = "Width",
                        Description = "Column width for this field; Uses CSS grid column widths (e.g. \"1fr\", \"1/-1\", etc.)",
                        SortOrder = 2,
                    });
                    // Uses the ToggleDisabled data type with Integer storage, like the other
                    // boolean toggles.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormFileUploadField[4],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean,
                        DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleDisabled),
                        ValueStorageType = ValueStorageType.Integer,
                        GroupAlias = "properties",
                        GroupName = "Properties",
                        Alias = "excludeFromEmail",
                        Name = "Exclude From Email",
                        Description = "Do not include this field in emails",
                        SortOrder = 3,
                    });
                    // An Integer editor configured by the data type found for
                    // Identifiers.NumericFileSizeBytes. The default named in its description is
                    // not applied in this method.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormFileUploadField[5],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.Integer,
                        DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.NumericFileSizeBytes),
                        ValueStorageType = ValueStorageType.Integer,
                        GroupAlias = "properties",
                        GroupName = "Properties",
                        Alias = "maxFileSizeBytes",
                        Name = "Max File Size Bytes",
                        Description = "The max file size a user can upload in bytes; defaults to 5 MB if no value is set",
                        SortOrder = 4,
                    });
                    // The validation tab holds only the too-large message; there is no required
                    // toggle as in the checkbox type.
                    docType.AddContentTab("validation", "Validation");
                    // This is a plain text message with no data type. The default text in its
                    // description is not set as a value here.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormFileUploadField[6],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        GroupAlias = "validation",
                        GroupName = "Validation",
                        Alias = "fileTooLargeMessage",
                        Name = "File Too Large Message",
                        Description = "The error message shown to a user if they upload a file that exceeds the max file size; defaults to \"One or more files are too large, please reduce size of attachment(s) and try again\" if no message is set",
                        SortOrder = 0
                    });
                    // The label tab mirrors the checkbox type's label tab.
                    docType.AddContentTab("label", "Label");
                    // The label and description properties use the same aliases as the checkbox
                    // type, so both field types share label and description names.
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormFileUploadField[8],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        GroupAlias = "label",
                        GroupName = "Label",
                        Alias = "label",
                        Name = "Label",
                        Description = "Shown above the field",
                        SortOrder = 0
                    });
                    docType.AddPropertyType(new PropertyTypeDto()
                    {
                        Key = Identifiers.FormFileUploadField[9],
                        PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox,
                        ValueStorageType = ValueStorageType.Nvarchar,
                        GroupAlias = "label",
                        GroupName = "Label",
                        Alias = "description",
                        Name = "Description",
                        Description = "Shown below the field",
                        SortOrder = 1,
                    });
                    // Save is the last step; the element type is not passed to CreateAsync.
                    docType.Save();

                    // True reflects only that no exception occurred while building or saving.
                    result = true;
                }
            }
            catch
            {
                // Exceptions from data type lookups or Save are reported only as false.
                result = false;
            }
            return result;
        }
        #endregion
    }
}
