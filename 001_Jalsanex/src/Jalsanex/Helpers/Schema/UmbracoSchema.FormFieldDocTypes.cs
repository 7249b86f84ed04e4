/*
 * Defines four Umbraco element document types for form fields: a hidden field, a member name
 * field, a radio selection field and a select dropdown field. Each extension method on
 * IContentTypeService fills a DocumentTypeDto filed under the Settings/Jalsanex/Entities/Forms
 * container path and wraps it in DocumentTypeBase. It returns early if IsValid is false, otherwise
 * adds tabs and property types in sequence and then calls Save. The IDataTypeService parameter is
 * used only to look up the data types behind toggle and block list properties. Keys come from
 * Identifiers entries, index 0 for the type itself and higher indexes for its properties, and any
 * exception becomes a false result.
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
        /// <summary>
        /// Called as contentTypeService.CreateFormHiddenFieldDocType(dataTypeService). Returns true
        /// only once Save has run without throwing, and returns false when the built type reports
        /// IsValid as false or when any step throws. The result has one Properties tab holding four
        /// properties: a required field name, the hidden value and two toggles.
        /// </summary>
        public static bool CreateFormHiddenFieldDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            
            // The whole build sits in one try, so a throw from a data type lookup, AddPropertyType
            // or Save reaches the caller as false rather than as an exception.
            try
            {
                // Index 0 of Identifiers.FormHiddenField keys the document type, and indexes 1 to
                // 4 key the properties below. IsElement makes this an element type, the kind used
                // inside blocks rather than as a standalone page. ContainerPath lists folder names
                // from the outermost down, and all four methods use the same path so the form
                // field types sit together.
                var documentTypeConfig = new DocumentTypeDto
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.FormHiddenField[0],
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Forms"],
                    Name = Identifiers.FormHiddenField.Name,
                    Alias = Identifiers.FormHiddenField.Alias,
                    Description = "Form hidden field",
                    Icon = "icon-checkbox-dotted",
                    IsElement = true
                };

                // Every later step goes through this wrapper, which is built from the config
                // above.
                var documentType = new DocumentTypeBase(documentTypeConfig);

                // Returning here adds and saves nothing, and the caller gets the same false as for
                // a thrown exception, so the two cases cannot be told apart from the result.
                if (!documentType.IsValid) { return false; }

                // Each property below names this tab by the same alias and name, so renaming it
                // here means repeating the change in every GroupAlias and GroupName that points at
                // it.
                documentType.AddContentTab("properties", "Properties", 0);
                
                // Mandatory is set only on fieldName, so this is the one value an editor must fill
                // in. Its description asks for letters only with no spaces, but nothing in this
                // method checks that.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormHiddenField[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "fieldName",
                    Name = "Field Name",
                    Description = "Used for input name; just letters, no spaces",
                    SortOrder = 0
                });

                // With no Mandatory flag the hidden value may be left empty, and its empty
                // Description gives editors no help text.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormHiddenField[2],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "hiddenValue",
                    Name = "Hidden Value",
                    Description = "",
                    SortOrder = 1
                });

                // A TrueFalse editor backed by the data type looked up from
                // Identifiers.ToggleDisabled and stored as Integer, as Umbraco stores toggles.
                // Each toggle in this file repeats the lookup, one service call per property.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormHiddenField[3],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "useForSubmissionName",
                    Name = "Use For Submission",
                    Description = "Use the value as part of the submission name to better identify the entry in the list",
                    SortOrder = 2
                });

                // Sort orders in the Properties tab run 0, 1, 2, 3, matching the order in which
                // the properties are added.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormHiddenField[4],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "excludeFromEmail",
                    Name = "Exclude From Email",
                    Description = "Do not include this field in emails",
                    SortOrder = 3
                });

                // Reached only after every AddPropertyType call has returned; a throw before this
                // point skips Save and the method returns false.
                documentType.Save();
                
                // True means Save completed without an exception; IsValid is not checked again
                // after the properties were added.
                return true;

            }
            catch
            {
                // The exception is discarded without logging, so a false result says nothing about
                // which step failed.
                return false;
            }
        }
        /// <summary>
        /// Builds the member name field element type with two tabs. Properties holds a required
        /// field name, a width and three toggles, and Label holds label and description text. It
        /// follows the same contract as the hidden field method: false for an invalid config or any
        /// exception, true once Save returns.
        /// </summary>
        public static bool CreateFormMemberNameFieldDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            
            try
            {
                // Keys come from Identifiers.FormMemberNameField: index 0 for the type and 1 to 7
                // for the seven properties, in the same order they are added below.
                var documentTypeConfig = new DocumentTypeDto
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.FormMemberNameField[0],
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Forms"],
                    Name = Identifiers.FormMemberNameField.Name,
                    Alias = Identifiers.FormMemberNameField.Alias,
                    Description = "Form member name field",
                    Icon = "icon-vcard",
                    IsElement = true
                };

                var documentType = new DocumentTypeBase(documentTypeConfig);

                // An invalid config returns false before any tab or property is added.
                if (!documentType.IsValid) { return false; }

                // This tab passes sort order 0, and so does the Label tab added later, so these
                // values do not set the order between the two tabs.
                documentType.AddContentTab("properties", "Properties", 0);

                // The same fieldName definition as in the hidden field type; only the key differs.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormMemberNameField[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "fieldName",
                    Name = "Field Name",
                    Description = "Used for input name; just letters, no spaces",
                    SortOrder = 0
                });

                // Width is free text meant to hold a CSS grid column value such as "1fr" or
                // "1/-1". It is stored as Nvarchar and is not validated here.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormMemberNameField[2],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "width",
                    Name = "Width",
                    Description = "Column width for this field; Uses CSS grid column widths (e.g. \"1fr\", \"1/-1\", etc.)",
                    SortOrder = 1
                });

                // Its description says that when this is on, the logged-in member's name is shown
                // in the form as a disabled text input.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormMemberNameField[3],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "showInForm",
                    Name = "Show In Form",
                    Description = "Should the member name show in the form; if true, the current logged in member's name will show in the form as a disable text input",
                    SortOrder = 2
                });

                // The same two toggles as on the hidden field type, given sort orders 3 and 4 here
                // because width and showInForm come first.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormMemberNameField[4],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "useForSubmissionName",
                    Name = "Use For Submission",
                    Description = "Use the value as part of the submission name to better identify the entry in the list",
                    SortOrder = 3
                });

                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormMemberNameField[5],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "excludeFromEmail",
                    Name = "Exclude From Email",
                    Description = "Do not include this field in emails",
                    SortOrder = 4
                });

                // Properties added to this tab restart SortOrder at 0, because each tab numbers
                // its own properties.
                documentType.AddContentTab("label", "Label", 0);

                // Label text that, by its description, is shown above the field.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormMemberNameField[6],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "label",
                    GroupName = "Label",
                    Alias = "label",
                    Name = "Label",
                    Description = "Shown above the field",
                    SortOrder = 0
                });

                // Help text that, by its description, is shown below the field.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormMemberNameField[7],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "label",
                    GroupName = "Label",
                    Alias = "description",
                    Name = "Description",
                    Description = "Shown below the field",
                    SortOrder = 1
                });

                // Saves both tabs and all seven properties together; nothing is saved before this
                // call.
                documentType.Save();
                
                return true;

            }
            catch
            {
                // Any failure, including one raised inside Save, ends up here as false.
                return false;
            }
        }
        /// <summary>
        /// Builds the radio selection field element type with Properties, Validation and Label tabs
        /// and eleven properties. It uses twelve Identifiers.FormRadioField entries, indexes 0 to
        /// 11. Like the other methods, it returns false on an invalid config or any exception and
        /// true once Save returns.
        /// </summary>
        public static bool CreateFormRadioFieldDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            
            try
            {
                // Key indexes do not follow the order in which properties are added: index 11 goes
                // to selectMultipleChoices, added fourth with sort order 3, while indexes 4 to 10
                // follow in add order. The index only picks a property's key, so display order is
                // changed through SortOrder, not by renumbering indexes.
                var documentTypeConfig = new DocumentTypeDto
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.FormRadioField[0],
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Forms"],
                    Name = Identifiers.FormRadioField.Name,
                    Alias = Identifiers.FormRadioField.Alias,
                    Description = "Form radio selections field",
                    Icon = "icon-circle-dotted",
                    IsElement = true
                };

                var documentType = new DocumentTypeBase(documentTypeConfig);

                // Returns false before any tab or property is added.
                if (!documentType.IsValid) { return false; }

                documentType.AddContentTab("properties", "Properties", 0);

                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormRadioField[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "fieldName",
                    Name = "Field Name",
                    Description = "Used for input name; just letters, no spaces",
                    SortOrder = 0
                });

                // A toggle that, by its description, stacks the radio choices vertically instead
                // of placing them side by side.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormRadioField[2],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "useVerticalDirection",
                    Name = "Use Vertical Direction",
                    Description = "Stack radio choices vertically",
                    SortOrder = 1
                });

                // A block list backed by the data type looked up from
                // Identifiers.BlockListFormSelectItems and stored as Ntext, since block list
                // values are serialized data that can outgrow an Nvarchar column. The select field
                // type below uses the same data type for its choices.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormRadioField[3],
                    PropertyEditorAlias = "Umbraco.BlockList",
                    DataType = dataTypeService.GetDataType(Identifiers.BlockListFormSelectItems),
                    ValueStorageType = ValueStorageType.Ntext,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "choices",
                    Name = "Choices",
                    Description = "",
                    SortOrder = 2
                });

                // Uses key index 11 while sitting at sort order 3. By its description, turning it
                // on swaps the radios for checkboxes and allows more than one choice.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormRadioField[11],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "selectMultipleChoices",
                    Name = "Multiple Choices",
                    Description = "Use checkboxes and allow multiple choices",
                    SortOrder = 3
                });

                // Width again takes a CSS grid column value; here it sits at sort order 4, after
                // the choices and the multiple choice toggle.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormRadioField[4],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "width",
                    Name = "Width",
                    Description = "Column width for this field; Uses CSS grid column widths (e.g. \"1fr\", \"1/-1\", etc.)",
                    SortOrder = 4
                });

                // The submission-name and email toggles take sort orders 5 and 6, the last two in
                // the Properties tab.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormRadioField[5],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "useForSubmissionName",
                    Name = "Use For Submission",
                    Description = "Use the value as part of the submission name to better identify the entry in the list",
                    SortOrder = 5
                });

                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormRadioField[6],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "excludeFromEmail",
                    Name = "Exclude From Email",
                    Description = "Do not include this field in emails",
                    SortOrder = 6
                });

                // The second tab, with its own sort order count starting at 0 for the two
                // validation properties.
                documentType.AddContentTab("validation", "Validation", 0);

                // The required toggle is a plain TrueFalse like the others. The message below is a
                // separate optional text, so required can be on with no message set.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormRadioField[7],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "validation",
                    GroupName = "Validation",
                    Alias = "required",
                    Name = "Required",
                    Description = "User must check the box",
                    SortOrder = 0
                });

                // The text that, by its description, is shown when the field is left incomplete;
                // it is stored as Nvarchar and not marked Mandatory.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormRadioField[8],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "validation",
                    GroupName = "Validation",
                    Alias = "requiredMessage",
                    Name = "Required Message",
                    Description = "Shown to the user if the field is not completed",
                    SortOrder = 1
                });

                // The third tab, also passing sort order 0, with label and description properties
                // keyed by indexes 9 and 10.
                documentType.AddContentTab("label", "Label", 0);

                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormRadioField[9],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "label",
                    GroupName = "Label",
                    Alias = "label",
                    Name = "Label",
                    Description = "Shown above the field",
                    SortOrder = 0
                });

                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormRadioField[10],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "label",
                    GroupName = "Label",
                    Alias = "description",
                    Name = "Description",
                    Description = "Shown below the field",
                    SortOrder = 1
                });

                // Saves all three tabs and eleven properties in one call at the end of the build.
                documentType.Save();
                
                return true;

            }
            catch
            {
                // Any throw from the lookups, the adds or Save is turned into false here.
                return false;
            }
        }
        /// <summary>
        /// Builds the select dropdown field element type with the same three tabs as the radio type
        /// and ten properties. It uses Identifiers.FormSelectField indexes 0 to 10, each in add
        /// order. It returns false on an invalid config or any exception and true once Save
        /// returns.
        /// </summary>
        public static bool CreateFormSelectFieldDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            
            try
            {
                // Index 0 keys the type; unlike the radio type, the property keys at indexes 1 to
                // 10 line up with the order in which the properties are added.
                var documentTypeConfig = new DocumentTypeDto
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.FormSelectField[0],
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Forms"],
                    Name = Identifiers.FormSelectField.Name,
                    Alias = Identifiers.FormSelectField.Alias,
                    Description = "Form select (dropdown) field",
                    Icon = "icon-list",
                    IsElement = true
                };

                var documentType = new DocumentTypeBase(documentTypeConfig);

                // Returns false before any tab or property is added.
                if (!documentType.IsValid) { return false; }

                documentType.AddContentTab("properties", "Properties", 0);

                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormSelectField[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "fieldName",
                    Name = "Field Name",
                    Description = "Used for input name; just letters, no spaces",
                    SortOrder = 0
                });

                // Its description says this text becomes the first entry in the list and is left
                // out when empty, so leaving it blank gives a dropdown with no placeholder option.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormSelectField[2],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "noSelectionMessage",
                    Name = "No Selection Message",
                    Description = "Shown at the top of the list (e.g. \"Choose an Option\"); not shown if not specified",
                    SortOrder = 1
                });

                // The same block list data type as the radio type's choices, so both field types
                // use one kind of choice item.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormSelectField[3],
                    PropertyEditorAlias = "Umbraco.BlockList",
                    DataType = dataTypeService.GetDataType(Identifiers.BlockListFormSelectItems),
                    ValueStorageType = ValueStorageType.Ntext,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "choices",
                    Name = "Choices",
                    Description = "",
                    SortOrder = 2
                });

                // Width free text, again stored as Nvarchar with no format check here.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormSelectField[4],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "width",
                    Name = "Width",
                    Description = "Column width for this field; Uses CSS grid column widths (e.g. \"1fr\", \"1/-1\", etc.)",
                    SortOrder = 3
                });

                // The submission-name and email toggles take sort orders 4 and 5, the last two in
                // the Properties tab.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormSelectField[5],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "useForSubmissionName",
                    Name = "Use For Submission",
                    Description = "Use the value as part of the submission name to better identify the entry in the list",
                    SortOrder = 4
                });

                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormSelectField[6],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "properties",
                    GroupName = "Properties",
                    Alias = "excludeFromEmail",
                    Name = "Exclude From Email",
                    Description = "Do not include this field in emails",
                    SortOrder = 5
                });

                // The Validation tab holds a required toggle and its message, numbered 0 and 1
                // within the tab.
                documentType.AddContentTab("validation", "Validation", 0);

                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormSelectField[7],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "validation",
                    GroupName = "Validation",
                    Alias = "required",
                    Name = "Required",
                    Description = "User must check the box",
                    SortOrder = 0
                });

                // An optional message shown when the field is incomplete; it does not depend on
                // the required toggle being on.
                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormSelectField[8],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "validation",
                    GroupName = "Validation",
                    Alias = "requiredMessage",
                    Name = "Required Message",
                    Description = "Shown to the user if the field is not completed",
                    SortOrder = 1
                });

                // The Label tab closes the build with label and description at indexes 9 and 10.
                documentType.AddContentTab("label", "Label", 0);

                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormSelectField[9],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "label",
                    GroupName = "Label",
                    Alias = "label",
                    Name = "Label",
                    Description = "Shown above the field",
                    SortOrder = 0
                });

                documentType.AddPropertyType(new PropertyTypeDto
                {
                    Key = Identifiers.FormSelectField[10],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "label",
                    GroupName = "Label",
                    Alias = "description",
                    Name = "Description",
                    Description = "Shown below the field",
                    SortOrder = 1
                });

                // Saves the whole type in one call once every tab and property has been added.
                documentType.Save();
                
                return true;

            }
            catch
            {
                // Any exception, including one raised inside Save, is turned into false here.
                return false;
            }
        }
    }
}
