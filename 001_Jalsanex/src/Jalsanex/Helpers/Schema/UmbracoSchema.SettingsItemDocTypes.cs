/*
 * Builds nine Umbraco document types as extension methods on IContentTypeService, each called as
 * contentTypeService.CreateXDocType(dataTypeService) and reporting success as a bool. Every method
 * follows the same path. It fills a DocumentTypeDto with the key, name and alias taken from one
 * Identifiers entry, plus an icon, flags and a folder path. It wraps the DTO in a DocumentTypeBase
 * and returns false if IsValid is false. It may add a tab, then adds property types keyed by the
 * following indexes of the same entry, some bound to data types fetched through
 * UmbracoSchemaDataTypeHelpers.GetDataType. Finally it calls Save and returns true, while any
 * exception turns into false.
 */
using Jalsanex;
using Jalsanex.Helpers.Schema;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Models.Schema;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema
{
    public static partial class UmbracoSchema
    {
        #region Document Types

        /// <summary>
        /// Creates the menu item element type: a culture-varying title, a single-link picker, a
        /// submenu node picker and a hide toggle, all in one "content" group. Index 0 of
        /// Identifiers.MenuItem keys the document type and indexes 1 to 4 key the properties, so
        /// changing an index gives a property a different key.
        /// </summary>
        public static bool CreateMenuItemDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // Everything from building the DTO to Save sits inside this try, so an exception
            // thrown by any step, including a data type lookup, is reported the same way as a
            // failed validity check: the method returns false.
            try
            {
                // Document Type
                DocumentTypeDto dto = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.MenuItem[0],
                    Name = Identifiers.MenuItem.Name,
                    Alias = Identifiers.MenuItem.Alias,
                    Description = "Menu item used in Menus settings",
                    Icon = "icon-circle-dotted-active",
                    IsElement = true,
                    VaryByCulture = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Menus"]
                };
                // The DTO only carries settings. DocumentTypeBase takes the service and key from
                // it, and every later call goes through this instance, so Save must come last.
                DocumentTypeBase documentTypeBase = new(dto);
                // Returning here happens before any tab or property is added and before Save is
                // called, so an invalid base adds nothing through this method.
                if (documentTypeBase.IsValid == false) return false;

                // Add Tab
                documentTypeBase.AddContentTab("content", "Content");

                // Section: Content
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MenuItem[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    VaryByCulture = true,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "title",
                    Name = "Title",
                    Description = "Shown in the menu",
                    SortOrder = 0
                });

                // The link uses the MultiUrlPicker editor bound to the MultiUrlSingleExternal data
                // type and is stored as Ntext. Unlike title, it sets no VaryByCulture, so only the
                // title is marked to vary by culture even though the type itself does.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MenuItem[2],
                    PropertyEditorAlias = "Umbraco.MultiUrlPicker",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.MultiUrlSingleExternal),
                    ValueStorageType = ValueStorageType.Ntext,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "link",
                    Name = "Link",
                    Description = "",
                    SortOrder = 1
                });

                // Submenu entries come from a MultiNodeTreePicker bound to the MntpMenu data type.
                // The picked nodes are stored as Ntext in the same group, with sort order 2, after
                // title and link.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MenuItem[3],
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.MntpMenu),
                    PropertyEditorAlias = "Umbraco.MultiNodeTreePicker",
                    ValueStorageType = ValueStorageType.Ntext,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "submenu",
                    Name = "Submenu",
                    Description = "Submenu links",
                    SortOrder = 2
                });

                // The hide flag uses the shared ToggleDisabled data type with Integer storage. The
                // email, mailing address, telephone and path redirect types reuse that same toggle
                // data type for their own flags.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MenuItem[4],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "hide",
                    Name = "Hide",
                    Description = "Do not show this menu item",
                    SortOrder = 3
                });

                // Save document type
                documentTypeBase.Save();

                // True is reached only when validation passed and every AddPropertyType call and
                // Save finished without throwing.
                return true;
            }
            catch
            {
                // The exception is swallowed with no logging, so a caller sees only false and
                // cannot tell a thrown error from the IsValid check failing.
                return false;
            }
        }

        /// <summary>
        /// Creates the email element type in the Organization folder with no explicit tab. It has
        /// three properties in an "email" group: a mandatory title, the address text and a primary
        /// flag, keyed by Identifiers.Email indexes 1 to 3.
        /// </summary>
        public static bool CreateEmailDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // The same try/catch pattern applies: any thrown exception becomes a false return.
            try
            {
                // Document Type
                DocumentTypeDto dto = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.Email[0],
                    Name = Identifiers.Email.Name,
                    Alias = Identifiers.Email.Alias,
                    Description = "Email address",
                    Icon = "icon-inbox",
                    IsElement = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Organization"]
                };
                // The base wraps the DTO before any property is added. Email sets no VaryByCulture
                // on the DTO or on any property, unlike the menu item.
                DocumentTypeBase documentTypeBase = new(dto);
                // An invalid base stops the method before the first AddPropertyType call.
                if (documentTypeBase.IsValid == false) return false;

                // Section: Email
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.Email[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "email",
                    GroupName = "Email",
                    Alias = "title",
                    Name = "Title",
                    Description = "Name for this email address (e.g. Support)",
                    SortOrder = 0
                });

                // The address is a plain TextBox with no DataType given and no Mandatory flag.
                // Only the title is required in this type, so an item may be saved with an empty
                // address.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.Email[2],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "email",
                    GroupName = "Email",
                    Alias = "emailAddress",
                    Name = "Email Address",
                    Description = "",
                    SortOrder = 1
                });

                // The primary flag uses the ToggleDisabled data type with Integer storage. Nothing
                // here stops two email items from both being marked primary; the flag is only a
                // stored value.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.Email[3],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "email",
                    GroupName = "Email",
                    Alias = "primaryEmailAddress",
                    Name = "Primary Email Address",
                    Description = "Is the primary email address",
                    SortOrder = 2
                });

                // Save document type
                documentTypeBase.Save();

                // Success requires both validation and a Save that does not throw.
                return true;
            }
            catch
            {
                // Exceptions from the data type lookup, property adds or Save all end here.
                return false;
            }
        }

        /// <summary>
        /// Creates the mailing address element type with twelve properties split between two
        /// groups. "MailingAddress" holds the title, primary flag and address lines with sort
        /// orders 0 to 8. "contactInformation" holds two block lists with sort orders 0 and 1. Sort
        /// order restarts at 0 in each group.
        /// </summary>
        public static bool CreateMailingAddressDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // Any exception, including one from the two block list data type lookups near the end,
            // makes the method return false.
            try
            {
                // Document Type
                DocumentTypeDto dto = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.MailingAddress[0],
                    Name = Identifiers.MailingAddress.Name,
                    Alias = Identifiers.MailingAddress.Alias,
                    Description = "Physical mailing address",
                    Icon = "icon-mailbox",
                    IsElement = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Organization"]
                };
                // The DTO puts this type in the same Organization folder as the email and
                // telephone types, whose items its block lists hold.
                DocumentTypeBase documentTypeBase = new(dto);
                // If the base is invalid, none of the twelve properties are added.
                if (documentTypeBase.IsValid == false) return false;

                // Section: MailingAddress
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MailingAddress[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "MailingAddress",
                    GroupName = "Mailing Address",
                    Mandatory = true,
                    Alias = "title",
                    Name = "Title",
                    Description = "Name of this location (e.g. Corporate Headquarters)",
                    SortOrder = 0
                });

                // The primary flag comes second, before the address fields, and uses
                // ToggleDisabled with Integer storage like the other primary flags.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MailingAddress[2],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "MailingAddress",
                    GroupName = "Mailing Address",
                    Alias = "primaryMailingAddress",
                    Name = "Primary Mailing Address",
                    Description = "Is the primary location for the organization",
                    SortOrder = 1
                });

                // Country is a free TextBox rather than a picker, stored as Nvarchar, and is not
                // mandatory.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MailingAddress[3],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "MailingAddress",
                    GroupName = "Mailing Address",
                    Alias = "country",
                    Name = "Country",
                    Description = "",
                    SortOrder = 2
                });

                // The street address is the first of three line fields. Their sort orders 3, 4 and
                // 5 set the order in which they appear within the group.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MailingAddress[4],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "MailingAddress",
                    GroupName = "Mailing Address",
                    Alias = "streetAddress",
                    Name = "Street Address",
                    Description = "",
                    SortOrder = 3
                });

                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MailingAddress[5],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "MailingAddress",
                    GroupName = "Mailing Address",
                    Alias = "streetAddressLine2",
                    Name = "Street Address (Line 2)",
                    Description = "",
                    SortOrder = 4
                });

                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MailingAddress[6],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "MailingAddress",
                    GroupName = "Mailing Address",
                    Alias = "streetAddressLine3",
                    Name = "Street Address (Line 3)",
                    Description = "",
                    SortOrder = 5
                });

                // City follows the street lines with sort order 6.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MailingAddress[7],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "MailingAddress",
                    GroupName = "Mailing Address",
                    Alias = "city",
                    Name = "City",
                    Description = "",
                    SortOrder = 6
                });

                // The state or province field is free text, so no list of regions is enforced.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MailingAddress[8],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "MailingAddress",
                    GroupName = "Mailing Address",
                    Alias = "stateProvince",
                    Name = "State / Province",
                    Description = "",
                    SortOrder = 7
                });

                // The postal code is stored as Nvarchar text, which keeps leading zeros and
                // letters, and it closes the first group with sort order 8.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MailingAddress[9],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "MailingAddress",
                    GroupName = "Mailing Address",
                    Alias = "postalCode",
                    Name = "Postal Code",
                    Description = "",
                    SortOrder = 8
                });

                // Section: Telephone Numbers
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MailingAddress[10],
                    PropertyEditorAlias = "Umbraco.BlockList",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.BlockListTelephoneNumbers),
                    ValueStorageType = ValueStorageType.Ntext,
                    GroupAlias = "contactInformation",
                    GroupName = "Contact Information",
                    Alias = "telephoneNumbers",
                    Name = "Telephone Numbers",
                    Description = "",
                    SortOrder = 0
                });

                // Section: Email Addresses
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.MailingAddress[11],
                    PropertyEditorAlias = "Umbraco.BlockList",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.BlockListEmailAddresses),
                    ValueStorageType = ValueStorageType.Ntext,
                    GroupAlias = "contactInformation",
                    GroupName = "Contact Information",
                    Alias = "emailAddresses",
                    Name = "Email Addresses",
                    Description = "",
                    SortOrder = 1
                });

                // Save document type
                documentTypeBase.Save();

                // True means all twelve property adds and Save completed without throwing.
                return true;
            }
            catch
            {
                // A failure at any point, such as a missing block list data type, ends here as
                // false.
                return false;
            }
        }

        /// <summary>
        /// Creates the social network element type. The "account" group holds a mandatory network
        /// choice from a flexible dropdown, an account name and a site name. The "api" group holds
        /// three text fields for key, secret and bearer token, and its sort orders restart at 0.
        /// </summary>
        public static bool CreateSocialNetworkDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // Any exception during construction or save is turned into false.
            try
            {
                // Document Type
                DocumentTypeDto dto = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.SocialNetwork[0],
                    Name = Identifiers.SocialNetwork.Name,
                    Alias = Identifiers.SocialNetwork.Alias,
                    Description = "Organization social network account",
                    Icon = "icon-share",
                    IsElement = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Organization"]
                };
                // The DTO puts the type in the Organization folder, does not vary by culture, and
                // adds no tab.
                DocumentTypeBase documentTypeBase = new(dto);
                // An invalid base means neither group gets any property.
                if (documentTypeBase.IsValid == false) return false;

                // Section: Account
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.SocialNetwork[1],
                    PropertyEditorAlias = "Umbraco.DropDown.Flexible",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.DropdownSocialNetwork),
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "account",
                    GroupName = "Account",
                    Mandatory = true,
                    Alias = "socialNetwork",
                    Name = "Social Network",
                    Description = "",
                    SortOrder = 0
                });

                // The account name is optional text. Its description lets it hold a user, page or
                // channel ID, so its format is not checked here.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.SocialNetwork[2],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "account",
                    GroupName = "Account",
                    Alias = "accountName",
                    Name = "Account Name",
                    Description = "User/account/page name or channel ID",
                    SortOrder = 1
                });

                // The alias is "sitename", in lowercase, unlike the camelCase aliases around it,
                // and code that reads the value must use that exact alias.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.SocialNetwork[3],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "account",
                    GroupName = "Account",
                    Alias = "sitename",
                    Name = "Site Name",
                    Description = "Some networks use a site name for a web account (e.g. Twitter/X).",
                    SortOrder = 2
                });

                // Section: API
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.SocialNetwork[4],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "api",
                    GroupName = "API",
                    Alias = "apiKey",
                    Name = "API Key",
                    Description = "",
                    SortOrder = 0
                });

                // The API secret is a TextBox stored as Nvarchar in the "api" group with sort
                // order 1.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.SocialNetwork[5],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "api",
                    GroupName = "API",
                    Alias = "apiSecret",
                    Name = "API Secret",
                    Description = "",
                    SortOrder = 1
                });

                // The bearer token is the third API field. Like the other two it is optional and
                // not culture-varying.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.SocialNetwork[6],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "api",
                    GroupName = "API",
                    Alias = "apiBearerToken",
                    Name = "Bearer Token",
                    Description = "",
                    SortOrder = 2
                });

                // Save document type
                documentTypeBase.Save();

                // Reached only when validation and Save both succeed.
                return true;
            }
            catch
            {
                // Any thrown exception is reported only as false.
                return false;
            }
        }

        /// <summary>
        /// Creates the telephone element type, with the same layout as the email type: a mandatory
        /// title, the number text and a primary flag in one "telephone" group, keyed by
        /// Identifiers.Telephone indexes 1 to 3.
        /// </summary>
        public static bool CreateTelephoneDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // Exceptions anywhere in the build are caught and returned as false.
            try
            {
                // Document Type
                DocumentTypeDto dto = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.Telephone[0],
                    Name = Identifiers.Telephone.Name,
                    Alias = Identifiers.Telephone.Alias,
                    Description = "Telephone number",
                    Icon = "icon-phone",
                    IsElement = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Organization"]
                };
                // The base wraps the DTO before any property is added. No tab is added for this
                // type.
                DocumentTypeBase documentTypeBase = new(dto);
                // An invalid base stops the method before any property is added.
                if (documentTypeBase.IsValid == false) return false;

                // Section: Telephone
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.Telephone[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "telephone",
                    GroupName = "Telephone",
                    Mandatory = true,
                    Alias = "title",
                    Name = "Title",
                    Description = "Name for this telephone number (e.g. Toll-Free)",
                    SortOrder = 0
                });

                // The number is free text with no pattern enforced here, so formats such as "+1
                // 555 0100" or "555-0100" are both accepted as typed.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.Telephone[2],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    GroupAlias = "telephone",
                    GroupName = "Telephone",
                    Alias = "telephoneNumber",
                    Name = "Telephone Number",
                    Description = "",
                    SortOrder = 1
                });

                // The primary flag reuses the ToggleDisabled data type with Integer storage, with
                // sort order 2 after title and number.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.Telephone[3],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "telephone",
                    GroupName = "Telephone",
                    Alias = "primaryTelephoneNumber",
                    Name = "Primary Telephone Number",
                    Description = "Is the primary telephone number",
                    SortOrder = 2
                });

                // Save document type
                documentTypeBase.Save();

                // True only when every step, Save included, finished without throwing.
                return true;
            }
            catch
            {
                // Failures from lookup, property adds or Save all come here.
                return false;
            }
        }

        /// <summary>
        /// Creates the path redirect element type with a "content" tab and four properties:
        /// mandatory source and destination paths, a mandatory status code from a radio list, and a
        /// flag to keep the query string. Its folder is "Entities" itself rather than a subfolder
        /// of it.
        /// </summary>
        public static bool CreatePathRedirectDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // As in the other methods, any exception becomes a false return.
            try
            {
                // Document Type
                DocumentTypeDto dto = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.PathRedirect[0],
                    Name = Identifiers.PathRedirect.Name,
                    Alias = Identifiers.PathRedirect.Alias,
                    Description = "Path redirect type",
                    Icon = "icon-directions",
                    IsElement = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities"]
                };
                // The DTO has IsElement set and no VaryByCulture, so redirect values are shared
                // across cultures.
                DocumentTypeBase documentTypeBase = new(dto);
                // Returning here skips the tab as well as the properties.
                if (documentTypeBase.IsValid == false) return false;

                // Add Tab
                documentTypeBase.AddContentTab("content", "Content");

                // Section: Content
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.PathRedirect[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "source",
                    Name = "Source",
                    Description = "No query string (e.g. /example/page)",
                    SortOrder = 0
                });

                // Per its description, the destination may carry its own query string, for example
                // /example/test?x=1, while the source is described as having none.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.PathRedirect[2],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "destination",
                    Name = "Destination",
                    Description = "With or without a query string (e.g. /example/newpage or /example/test?x=1)",
                    SortOrder = 1
                });

                // The code is picked from the RadioListRedirectType data type and stored as
                // Nvarchar text. The description offers 301 and 302, and the same data type is
                // reused by the domain redirect type.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.PathRedirect[3],
                    PropertyEditorAlias = "Umbraco.RadioButtonList",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.RadioListRedirectType),
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "code",
                    Name = "Code",
                    Description = "Use code 301 (permanent) or 302 (temporary)",
                    SortOrder = 2
                });

                // The keepQueryString flag uses ToggleDisabled with Integer storage and is the
                // only optional property in this type.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.PathRedirect[4],
                    PropertyEditorAlias = "Umbraco.TrueFalse",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.ToggleDisabled),
                    ValueStorageType = ValueStorageType.Integer,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "keepQueryString",
                    Name = "Keep Query String",
                    Description = "Append query string parameters to the destination",
                    SortOrder = 3
                });

                // Save document type
                documentTypeBase.Save();

                // True requires validation, all four property adds and Save to succeed.
                return true;
            }
            catch
            {
                // Exceptions surface to callers only as false.
                return false;
            }
        }

        /// <summary>
        /// Creates the domain redirect element type in the Platform subfolder, with a "content" tab
        /// holding a mandatory source host, destination host and status code. Its DTO description
        /// is an empty string.
        /// </summary>
        public static bool CreateDomainRedirectDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // Any exception in the steps below is caught and returned as false.
            try
            {
                // Document Type
                DocumentTypeDto dto = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.DomainRedirect[0],
                    Name = Identifiers.DomainRedirect.Name,
                    Alias = Identifiers.DomainRedirect.Alias,
                    Description = "",
                    Icon = "icon-globe",
                    IsElement = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Platform"]
                };
                // The DTO sets IsElement and the Platform folder path, with no culture variation.
                DocumentTypeBase documentTypeBase = new(dto);
                // An invalid base stops the method before the tab is added.
                if (documentTypeBase.IsValid == false) return false;

                // Add Tab
                documentTypeBase.AddContentTab("content", "Content");

                // Section: Content
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.DomainRedirect[1],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "source",
                    Name = "Source",
                    Description = "e.g. www.example.com"
                });

                // The destination is a host, such as example.com, with sort order 1, written as
                // free text with no host format check here.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.DomainRedirect[2],
                    PropertyEditorAlias = "Umbraco.TextBox",
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "destination",
                    Name = "Destination",
                    Description = "e.g. example.com",
                    SortOrder = 1
                });

                // The code shares the RadioListRedirectType data type with the path redirect type
                // and is mandatory, with sort order 2.
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.DomainRedirect[3],
                    PropertyEditorAlias = "Umbraco.RadioButtonList",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.RadioListRedirectType),
                    ValueStorageType = ValueStorageType.Nvarchar,
                    Mandatory = true,
                    GroupAlias = "content",
                    GroupName = "Content",
                    Alias = "code",
                    Name = "Code",
                    Description = "Use code 301 (permanent) or 302 (temporary)",
                    SortOrder = 2
                });

                // Save document type
                documentTypeBase.Save();

                // Reached once Save returns without throwing.
                return true;
            }
            catch
            {
                // All failures collapse to false here.
                return false;
            }
        }

        /// <summary>
        /// Creates the shared block document type, which sets VaryByCulture but not IsElement, in
        /// the "Shared Blocks" folder. It holds one block list property, keyed by
        /// Identifiers.SharedBlock index 1, for content blocks that can be reused as a single item.
        /// </summary>
        public static bool CreateSharedBlockDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // Any exception, including a failed lookup of the content blocks data type, returns
            // false.
            try
            {
                // Document Type
                DocumentTypeDto dto = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.SharedBlock[0],
                    Name = Identifiers.SharedBlock.Name,
                    Alias = Identifiers.SharedBlock.Alias,
                    Description = "One or more content blocks shared as a single item",
                    Icon = "icon-box-open",
                    VaryByCulture = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Shared Blocks"]
                };
                // No tab is added, so the single property goes straight into the "sharedBlocks"
                // group.
                DocumentTypeBase documentTypeBase = new(dto);
                // If the base is invalid, the block list property is never added.
                if (documentTypeBase.IsValid == false) return false;

                // Section: Shared Blocks
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.SharedBlock[1],
                    PropertyEditorAlias = "Umbraco.BlockList",
                    DataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.BlockListContentBlocks),
                    ValueStorageType = ValueStorageType.Ntext,
                    GroupAlias = "sharedBlocks",
                    GroupName = "Shared Blocks",
                    Alias = "contentBlocks",
                    Name = "Content Blocks",
                    Description = "Add one or more blocks to share as a single item",
                    SortOrder = 0,
                });

                // Save document type
                documentTypeBase.Save();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the category document type, which varies by culture and is not marked as an
        /// element. It has a "category" tab with one culture-varying MultipleTextstring property,
        /// "segments", whose description says colons in the name create segments.
        /// </summary>
        public static bool CreateCategoryDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // The data type lookup is the first statement inside the try, so if it throws, nothing
            // else is built and false is returned.
            try
            {
                // Document Type
                IDataType dataType = UmbracoSchemaDataTypeHelpers.GetDataType(dataTypeService, Identifiers.CategoriesMultipleTextStrings[0]);

                // The data type was fetched before this DTO, using element 0 of
                // Identifiers.CategoriesMultipleTextStrings, while the other methods pass an
                // Identifiers entry to GetDataType directly. Index 0 of Identifiers.Category keys
                // the type itself.
                DocumentTypeDto dto = new()
                {
                    ContentTypeService = contentTypeService,
                    Key = Identifiers.Category[0],
                    Name = Identifiers.Category.Name,
                    Alias = Identifiers.Category.Alias,
                    Description = "Text snippet that can be used for categorizing your content",
                    Icon = "icon-tag",
                    VaryByCulture = true,
                    ContainerPath = ["Settings", "Jalsanex", "Entities", "Categories"]
                };
                // The base is built from a DTO with VaryByCulture set, matching the
                // culture-varying segments property added below.
                DocumentTypeBase documentTypeBase = new(dto);
                // When invalid, the prefetched data type goes unused and nothing is added.
                if (documentTypeBase.IsValid == false) return false;

                // Add Tab
                documentTypeBase.AddContentTab("category", "Category");

                // Section: Category
                documentTypeBase.AddPropertyType(new PropertyTypeDto()
                {
                    Key = Identifiers.Category[1],
                    PropertyEditorAlias = "Umbraco.MultipleTextstring",
                    DataType = dataType,
                    ValueStorageType = ValueStorageType.Ntext,
                    VaryByCulture = true,
                    Mandatory = false,
                    GroupAlias = "category",
                    GroupName = "Category",
                    Alias = "segments",
                    Name = "Segments",
                    Description = "Use colons in the name to dynamically create these segments",
                    SortOrder = 0
                });

                // Save document type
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
