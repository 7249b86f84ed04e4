/*
 * Builds the Settings document type and seeds the starting content tree, using extension methods
 * on Umbraco's content type and content services. The document type is described in a
 * DocumentTypeDto and wrapped in DocumentTypeBase. It then gets three tabs with nested groups and
 * twelve properties, and is saved once at the end. The content methods find root nodes by document
 * type alias, then create, save and publish nodes either at the root or under the home page. The
 * Settings, Page Not Found and XML site map methods return false when no home page exists at root,
 * so CheckCreateHomePageNode has to succeed first; every method reports failure as false instead
 * of throwing.
 */
using Microsoft.AspNetCore.Http;
using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Models.Schema;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;

namespace Jalsanex.Helpers.Schema;

// Create Umbraco schema like document types, media types, and data types
public static partial class UmbracoSchema
{

    //
    // Document Types
    //

    /// <summary>
    /// Create global web application settings like caching, security, and redirects
    /// </summary>
    public static bool CreateSettingsDocType(this IContentTypeService contentTypeService,
        IDataTypeService dataTypeService)
    {
        // Any exception thrown while building or saving the type is caught and becomes a false
        // result, so callers learn only success or failure, not the cause.
        try
        {
            // The six allowed child types are looked up by identifier at this moment, and a type
            // that does not exist yet gets Guid.Empty as its key, so those document types need to
            // exist before this runs for the keys to point at them. Sort orders 0 to 5 set the
            // order in which the children are listed.
            var documentType = new DocumentTypeDto()
            {
                ContentTypeService = contentTypeService,
                ContainerPath = ["Settings", "Jalsanex"],
                Key = Identifiers.Settings[0],
                Name = Identifiers.Settings.Name,
                Alias = Identifiers.Settings.Alias,
                Description = "Web application settings for caching, security, redirects, and more",
                Icon = "icon-settings",
                AllowedContentTypes =
                [
                    new ContentTypeSort()
                        { Alias = Identifiers.Categories.Alias, SortOrder = 0, Key = contentTypeService.GetDocumentType(Identifiers.Categories)?.Key ?? Guid.Empty },

                    new ContentTypeSort()
                        { Alias = Identifiers.Forms.Alias, SortOrder = 1, Key = contentTypeService.GetDocumentType(Identifiers.Forms)?.Key ?? Guid.Empty },

                    new ContentTypeSort()
                        { Alias = Identifiers.Menus.Alias, SortOrder = 2, Key = contentTypeService.GetDocumentType(Identifiers.Menus)?.Key ?? Guid.Empty },

                    new ContentTypeSort()
                        { Alias = Identifiers.Organization.Alias, SortOrder = 3, Key = contentTypeService.GetDocumentType(Identifiers.Organization)?.Key ?? Guid.Empty },

                    new ContentTypeSort()
                        { Alias = Identifiers.SharedBlocks.Alias, SortOrder = 4, Key = contentTypeService.GetDocumentType(Identifiers.SharedBlocks)?.Key ?? Guid.Empty },

                    new ContentTypeSort()
                        { Alias = Identifiers.ShortCodes.Alias, SortOrder = 5, Key = contentTypeService.GetDocumentType(Identifiers.ShortCodes)?.Key ?? Guid.Empty }
                ]
            };

            // All later tab and property calls go through this wrapper, which is saved once after
            // the last property has been added.
            var docType = new DocumentTypeBase(documentType);
            if (!docType.IsValid)
            {
                // Stops before any tab or property is added when the wrapper reports the DTO as
                // invalid; DocumentTypeBase decides what counts as invalid.
                return false;
            }

            /* Caching Tab/Group */

            docType.AddContentTab(
                alias: "caching",
                name: "Caching"
            );

            // Keys come from Identifiers.Settings by position: index 0 went to the document type,
            // and indexes 1 to 12 go to the properties in the order they are added, each index
            // used once. The integer editor is paired with Integer storage; by its description,
            // zero or an empty value means no caching.
            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[1],
                PropertyEditorAlias = "Umbraco.Integer", // Aka Numeric
                ValueStorageType = ValueStorageType.Integer,
                GroupAlias = "caching",
                GroupName = "Caching",
                Alias = "platformCacheSeconds",
                Name = "Platform Cache Seconds",
                Description = "Number of seconds to cache platform assets like JS and CSS; zero or empty means do not cache",
                SortOrder = 0
            });

            // SortOrder starts again at 0 inside each group, so this second caching property takes
            // 1 and is listed below platformCacheSeconds.
            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[2],
                PropertyEditorAlias = "Umbraco.Integer", // Aka Numeric
                ValueStorageType = ValueStorageType.Integer,
                GroupAlias = "caching",
                GroupName = "Caching",
                Alias = "contentCacheSeconds",
                Name = "Content Cache Seconds",
                Description = "Number of seconds to cache web page content; zero or empty means do not cache",
                SortOrder = 1
            });

            // Unlike the two integer fields, this property names a configured data type, fetched
            // from the data type service by its identifier, together with the
            // MakeRestCallPropertyEditor alias; its value is stored as Ntext.
            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[3],
                PropertyEditorAlias = "MakeRestCallPropertyEditor",
                DataType = dataTypeService.GetDataType(Identifiers.MakeRestCallClearCaches),
                ValueStorageType = ValueStorageType.Ntext,
                GroupAlias = "caching",
                GroupName = "Caching",
                Alias = "clearCaches",
                Name = "Clear Caches",
                Description = "Clear all block and page head caches",
                SortOrder = 2
            });

            /* Security Tab/Group */

            docType.AddContentTab(
                alias: "security",
                name: "Security"
            );

            // Site Access

            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[4],
                PropertyEditorAlias = "Umbraco.BlockList",
                DataType = dataTypeService.GetDataType(Identifiers.BlockListSiteAccessKeys),
                ValueStorageType = ValueStorageType.Ntext,
                GroupAlias = "security/siteAccess",
                GroupName = "Site Access",
                Alias = "siteAccessKeys",
                Name = "Site Access Keys",
                Description = "When keys are added, the web platform is not accessible unless the visitor uses a URL with the site key; useful for staging site access",
                SortOrder = 0
            });

            // The group alias "security/siteAccess" places this group inside the security tab,
            // following Umbraco's tab/group alias path. The label editor shows the stored text
            // read-only, so editors see the value but cannot type into it.
            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[5],
                PropertyEditorAlias = "Umbraco.Label",
                DataType = dataTypeService.GetDataType(Identifiers.LabelLongString),
                ValueStorageType = ValueStorageType.Ntext,
                GroupAlias = "security/siteAccess",
                GroupName = "Site Access",
                Alias = "validSiteAccessKeyURLs",
                Name = "Valid Access Key URLs",
                Description = "Usable site access key URLs based on configured domains and expiration dates",
                SortOrder = 1
            });

            // HTTP Headers

            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[6],
                PropertyEditorAlias = "Umbraco.TextArea",
                ValueStorageType = ValueStorageType.Ntext,
                GroupAlias = "security/httpHeaders",
                GroupName = "HTTP Headers",
                Alias = "contentSecurityPolicy",
                Name = "Content Security Policy",
                Description = "Value for the \"Content-Security-Policy\" HTTP header",
                SortOrder = 0
            });

            // The HTTP headers group starts its own SortOrder sequence at 0. Text box values use
            // Nvarchar storage, while the longer policy text above uses Ntext.
            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[7],
                PropertyEditorAlias = "Umbraco.TextBox",
                ValueStorageType = ValueStorageType.Nvarchar,
                GroupAlias = "security/httpHeaders",
                GroupName = "HTTP Headers",
                Alias = "strictTransportSecurity",
                Name = "Strict Transport Security",
                Description = "Value for the \"Strict-Transport-Security\" (HSTS) HTTP header; **only used for production**",
                SortOrder = 1
            });

            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[8],
                PropertyEditorAlias = "Umbraco.TextBox",
                ValueStorageType = ValueStorageType.Nvarchar,
                GroupAlias = "security/httpHeaders",
                GroupName = "HTTP Headers",
                Alias = "xFrameOptions",
                Name = "X Frame Options",
                Description = "Value for the \"X-Frame-Options\" HTTP header",
                SortOrder = 2
            });

            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[9],
                PropertyEditorAlias = "Umbraco.TextBox",
                ValueStorageType = ValueStorageType.Nvarchar,
                GroupAlias = "security/httpHeaders",
                GroupName = "HTTP Headers",
                Alias = "xContentTypeOptions",
                Name = "X Content Type Options",
                Description = "Value for the \"X-Content-Type-Options\" HTTP header",
                SortOrder = 3
            });

            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[10],
                PropertyEditorAlias = "Umbraco.TextBox",
                ValueStorageType = ValueStorageType.Nvarchar,
                GroupAlias = "security/httpHeaders",
                GroupName = "HTTP Headers",
                Alias = "xXSSProtection",
                Name = "X XSS Protection",
                Description = "Value for the \"X-Xss-Protection\" HTTP header",
                SortOrder = 4
            });

            /* Redirects Tab/Group */

            docType.AddContentTab(
                alias: "redirects",
                name: "Redirects"
            );

            // Redirect to HTTPS

            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[11],
                PropertyEditorAlias = "Umbraco.TrueFalse",
                DataType = dataTypeService.GetDataType(Identifiers.ToggleDisabled),
                ValueStorageType = ValueStorageType.Integer,
                GroupAlias = "redirects",
                GroupName = "Redirects",
                Alias = "redirectToHTTPS",
                Name = "Redirect to HTTPS",
                Description = "Force https with a 301 redirect when not using HSTS (Security Tab); **Only applies to production**",
                SortOrder = 0
            });

            // Path Redirects

            docType.AddPropertyType(new PropertyTypeDto()
            {
                Key = Identifiers.Settings[12],
                PropertyEditorAlias = "Umbraco.BlockList",
                DataType = dataTypeService.GetDataType(Identifiers.BlockListPathRedirects),
                ValueStorageType = ValueStorageType.Ntext,
                GroupAlias = "redirects",
                GroupName = "Redirects",
                Alias = "pathRedirects",
                Name = "Path Redirects",
                Description = "Redirect visitors to a new path; useful when pages are moved or when migrating from an old website\n\n**Browsers cache these redirects so clear your cache or use a private browser window to test the removal of a redirect**",
                SortOrder = 1
            });

            // Save the document type

            docType.Save();

            // Reached only after Save returns without throwing.
            return true;

        }
        catch
        {

            // Covers exceptions from the child type and data type lookups, from the wrapper calls
            // and from Save alike.
            return false;

        }
    }

    //
    // Content
    //

    public static bool CheckCreatePlatformSettingsNode(this IContentService contentService)
    {
        try
        {

            // Root nodes are matched on their document type alias, compared case-insensitively by
            // InvariantEquals, not on the node name, so renaming the node does not lead to a
            // second one being created.
            var settingsNode = contentService.GetRootContent().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals(Identifiers.PlatformSettings.Alias));
            // An existing node counts as success, so repeated calls leave this node alone.
            if (settingsNode is not null)
            {
                return true;
            }

            // Create, Save, and Publish
            settingsNode = contentService.Create(Identifiers.PlatformSettings.Name, -1, Identifiers.PlatformSettings.Alias);
            // The -1 parent id puts the node at the content root. It is saved first so it exists
            // in the database, then published for every culture through the "*" wildcard.
            contentService.Save(settingsNode);
            contentService.Publish(settingsNode, ["*"]);

            return true;

        }
        catch
        {

            // Reached when Create, Save or Publish throws; a node already saved before a failing
            // publish stays saved but unpublished.
            return false;

        }
    }

    /// <summary>
    /// Looks for a root node of the home page type and creates one only when none is found, using
    /// the same create, save and publish sequence as the platform settings node.
    /// </summary>
    public static bool CheckCreateHomePageNode(this IContentService contentService, IDomainService domainService, ILanguageService languageService, IHttpContextAccessor httpContextAccessor)
    {
        try
        {

            var homePageNode = contentService.GetRootContent().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals(Identifiers.HomePage.Alias));
            if (homePageNode is not null)
            {
                return true;
            }

            // Create, Save, and Publish
            homePageNode = contentService.Create(Identifiers.HomePage.Name, -1, Identifiers.HomePage.Alias);
            // As with the platform settings node, -1 places it at the root, which is where the
            // Settings, Page Not Found and XML site map methods look for it.
            contentService.Save(homePageNode);
            contentService.Publish(homePageNode, ["*"]);

            return true;

        }
        catch
        {

            return false;

        }
    }

    /// <summary>
    /// Requires the home page at root and builds a Settings node under it with six children, whose
    /// document types match the AllowedContentTypes list in CreateSettingsDocType. There is no
    /// lookup for an existing Settings node, so each successful call adds a new Settings subtree.
    /// </summary>
    public static bool CheckCreateSettingsNode(this IContentService contentService, ILanguageService languageService)
    {
        try
        {

            var homePageNode = contentService.GetRootContent().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals(Identifiers.HomePage.Alias));
            if (homePageNode is null)
            {
                // With no home page there is no parent to attach to, so nothing is created and
                // false is returned.
                return false;
            }

            // Create, Save, and Publish
            var settingsNode = contentService.Create(Identifiers.Settings.Name, homePageNode.Id, Identifiers.Settings.Alias);
            // The Settings node is saved before its children are created because they use
            // settingsNode.Id as their parent, and that id is only assigned once the node is
            // persisted.
            contentService.Save(settingsNode);
            contentService.Publish(settingsNode, ["*"]);

            // Create, Save, and Publish
            var categoriesNode = contentService.Create(Identifiers.Categories.Name, settingsNode.Id, Identifiers.Categories.Alias);
            // Each child repeats the create, save and publish sequence under settingsNode.Id, one
            // node at a time, so an exception stops the remaining children from being created.
            contentService.Save(categoriesNode);
            contentService.Publish(categoriesNode, ["*"]);

            // Create, Save, and Publish
            var formsNode = contentService.Create(Identifiers.Forms.Name, settingsNode.Id, Identifiers.Forms.Alias);
            contentService.Save(formsNode);
            contentService.Publish(formsNode, ["*"]);

            // Create, Save, and Publish
            var menusNode = contentService.Create(Identifiers.Menus.Name, settingsNode.Id, Identifiers.Menus.Alias);
            contentService.Save(menusNode);
            contentService.Publish(menusNode, ["*"]);

            // Create, Save, and Publish
            var organizationNode = contentService.Create(Identifiers.Organization.Name, settingsNode.Id, Identifiers.Organization.Alias);
            // Only this child gets a name set for each installed language, so every culture has a
            // name before the "*" publish below. GetAllAsync is waited on synchronously through
            // Result.
            foreach (var language in languageService.GetAllAsync().Result)
            {
                organizationNode.SetCultureName(Identifiers.Organization.Name, language.IsoCode);
            }

            contentService.Save(organizationNode);
            contentService.Publish(organizationNode, ["*"]);

            // Create, Save, and Publish
            var sharedBlocksNode = contentService.Create(Identifiers.SharedBlocks.Name, settingsNode.Id, Identifiers.SharedBlocks.Alias);
            contentService.Save(sharedBlocksNode);
            contentService.Publish(sharedBlocksNode, ["*"]);

            // Create, Save, and Publish
            var shortCodesNode = contentService.Create(Identifiers.ShortCodes.Name, settingsNode.Id, Identifiers.ShortCodes.Alias);
            contentService.Save(shortCodesNode);
            contentService.Publish(shortCodesNode, ["*"]);

            // Reached only after all seven nodes have been saved and published.
            return true;

        }
        catch
        {

            // A failure partway through leaves the nodes created before it in place, since nothing
            // here removes them, and a later call adds another Settings node next to the partial
            // one.
            return false;

        }
    }

    /// <summary>
    /// Places the not-found page directly under the home page. Like the Settings method, it returns
    /// false without a home page and does not check for an existing page, so each successful call
    /// adds one more.
    /// </summary>
    public static bool CheckCreatePageNotFoundNode(this IContentService contentService)
    {
        try
        {

            var homePageNode = contentService.GetRootContent().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals(Identifiers.HomePage.Alias));
            if (homePageNode is null)
            {
                return false;
            }

            // Create, Save, and Publish
            var pageNotFoundNode = contentService.Create(Identifiers.PageNotFound.Name, homePageNode.Id, Identifiers.PageNotFound.Alias);
            // Saving first gives the node its id and stored state, then "*" publishes it for all
            // cultures.
            contentService.Save(pageNotFoundNode);
            contentService.Publish(pageNotFoundNode, ["*"]);

            return true;

        }
        catch
        {

            return false;

        }
    }

    /// <summary>
    /// Follows the same pattern as CheckCreatePageNotFoundNode, creating the XML site map node as a
    /// child of the home page.
    /// </summary>
    public static bool CheckCreateXmlSiteMapNode(this IContentService contentService)
    {
        try
        {

            // Only root nodes are searched, so a home page nested below another node is not found
            // and the method returns false.
            var homePageNode = contentService.GetRootContent().FirstOrDefault(c => c.ContentType.Alias.InvariantEquals(Identifiers.HomePage.Alias));
            if (homePageNode is null)
            {
                return false;
            }

            // Create, Save, and Publish
            var xmlSiteMapNode = contentService.Create(Identifiers.XmlSiteMap.Name, homePageNode.Id, Identifiers.XmlSiteMap.Alias);
            contentService.Save(xmlSiteMapNode);
            contentService.Publish(xmlSiteMapNode, ["*"]);

            return true;

        }
        catch
        {

            // Any exception during the lookup, create, save or publish steps becomes false.
            return false;

        }
    }
}
