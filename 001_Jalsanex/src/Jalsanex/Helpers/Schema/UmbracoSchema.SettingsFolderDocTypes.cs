/*
 * Builds the document types for the settings area of the Umbraco back office, each as an extension
 * method on IContentTypeService. Every method follows the same path: fill a DocumentTypeDto with
 * its container path, key, name, alias, icon and flags, wrap it in DocumentTypeBase, return false
 * if IsValid fails, add tabs and property types, then Save. Allowed child types are looked up by
 * key through GetDocumentType and fall back to Guid.Empty when that type is not found, so the
 * order in which callers run these methods decides whether those keys resolve. Every method
 * catches any exception and reports it only as false.
 */
using System;

using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;

using Jalsanex.Helpers.Schema.Helpers;
using Jalsanex.Models.Schema;

namespace Jalsanex.Helpers.Schema
{
	public static partial class UmbracoSchema
	{
		/// <summary>
		/// Creates the category group type, which may hold other category groups and categories. It
		/// saves first, reloads the saved type by key, and only then sets its allowed children,
		/// because the type lists itself as a child and its own key can only be looked up once it
		/// exists. It returns false if validation fails, the reload finds nothing, the update is
		/// not successful, or anything throws.
		/// </summary>
		public static bool CreateCategoryGroupDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
		{
			try
			{
				var item = new DocumentTypeDto
				{
					ContentTypeService = contentTypeService,

					ContainerPath = [ "Settings", "Jalsanex", "Entities", "Categories" ],

					Key = Identifiers.CategoryGroup[0],

					Name = Identifiers.CategoryGroup.Name,
					Alias = Identifiers.CategoryGroup.Alias,
					Description = "Category groups are used to organize collections of categories",
					Icon = "icon-tags",

					EnableListView = true,
					VaryByCulture = true,
				};

				var documentType = new DocumentTypeBase(item);

				// The check runs before anything is written, so an invalid definition leaves the
				// schema untouched.
				if (!documentType.IsValid)
				{
					return false;
				}

				documentType.Save();

				// Reloads the stored type by key so the allowed children are set on what the
				// service actually saved; null means the save did not produce a type under that
				// key.
				var actualDocumentType = contentTypeService.GetDocumentType(documentType.Key);

				if (actualDocumentType is null)
				{
					return false;
				}

				// Sort order 0 puts category groups before categories in the list of allowed
				// children, so a group can nest further groups as well as hold its categories.
				actualDocumentType.AllowedContentTypes = [
					new ContentTypeSort
					{
						Alias = Identifiers.CategoryGroup.Alias,
						SortOrder = 0,
						Key = contentTypeService.GetDocumentType(Identifiers.CategoryGroup)?.Key ?? Guid.Empty,
					},
					new ContentTypeSort
					{
						Alias = Identifiers.Category.Alias,
						SortOrder = 1,
						Key = contentTypeService.GetDocumentType(Identifiers.Category)?.Key ?? Guid.Empty,
					}
				];

				// UpdateAsync is waited on and its result is returned, so a failed update reports
				// false and any exception from it is caught by the surrounding try.
				return contentTypeService.UpdateAsync(actualDocumentType, Constants.Security.SuperUserKey).GetAwaiter().GetResult().Success;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Creates the type for a single short code: one mandatory, culture-varying text area named
		/// "value" on a "Short Code" tab. No allowed children are set, so it is a leaf item, listed
		/// under the short codes container.
		/// </summary>
		public static bool CreateShortCodeDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
		{
			try
			{
				var item = new DocumentTypeDto
				{
					ContentTypeService = contentTypeService,

					ContainerPath = [ "Settings", "Jalsanex", "Entities", "Short Codes" ],

					Key = Identifiers.ShortCode[0],

					Name = Identifiers.ShortCode.Name,
					Alias = Identifiers.ShortCode.Alias,
					Description = "Text snippet that can be displayed in most any text input",
					Icon = "icon-code",

					VaryByCulture = true,
				};

				var documentType = new DocumentTypeBase(item);

				if (!documentType.IsValid)
				{
					return false;
				}

				// The tab is added before the property so that the property's GroupAlias
				// "shortCode" has a matching tab to land in.
				documentType.AddContentTab("shortCode", "Short Code");

				// Ntext storage fits the long text a text area can hold; Mandatory means an item
				// cannot be saved with an empty value.
				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.ShortCode[1],

					PropertyEditorAlias = "Umbraco.TextArea",

					ValueStorageType = ValueStorageType.Ntext,

					VaryByCulture = true,
					Mandatory = true,

					GroupAlias = "shortCode",
					GroupName = "Short Code",
					Alias = "value",
					Name = "Value",
					Description = "Text that is swapped for the short code name in double braces (e.g. \"{{company-name}}\")",
					SortOrder = 0,
				});

				documentType.Save();

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Creates the forms container, which lists Form items and holds one Akismet API key field
		/// on its own tab. It does not vary by culture, so the key is shared across all languages.
		/// </summary>
		public static bool CreateFormsDocType(this IContentTypeService contentTypeService)
		{
			try
			{
				var item = new DocumentTypeDto
				{
					ContentTypeService = contentTypeService,

					ContainerPath = [ "Settings", "Jalsanex" ],

					Key = Identifiers.Forms[0],

					Name = Identifiers.Forms.Name,
					Alias = Identifiers.Forms.Alias,
					Description = "Collection of forms that can be shown in the block editor",
					Icon = "icon-notepad",

					EnableListView = true,

					AllowedContentTypes = [
						new ContentTypeSort
						{
							// The Form key is resolved while the DTO is being built, so the Form
							// type should already exist; otherwise the allowed child key is
							// Guid.Empty.
							Alias = Identifiers.Form.Alias,
							SortOrder = 0,
							Key = contentTypeService.GetDocumentType(Identifiers.Form)?.Key ?? Guid.Empty,
						},
					],
				};

				var documentType = new DocumentTypeBase(item);

				if (!documentType.IsValid)
				{
					return false;
				}

				// The tab alias "akismet" must match the GroupAlias of the property added next.
				documentType.AddContentTab("akismet", "Akismet");

				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.Forms[1],

					PropertyEditorAlias = "Umbraco.TextBox",

					ValueStorageType = ValueStorageType.Nvarchar,

					GroupAlias = "akismet",
					GroupName = "Akismet",
					Alias = "akismetAPIKey",
					Name = "Akismet API Key",
					Description = "Used for junk filtering services on your forms",
					SortOrder = 0,
				});

				documentType.Save();

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Creates the menus container, which lists Menu items under the Jalsanex settings folder
		/// and has no properties of its own.
		/// </summary>
		public static bool CreateMenusDocType(this IContentTypeService contentTypeService)
		{
			try
			{
				var item = new DocumentTypeDto
				{
					ContentTypeService = contentTypeService,

					ContainerPath = [ "Settings", "Jalsanex" ],

					Key = Identifiers.Menus[0],

					Name = Identifiers.Menus.Name,
					Alias = Identifiers.Menus.Alias,
					Description = "Collection of menus that can be rendered in your pages and blocks",
					Icon = "icon-list",

					EnableListView = true,

					AllowedContentTypes = [
						new ContentTypeSort
						{
							// As with the other containers, the Menu type needs to exist before
							// this call for its key to resolve.
							Alias = Identifiers.Menu.Alias,
							SortOrder = 0,
							Key = contentTypeService.GetDocumentType(Identifiers.Menu)?.Key ?? Guid.Empty,
						},
					],
				};

				var documentType = new DocumentTypeBase(item);

				if (!documentType.IsValid)
				{
					return false;
				}

				documentType.Save();

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Creates the organization type with four tabs: profile details, logos, icons and social
		/// networks. Every property varies by culture. The block list and media picker properties
		/// take their data types from dataTypeService, so those data types should be created before
		/// this method runs.
		/// </summary>
		public static bool CreateOrganizationDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
		{
			try
			{
				var item = new DocumentTypeDto
				{
					ContentTypeService = contentTypeService,

					ContainerPath = [ "Settings", "Jalsanex" ],

					Key = Identifiers.Organization[0],

					Name = Identifiers.Organization.Name,
					Alias = Identifiers.Organization.Alias,
					Description = "Organization information and branding",
					Icon = "icon-company",

					VaryByCulture = true,
				};

				var documentType = new DocumentTypeBase(item);

				if (!documentType.IsValid)
				{
					return false;
				}

				// Tabs and their properties are added in pairs, and each property's GroupAlias
				// names the tab it belongs to.
				documentType.AddContentTab("profile", "Profile");

				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.Organization[1],

					PropertyEditorAlias = "Umbraco.TextBox",

					ValueStorageType = ValueStorageType.Nvarchar,

					VaryByCulture = true,

					GroupAlias = "profile",
					GroupName = "Profile",
					Alias = "legalTitle",
					Name = "Legal Title",
					Description = "Formal (legal) name of the organization, including corporation status (e.g. Apple Computer Corporation)",
					SortOrder = 0,
				});

				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.Organization[2],

					PropertyEditorAlias = "Umbraco.TextBox",

					ValueStorageType = ValueStorageType.Nvarchar,

					VaryByCulture = true,

					GroupAlias = "profile",
					GroupName = "Profile",
					Alias = "marketingTitle",
					Name = "Marketing Title",
					Description = "Friendly consumer name of the organization (e.g. Apple)",
					SortOrder = 1,
				});

				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.Organization[3],

					PropertyEditorAlias = "Umbraco.TextBox",

					ValueStorageType = ValueStorageType.Nvarchar,

					VaryByCulture = true,

					GroupAlias = "profile",
					GroupName = "Profile",
					Alias = "copyright",
					Name = "Copyright",
					Description = "Copyright statement",
					SortOrder = 2,
				});

				// The GroupAlias "profile/locations" places a "Locations" group inside the profile
				// tab, so its SortOrder 0 counts within that group rather than after the three
				// text boxes.
				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.Organization[4],

					PropertyEditorAlias = "Umbraco.BlockList",

					DataType = dataTypeService.GetDataType(Identifiers.BlockListLocations),

					ValueStorageType = ValueStorageType.Ntext,

					VaryByCulture = true,

					GroupAlias = "profile/locations",
					GroupName = "Locations",
					Alias = "locations",
					Name = "Locations",
					Description = "",
					SortOrder = 0,
				});

				// Three media pickers follow, all using the single-item picker data type and
				// ordered wide, tall, square by SortOrder 0 to 2.
				documentType.AddContentTab("logos", "Logos");

				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.Organization[5],

					PropertyEditorAlias = "Umbraco.MediaPicker3",

					DataType = dataTypeService.GetDataType(Identifiers.MediaPickerSingle),

					ValueStorageType = ValueStorageType.Ntext,

					VaryByCulture = true,

					GroupAlias = "logos",
					GroupName = "Logos",
					Alias = "logoWide",
					Name = "Logo (Wide)",
					Description = "Best is a PNG with transparency",
					SortOrder = 0,
				});

				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.Organization[6],

					PropertyEditorAlias = "Umbraco.MediaPicker3",

					DataType = dataTypeService.GetDataType(Identifiers.MediaPickerSingle),

					ValueStorageType = ValueStorageType.Ntext,

					VaryByCulture = true,

					GroupAlias = "logos",
					GroupName = "Logos",
					Alias = "logoTall",
					Name = "Logo (Tall)",
					Description = "Tall logo; best is a PNG with transparency",
					SortOrder = 1,
				});

				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.Organization[7],

					PropertyEditorAlias = "Umbraco.MediaPicker3",

					DataType = dataTypeService.GetDataType(Identifiers.MediaPickerSingle),

					ValueStorageType = ValueStorageType.Ntext,

					VaryByCulture = true,

					GroupAlias = "logos",
					GroupName = "Logos",
					Alias = "logoSquare",
					Name = "Logo (Square)",
					Description = "Square logo; best is a PNG with transparency",
					SortOrder = 2,
				});

				// The icon properties take their keys from entries 14 and 15 of the organization
				// identifier set, and the social networks block list below takes entry 16.
				documentType.AddContentTab("icons", "Icons");

				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.Organization[14],

					PropertyEditorAlias = "Umbraco.MediaPicker3",

					DataType = dataTypeService.GetDataType(Identifiers.MediaPickerSingle),

					ValueStorageType = ValueStorageType.Ntext,

					VaryByCulture = true,

					GroupAlias = "icons",
					GroupName = "Icons",
					Alias = "websiteAvatarPng",
					Name = "Website Avatar PNG",
					Description = "Square website image used for the favicon and browser tabs/bookmarks; MUST BE A 512x512 pixel SQUARE PNG",
					SortOrder = 0,
				});

				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.Organization[15],

					PropertyEditorAlias = "Umbraco.MediaPicker3",

					DataType = dataTypeService.GetDataType(Identifiers.MediaPickerSingle),

					ValueStorageType = ValueStorageType.Ntext,

					VaryByCulture = true,

					GroupAlias = "icons",
					GroupName = "Icons",
					Alias = "appleTouchIcon",
					Name = "Apple Touch Icon",
					Description = "Square website image used for bookmarking on Apple device home screens; MUST BE A 512x512 pixel SQUARE PNG",
					SortOrder = 1,
				});

				// The social networks list uses its own block list data type, stored as Ntext like
				// the other block lists here.
				documentType.AddContentTab("socialNetworks", "Social Networks");

				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.Organization[16],

					PropertyEditorAlias = "Umbraco.BlockList",

					DataType = dataTypeService.GetDataType(Identifiers.BlockListSocialNetworks),

					ValueStorageType = ValueStorageType.Ntext,

					VaryByCulture = true,

					GroupAlias = "socialNetworks",
					GroupName = "Social Networks",
					Alias = "socialNetworks",
					Name = "Social Networks",
					Description = "",
					SortOrder = 0,
				});

				documentType.Save();

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Creates the platform settings type. It is the only type here allowed at the content root
		/// and the only one with no culture variation, so its single domain-redirects block list
		/// applies to every language.
		/// </summary>
		public static bool CreatePlatformSettingsDocType(this IContentTypeService contentTypeService, IDataTypeService dataTypeService)
		{
			try
			{
				var item = new DocumentTypeDto
				{
					ContentTypeService = contentTypeService,

					ContainerPath = [ "Settings", "Jalsanex" ],

					Key = Identifiers.PlatformSettings[0],

					Name = Identifiers.PlatformSettings.Name,
					Alias = Identifiers.PlatformSettings.Alias,
					Description = "Settings that affect the entire platform",
					Icon = "icon-settings",

					AllowedAsRoot = true,
				};

				var documentType = new DocumentTypeBase(item);

				if (!documentType.IsValid)
				{
					return false;
				}

				documentType.AddContentTab("domainHandling", "Domain Handling");

				// The redirect entries are edited as blocks of the domain redirects data type,
				// looked up from dataTypeService.
				documentType.AddPropertyType(new PropertyTypeDto
				{
					Key = Identifiers.PlatformSettings[1],

					PropertyEditorAlias = "Umbraco.BlockList",

					DataType = dataTypeService.GetDataType(Identifiers.BlockListDomainRedirects),

					ValueStorageType = ValueStorageType.Ntext,

					GroupAlias = "domainHandling",
					GroupName = "Domain Handling",
					Alias = "domainRedirects",
					Name = "Domain Redirects",
					Description = "Redirect visitors for one domain to another (e.g. www.example.com to example.com)",
					SortOrder = 0,
				});

				documentType.Save();

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Creates the shared blocks container, which lists SharedBlock items; the SharedBlock type
		/// should exist first so its key resolves.
		/// </summary>
		public static bool CreateSharedBlocksDocType(this IContentTypeService contentTypeService)
		{
			try
			{
				var item = new DocumentTypeDto
				{
					ContentTypeService = contentTypeService,

					ContainerPath = [ "Settings", "Jalsanex" ],

					Key = Identifiers.SharedBlocks[0],

					Name = Identifiers.SharedBlocks.Name,
					Alias = Identifiers.SharedBlocks.Alias,
					Description = "Collection of shared blocks that can be used almost anywhere",
					Icon = "icon-box-alt",

					EnableListView = true,

					AllowedContentTypes = [
						new ContentTypeSort
						{
							Alias = Identifiers.SharedBlock.Alias,
							SortOrder = 0,
							Key = contentTypeService.GetDocumentType(Identifiers.SharedBlock)?.Key ?? Guid.Empty,
						},
					],
				};

				var documentType = new DocumentTypeBase(item);

				if (!documentType.IsValid)
				{
					return false;
				}

				documentType.Save();

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Creates the container for short codes; it allows only the single short code type made by
		/// CreateShortCodeDocType, so that method should run before this one.
		/// </summary>
		public static bool CreateShortCodesDocType(this IContentTypeService contentTypeService)
		{
			try
			{
				var item = new DocumentTypeDto
				{
					ContentTypeService = contentTypeService,

					ContainerPath = [ "Settings", "Jalsanex" ],

					Key = Identifiers.ShortCodes[0],

					Name = Identifiers.ShortCodes.Name,
					Alias = Identifiers.ShortCodes.Alias,
					Description = "Text snippets that can be displayed in most any text input",
					Icon = "icon-code",

					EnableListView = true,

					AllowedContentTypes = [
						new ContentTypeSort
						{
							Alias = Identifiers.ShortCode.Alias,
							SortOrder = 0,
							Key = contentTypeService.GetDocumentType(Identifiers.ShortCode)?.Key ?? Guid.Empty,
						},
					],
				};

				var documentType = new DocumentTypeBase(item);

				if (!documentType.IsValid)
				{
					return false;
				}

				documentType.Save();

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Creates the categories container, which allows only category groups at its top level;
		/// categories themselves sit inside those groups. CreateCategoryGroupDocType should run
		/// first so the group key resolves.
		/// </summary>
		public static bool CreateCategoriesDocType(this IContentTypeService contentTypeService)
		{
			try
			{
				var item = new DocumentTypeDto
				{
					ContentTypeService = contentTypeService,

					ContainerPath = [ "Settings", "Jalsanex" ],

					Key = Identifiers.Categories[0],

					Name = Identifiers.Categories.Name,
					Alias = Identifiers.Categories.Alias,
					Description = "Grouped text categories that can be used for taxonomies, tags, and more.",
					Icon = "icon-tags",

					EnableListView = true,

					AllowedContentTypes = [
						new ContentTypeSort
						{
							Alias = Identifiers.CategoryGroup.Alias,
							SortOrder = 0,
							Key = contentTypeService.GetDocumentType(Identifiers.CategoryGroup)?.Key ?? Guid.Empty,
						},
					],
				};

				var documentType = new DocumentTypeBase(item);

				if (!documentType.IsValid)
				{
					return false;
				}

				documentType.Save();

				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
