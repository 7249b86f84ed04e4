/*
 * Registers four Umbraco document types through extension methods on IContentTypeService: a text
 * field element for forms, a form submission, the form itself and a menu. Each method follows the
 * same path. It fills a DocumentTypeDto with a fixed key, name, alias, icon and container path,
 * wraps it in DocumentTypeBase and stops with false if IsValid is false. It then adds tabs and
 * property types in order and calls Save. Property data types come from the IDataTypeService
 * argument, looked up by identifier or by name, and any exception is reported as false.
 * CreateFormDocType reads the submission type's key, so CreateFormSubmissionDocType has to run
 * first for that child link to get a real key.
 */
using System;
using System.Runtime.InteropServices;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Models.Schema;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Entities;
using Umbraco.Cms.Core.Services;


namespace Jalsanex.Helpers.Schema
{
    public static partial class UmbracoSchema
    {
        #region Document Types

        /// <summary>
        /// Builds the element type whose items describe one text input in a form, across four tabs:
        /// properties, attributes, validation and label. IsElement = true makes it an element type,
        /// the kind Umbraco block editors hold. Returns true only when every step through Save ran
        /// without throwing. Returns false when the definition fails IsValid or when anything
        /// throws.
        /// </summary>
        public static bool CreateFormTextFieldDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // The try covers every service call, including the data type lookups and Save, so a
            // missing data type or a failed save becomes a false return rather than an exception
            // for the caller.
            try
            {
                // Index 0 of Identifiers.FormTextField is the document type's own key, and indices
                // 1 to 20 key the property types added below. All three form types in this file
                // use this same ContainerPath.
                DocumentTypeDto newDocumentType = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.FormTextField[0],
                    Name = Identifiers.FormTextField.Name,
                    Alias = Identifiers.FormTextField.Alias,
                    Description = "Form input field for single or multiline text",
                    Icon = "icon-autofill",
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Forms"],
                    IsElement = true
                };
                // DocumentTypeBase takes the filled DTO and reports through IsValid whether it can
                // go on. On false no tab or property is added, Save is never reached and the
                // method returns false.
                DocumentTypeBase document = new(newDocumentType);
                if (!document.IsValid)
                    return false;

                // Each tab is added before its properties, and each property points back to its
                // tab by putting the same alias ("properties" here) in GroupAlias.
                document.AddContentTab("properties", "Properties");
                // The first property in a tab leaves SortOrder unset and the ones after it count
                // up from 1, which sets their order within the tab. fieldName is the only property
                // of this type marked Mandatory.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[1], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, Mandatory = true, GroupAlias = "properties", GroupName = "Properties", Alias = "fieldName", Name = "Field Name", Description = "Used for input name; just letters, no spaces" });
                // lineHeight takes the data type found under Identifiers.Numeric16 and stores as
                // Integer. The minimumLength and maximumLength integers further down give no
                // DataType at all.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[2], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Integer, DataType = dataTypeService.GetDataType(Identifiers.Numeric16), ValueStorageType = ValueStorageType.Integer, GroupAlias = "properties", GroupName = "Properties", Alias = "lineHeight", Name = "Line Height", Description = "Defaults to 1. When larger than 1 a &lt;textarea&gt; is shown", SortOrder = 1 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[3], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "properties", GroupName = "Properties", Alias = "defaultValue", Name = "Default Value", Description = "When the field is not filled, use this default value", SortOrder = 2 });
                // The drop-down takes its options from the data type under
                // Identifiers.DropdownFieldDataType and stores the chosen value as Nvarchar text.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[4], PropertyEditorAlias = Constants.PropertyEditors.Aliases.DropDownListFlexible, DataType = dataTypeService.GetDataType(Identifiers.DropdownFieldDataType), ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "properties", GroupName = "Properties", Alias = "dataType", Name = "Data Type", Description = "Type of data this field will contain; can help with junk filtering and other features", SortOrder = 3 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[5], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "properties", GroupName = "Properties", Alias = "width", Name = "Width", Description = "Column width for this field; Uses CSS grid column widths (e.g. \"1fr\", \"1/-1\", etc.)", SortOrder = 4 });
                // Boolean toggles store as Integer and take the data type under
                // Identifiers.ToggleDisabled. The form type uses ToggleEnabled for some of its
                // switches, so the identifier decides which toggle data type each switch gets.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[6], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean, DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled), ValueStorageType = ValueStorageType.Integer, GroupAlias = "properties", GroupName = "Properties", Alias = "useForSubmissionName", Name = "Use For Submission", Description = "Use the value as part of the submission name to better identify the entry in the list", SortOrder = 5 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[7], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean, DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled), ValueStorageType = ValueStorageType.Integer, GroupAlias = "properties", GroupName = "Properties", Alias = "excludeFromEmail", Name = "Exclude From Email", Description = "Do not include this field in emails", SortOrder = 6 });

                // Second tab, for values that end up as attributes on the rendered input. Its
                // SortOrder values restart at 0 for this tab.
                document.AddContentTab("attributes", "Attributes");
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[8], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "attributes", GroupName = "Attributes", Alias = "inputTypeAttribute", Name = "Input Type", Description = "Used for input type attribute (e.g. \"text\", \"email\", etc.); defaults to \"text\" if not specified", SortOrder = 0 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[9], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "attributes", GroupName = "Attributes", Alias = "autocompleteAttribute", Name = "Autocomplete", Description = "Used for the input autocomplete attribute; defaults to \"off\"", SortOrder = 1 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[10], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "attributes", GroupName = "Attributes", Alias = "placeholderAttribute", Name = "Placeholder", Description = "Used for input placeholder attribute (e.g. \"Email Address\")", SortOrder = 2 });
                // iconAttribute takes key index 20 although it sits fourth in the attributes tab,
                // between indices 10 and 11. Key indices stay fixed to each property, not to its
                // position, so SortOrder can move it without touching its key.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[20], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "attributes", GroupName = "Attributes", Alias = "iconAttribute", Name = "Icon Class", Description = "Specify an icon class to show an icon before the input text (single line inputs only)", SortOrder = 3 });

                document.AddContentTab("validation", "Validation");
                // This tab writes SortOrder = 0 on its first property, where the other tabs leave
                // their first property's SortOrder unset.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[11], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean, DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled), ValueStorageType = ValueStorageType.Integer, GroupAlias = "validation", GroupName = "Validation", Alias = "required", Name = "Required", Description = "User must check the box", SortOrder = 0 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[12], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "validation", GroupName = "Validation", Alias = "requiredMessage", Name = "Required Message", Description = "Shown to the user if the field is not completed", SortOrder = 1 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[13], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean, DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled), ValueStorageType = ValueStorageType.Integer, GroupAlias = "validation", GroupName = "Validation", Alias = "checkForJunk", Name = "Check For Junk", Description = "When using a spam service, this field will be checked for spam", SortOrder = 2 });
                // Length limits are plain Integer properties with no DataType. Nothing in this
                // method checks that minimumLength is at most maximumLength.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[14], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Integer, ValueStorageType = ValueStorageType.Integer, GroupAlias = "validation", GroupName = "Validation", Alias = "minimumLength", Name = "Minimum Length", Description = "Value must be at least this many characters", SortOrder = 3 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[15], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Integer, ValueStorageType = ValueStorageType.Integer, GroupAlias = "validation", GroupName = "Validation", Alias = "maximumLength", Name = "Maximum Length", Description = "Value must be no larger than this many characters", SortOrder = 4 });
                // The regular expression comes from a TextArea and is stored as Ntext, rather than
                // as Nvarchar like the single-line TextBox values.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[16], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextArea, ValueStorageType = ValueStorageType.Ntext, GroupAlias = "validation", GroupName = "Validation", Alias = "validationExpression", Name = "Validation Expression", Description = "Regular expression for validation", SortOrder = 5 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[17], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "validation", GroupName = "Validation", Alias = "validationErrorMessage", Name = "Validation Error Message", Description = "Shown to the user when their input does not pass the validation expression", SortOrder = 6 });

                // Last tab, holding the label and description text shown around the field.
                document.AddContentTab("label", "Label");
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[18], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "label", GroupName = "Label", Alias = "label", Name = "Label", Description = "Shown above the field" });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormTextField[19], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "label", GroupName = "Label", Alias = "description", Name = "Description", Description = "Shown below the field", SortOrder = 1 });

                // Save runs only after all four tabs and their 20 properties have been added: 7 in
                // properties, 4 in attributes, 7 in validation and 2 in label.
                document.Save();

                return true;
            }
            catch (Exception)
            {
                // The exception is discarded, so the caller sees only false and gets no message or
                // type to tell a lookup failure from a save failure.
                return false;
            }
        }

        /// <summary>
        /// Builds the document type for one stored form submission. A content tab holds the
        /// submitted body, a completed toggle, notes and attachments, and a spam tab holds the raw
        /// text and a spam flag. IsElement is not set here, and CreateFormDocType lists this type
        /// as the form's allowed child.
        /// </summary>
        public static bool CreateFormSubmissionDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            try
            {
                // Key index 0 of Identifiers.FormSubmission is the type key and indices 1 to 6 key
                // its properties. CreateFormDocType later reads this key back from the saved type.
                DocumentTypeDto newDocumentType = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.FormSubmission[0],
                    Name = Identifiers.FormSubmission.Name,
                    Alias = Identifiers.FormSubmission.Alias,
                    Description = "Submitted form data with notes",
                    Icon = "icon-notepad",
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Forms"]
                };
                // Same guard as the other methods: an invalid definition returns false before any
                // tab is added.
                DocumentTypeBase document = new(newDocumentType);
                if (!document.IsValid)
                    return false;

                document.AddContentTab("content", "Content");
                // The rich text data type is found by its name "Richtext editor" through GetAsync,
                // and the call blocks with GetAwaiter().GetResult(). An exception thrown by that
                // lookup comes out unwrapped and lands in the catch below.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormSubmission[1], PropertyEditorAlias = Constants.PropertyEditors.Aliases.RichText, DataType = dataTypeService.GetAsync("Richtext editor").GetAwaiter().GetResult(), ValueStorageType = ValueStorageType.Ntext, GroupAlias = "content", GroupName = "Content", Alias = "formContent", Name = "Form Content", Description = "" });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormSubmission[2], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean, DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled), ValueStorageType = ValueStorageType.Integer, GroupAlias = "content", GroupName = "Content", Alias = "completed", Name = "Completed", Description = "Can be used to mark a form completed", SortOrder = 1 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormSubmission[3], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextArea, ValueStorageType = ValueStorageType.Ntext, GroupAlias = "content", GroupName = "Content", Alias = "notes", Name = "Notes", Description = "Leave notes for yourself or others", SortOrder = 2 });
                // This name lookup blocks through .Result instead, which wraps a thrown exception
                // in AggregateException. The catch takes any Exception, so both styles end in
                // false.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormSubmission[4], PropertyEditorAlias = Constants.PropertyEditors.Aliases.MediaPicker3, DataType = dataTypeService.GetAsync("Multiple Media Picker").Result, ValueStorageType = ValueStorageType.Ntext, GroupAlias = "content", GroupName = "Content", Alias = "uploadedAttachments", Name = "Uploaded Attachments", Description = "Attachments uploaded when submitting a form", SortOrder = 3 });

                document.AddContentTab("spam", "Spam");
                // The spam tab's sort orders continue at 4 and 5 after the content tab's 0 to 3
                // rather than starting again. rawContent uses a Label editor with the data type
                // under Identifiers.LabelLongString, so editors see its value but do not edit it.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormSubmission[5], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Label, DataType = dataTypeService.GetDataType(Identifiers.LabelLongString), ValueStorageType = ValueStorageType.Ntext, GroupAlias = "spam", GroupName = "Spam", Alias = "rawContent", Name = "Raw Content", Description = "This is what the spam filter sees", SortOrder = 4 });
                // flagSpam is a toggle that starts from the ToggleDisabled data type, like the
                // completed toggle above.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.FormSubmission[6], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean, DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled), ValueStorageType = ValueStorageType.Integer, GroupAlias = "spam", GroupName = "Spam", Alias = "flagSpam", Name = "Flag Spam", Description = "Enable this option and save/publish to tell the spam filter that this is spam", SortOrder = 5 });

                // Saved after both tabs are filled. Six properties are added in all, keyed by
                // indices 1 to 6.
                document.Save();

                return true;
            }
            catch (Exception)
            {
                // Any failure, including a failed name lookup above, ends here as false.
                return false;
            }
        }

        /// <summary>
        /// Builds the form document type, which varies by culture. Its properties tab holds a junk
        /// group, and its actions tab holds submissions and email groups. Items of the form
        /// submission type are allowed beneath it, and EnableListView is turned on for it.
        /// </summary>
        public static bool CreateFormDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            try
            {
                DocumentTypeDto newDocumentType = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.Form[0],
                    Name = Identifiers.Form.Name,
                    Alias = Identifiers.Form.Alias,
                    Description = "Form that stores submissions under the form node and can email submissions",
                    Icon = "icon-notepad",
                    VaryByCulture = true,
                    AllowedContentTypes =
                    [
                        new ContentTypeSort()
                        {
                            // The allowed child is named by alias and by the key of the submission
                            // type already in the service. If GetDocumentType finds nothing, the
                            // null passes through the IEntity cast and ?. to ??, and the key
                            // becomes Guid.Empty. For that reason the submission type needs to be
                            // created before this method runs.
                            Alias = Identifiers.FormSubmission.Alias,
                            SortOrder = 0,
                            Key = ((IEntity)contentTypeService.GetDocumentType(Identifiers.FormSubmission))?.Key ?? Guid.Empty
                        }
                    ],
                    EnableListView = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Forms"]
                };
                // The IsValid check happens after the allowed content type lookup above, so that
                // lookup runs even when the definition turns out invalid.
                DocumentTypeBase document = new(newDocumentType);
                if (!document.IsValid)
                    return false;

                document.AddContentTab("properties", "Properties");
                // formFields holds a block list under Identifiers.BlockListFormFields and, like
                // the type itself, varies by culture, so each language can keep its own list of
                // fields. Ntext storage holds the block list value.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[1], PropertyEditorAlias = Constants.PropertyEditors.Aliases.BlockList, DataType = dataTypeService.GetDataType(Identifiers.BlockListFormFields), ValueStorageType = ValueStorageType.Ntext, VaryByCulture = true, GroupAlias = "properties", GroupName = "Properties", Alias = "formFields", Name = "Form Fields", Description = "Form fields to present in the order specified" });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[2], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Integer, DataType = dataTypeService.GetDataType(Identifiers.Numeric16), ValueStorageType = ValueStorageType.Integer, GroupAlias = "properties", GroupName = "Properties", Alias = "formGridColumns", Name = "Form Grid Columns", Description = "Number of columns to display above mobile device sizes", SortOrder = 1 });
                // submissionCount uses a Label editor backed by Identifiers.LabelInteger, so
                // editors see the number without editing it.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[3], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Label, DataType = dataTypeService.GetDataType(Identifiers.LabelInteger), ValueStorageType = ValueStorageType.Integer, GroupAlias = "properties", GroupName = "Properties", Alias = "submissionCount", Name = "Submission Count", Description = "Will automatically be updated with the number of submissions", SortOrder = 2 });
                // indicateRequiredFields starts from the ToggleEnabled data type, unlike the
                // ToggleDisabled switches elsewhere in this file.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[4], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean, DataType = dataTypeService.GetDataType(Identifiers.ToggleEnabled), ValueStorageType = ValueStorageType.Integer, GroupAlias = "properties", GroupName = "Properties", Alias = "indicateRequiredFields", Name = "Indicate Required Fields", Description = "Place a marker after labels for fields that are required", SortOrder = 3 });
                // formLegalText gives no DataType. The submission type's rich text property, by
                // contrast, looks one up by name.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[5], PropertyEditorAlias = Constants.PropertyEditors.Aliases.RichText, ValueStorageType = ValueStorageType.Ntext, VaryByCulture = true, GroupAlias = "properties", GroupName = "Properties", Alias = "formLegalText", Name = "Form Legal Text", Description = "Legal text shown at the bottom of the form", SortOrder = 4 });
                // A GroupAlias of the form "tab/group" puts the property in a group, named by
                // GroupName, inside that tab. The junk properties share "properties/junk", and
                // their SortOrder starts again at their own first property.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[6], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean, DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled), ValueStorageType = ValueStorageType.Integer, GroupAlias = "properties/junk", GroupName = "Junk", Alias = "filterJunk", Name = "Filter Junk", Description = "When enabled, a configured junk mail service will be used to identify and ignore junk submissions" });
                // Form type options come from the data type under Identifiers.DropdownFormType and
                // are stored as Nvarchar.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[7], PropertyEditorAlias = Constants.PropertyEditors.Aliases.DropDownListFlexible, DataType = dataTypeService.GetDataType(Identifiers.DropdownFormType), ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "properties/junk", GroupName = "Junk", Alias = "formtype", Name = "Form Type", Description = "Category that best describes the purpose of the form", SortOrder = 1 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[8], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean, DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled), ValueStorageType = ValueStorageType.Integer, GroupAlias = "properties/junk", GroupName = "Junk", Alias = "includeHoneypot", Name = "Include Honeypot", Description = "When enabled an invisible field named \"hp_contact\" will be included to catch robots trying to submit junk", SortOrder = 2 });
                // minimumSecondsToSubmit and lifetimeMinutes give no DataType and store as
                // Integer.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[9], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Integer, ValueStorageType = ValueStorageType.Integer, GroupAlias = "properties/junk", GroupName = "Junk", Alias = "minimumSecondsToSubmit", Name = "Minimum Seconds to Submit", Description = "Forms submitted faster than this number of seconds are treated as junk and ignored (0 ignores this setting)", SortOrder = 3 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[10], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Integer, ValueStorageType = ValueStorageType.Integer, GroupAlias = "properties/junk", GroupName = "Junk", Alias = "lifetimeMinutes", Name = "Lifetime Minutes", Description = "For will be treated as junk and ignored if submitted after this many minutes", SortOrder = 4 });

                // The actions tab holds successPage directly. The properties after it go into the
                // submissions group and the email group under this tab.
                document.AddContentTab("actions", "Actions");
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[11], PropertyEditorAlias = Constants.PropertyEditors.Aliases.ContentPicker, ValueStorageType = ValueStorageType.Nvarchar, GroupAlias = "actions", GroupName = "Actions", Alias = "successPage", Name = "Success Page", Description = "Go to this page after a successful form submission" });
                // saveSubmissions starts from ToggleEnabled and has its own "actions/submissions"
                // group, with SortOrder 0 given explicitly.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[12], PropertyEditorAlias = Constants.PropertyEditors.Aliases.Boolean, DataType = dataTypeService.GetDataType(Identifiers.ToggleEnabled), ValueStorageType = ValueStorageType.Integer, GroupAlias = "actions/submissions", GroupName = "Submissions", Alias = "saveSubmissions", Name = "Save Submissions", Description = "Save submitted forms under the form node", SortOrder = 0 });
                // The four email properties set VaryByCulture, so each language can carry its own
                // subject and recipient lists. Their SortOrder counts 0 to 3 inside the email
                // group.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[13], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, VaryByCulture = true, GroupAlias = "actions/email", GroupName = "Email", Alias = "emailSubject", Name = "Email Subject", Description = "" });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[14], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, VaryByCulture = true, GroupAlias = "actions/email", GroupName = "Email", Alias = "emailRecipients", Name = "Email Recipients", Description = "One or more email recipients for the submitted form, comma separated", SortOrder = 1 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[15], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, VaryByCulture = true, GroupAlias = "actions/email", GroupName = "Email", Alias = "emailRecipientsCC", Name = "Email Recipients CC", Description = "One or more email CC recipients for the submitted form, comma separated", SortOrder = 2 });
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Form[16], PropertyEditorAlias = Constants.PropertyEditors.Aliases.TextBox, ValueStorageType = ValueStorageType.Nvarchar, VaryByCulture = true, GroupAlias = "actions/email", GroupName = "Email", Alias = "emailRecipientsBCC", Name = "Email Recipients BCC", Description = "One or more email BCC recipients for the submitted form, comma separated", SortOrder = 3 });

                // Saved once, after both tabs and all 16 properties keyed by indices 1 to 16 are
                // added.
                document.Save();

                return true;
            }
            catch (Exception)
            {
                // A failure in any lookup, including the submission type lookup above, ends here
                // as false.
                return false;
            }
        }

        /// <summary>
        /// Builds the menu document type. Its single content tab holds a block list of menu items
        /// backed by Identifiers.BlockListMenuItems. The type sets VaryByCulture, but menuItems
        /// does not set it, and its ContainerPath ends in Menus rather than Forms.
        /// </summary>
        public static bool CreateMenuDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            try
            {
                DocumentTypeDto newDocumentType = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.Menu[0],
                    Name = Identifiers.Menu.Name,
                    Alias = Identifiers.Menu.Alias,
                    Description = "Menu settings",
                    Icon = "icon-list",
                    VaryByCulture = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Menus"]
                };
                // An invalid definition returns false before the single tab is added.
                DocumentTypeBase document = new(newDocumentType);
                if (!document.IsValid)
                    return false;

                document.AddContentTab("content", "Content");
                // menuItems is the only property. It stores the block list value as Ntext and is
                // keyed by index 1 of Identifiers.Menu.
                document.AddPropertyType(new PropertyTypeDto() { Key = Identifiers.Menu[1], PropertyEditorAlias = Constants.PropertyEditors.Aliases.BlockList, DataType = dataTypeService.GetDataType(Identifiers.BlockListMenuItems), ValueStorageType = ValueStorageType.Ntext, GroupAlias = "content", GroupName = "Content", Alias = "menuItems", Name = "Menu Items", Description = "" });

                // Save follows the one tab and property, and a throw from it returns false below.
                document.Save();

                return true;
            }
            catch (Exception)
            {
                // As in the other methods, the exception is discarded and only false reaches the
                // caller.
                return false;
            }
        }

        #endregion Document Types
    }
}
