/*
 * Holds the fixed identity of each schema item as a static IdCollection with a display name, an
 * alias and one or more keys. Wherever the shown code reads an entry, index 0 is the item's own
 * key. The element type builders read the later indexes in order as property keys, so a type built
 * with N properties has N + 1 keys; Block Settings, for example, has five. The label writers match
 * stored configuration against index 0. That makes these keys a contract with data already in the
 * database: change one and existing types and blocks no longer match.
 */
using Jalsanex.Models;

namespace Jalsanex;

/// <summary>
/// The fixed names, aliases and keys of everything the code-first schema creates.
/// </summary>
public static class Identifiers
{
    // Data types
    public static readonly IdCollection BlockListContentBlocks = new("Jalsanex Block List - Content Blocks", "blockListContentBlocks", new Guid("2360dde6-b7fb-4dcf-9387-681f0f3c8550"));
    /// <summary>
    /// Each data type entry holds a single key. Names follow "Jalsanex &lt;editor&gt; -
    /// &lt;purpose&gt;", and aliases are camelCase forms of that purpose.
    /// </summary>
    public static readonly IdCollection BlockListDomainRedirects = new("Jalsanex Block List - Domain Redirects", "blockListDomainRedirects", new Guid("60941572-c3cc-40e3-a084-f8a621e078af"));
    public static readonly IdCollection BlockListEmailAddresses = new("Jalsanex Block List - Email Addresses", "blockListEmailAddresses", new Guid("965996b3-915f-46f0-bfe4-920e71900ef0"));
    public static readonly IdCollection BlockListFormFields = new("Jalsanex Block List - Form Fields", "blockListFormFields", new Guid("4a0df9fc-0565-4c11-8755-f3093be972ae"));
    public static readonly IdCollection BlockListFormSelectItems = new("Jalsanex Block List - Form Select Items", "blockListFormSelectItems", new Guid("132ab70d-0002-4ff1-af2f-849c53e77eec"));
    /// <summary>
    /// The Page Advanced Settings composition pairs this data type with the Umbraco.BlockList
    /// editor for both inheritedInjectedCode and isolatedInjectedCode.
    /// </summary>
    public static readonly IdCollection BlockListInjectedCode = new("Jalsanex Block List - Injected Code", "blockListInjectedCode", new Guid("f36cfbce-986f-476c-b83d-a941369a842e"));
    public static readonly IdCollection BlockListLocations = new("Jalsanex Block List - Locations", "blockListLocations", new Guid("cfce1dea-63a8-4198-93d8-167e315baba0"));
    public static readonly IdCollection BlockListMenuItems = new("Jalsanex Block List - Menu Items", "blockListMenuItems", new Guid("82b8660c-8e4d-4835-b5f9-2a295d7db413"));
    public static readonly IdCollection BlockListPathRedirects = new("Jalsanex Block List - Path Redirects", "blockListPathRedirects", new Guid("f620c491-33d7-4712-abf8-9c04feac9ba9"));
    /// <summary>
    /// Its block list is the one the Site Access Key element type's summary refers to. Blocks of
    /// that type get the label "{umbValue:accessKey} / Exp: {umbValue:expirationDate}" in any block
    /// list data type that holds them.
    /// </summary>
    public static readonly IdCollection BlockListSiteAccessKeys = new("Jalsanex Block List - Site Access Keys", "blockListSiteAccessKeys", new Guid("bb6fba58-58e0-4c38-ba5d-306144209976"));
    public static readonly IdCollection BlockListSocialNetworks = new("Jalsanex Block List - Social Networks", "blockListSocialNetworks", new Guid("da080bb2-bdb0-41ec-9092-0fc5032f8c4c"));
    public static readonly IdCollection BlockListTelephoneNumbers = new("Jalsanex Block List - Telephone Numbers", "blockListTelephoneNumbers", new Guid("31856fdc-6752-4d70-bca4-1427a8fb7b81"));
    public static readonly IdCollection CategoriesMultipleTextStrings = new("Jalsanex Multiple Text Strings - Categories", "categoriesMultipleTextStrings", new Guid("13664019-b496-4d70-8a9e-60202745b97c"));
    public static readonly IdCollection DropdownFieldDataType = new("Jalsanex Dropdown - Field Data Type", "dropdownFieldDataType", new Guid("8e90fbd2-5c62-47ba-8d64-28220270fb4b"));
    public static readonly IdCollection DropdownFormType = new("Jalsanex Dropdown - Form Type", "dropdownFormType", new Guid("a7d108a4-85fa-4810-a9c2-daad4a865e23"));
    public static readonly IdCollection DropdownSocialNetwork = new("Jalsanex Dropdown - Social Network", "dropdownSocialNetwork", new Guid("161f6b44-3d9b-4925-9763-30c67ec85290"));
    public static readonly IdCollection DropdownWebPageType = new("Jalsanex Dropdown - Web Page Type", "dropdownWebPageType", new Guid("6909abba-bff3-4956-b9ab-5c87d1a1f9c5"));
    public static readonly IdCollection LabelBigInteger = new("Jalsanex Label - Big Integer", "labelBigInteger", new Guid("abf43a97-a0b7-467f-a0da-e4850503ddff"));
    public static readonly IdCollection LabelDecimal = new("Jalsanex Label - Decimal", "labelDecimal", new Guid("5c364b56-e048-4fdc-bcef-f43c3a7f0c68"));
    public static readonly IdCollection LabelInteger = new("Jalsanex Label - Integer", "labelInteger", new Guid("914f7136-aa1f-4b8e-b8cb-ac3c280625a3"));
    public static readonly IdCollection LabelLongString = new("Jalsanex Label - Long String", "labelLongString", new Guid("b8a8c48d-4524-402e-af66-af05214010f1"));
    /// <summary>
    /// The first of the eight list view entries whose index 0 AddListViewLabels matches. Taking an
    /// entry out of the array there stops its columns from being labeled, even though the entry
    /// stays here.
    /// </summary>
    public static readonly IdCollection ListViewJalsanexCategories = new("Jalsanex List View - Categories", "listViewJalsanexCategories", new Guid("48e6ddfa-ab38-4e65-a852-7954c68f299b"));
    public static readonly IdCollection ListViewJalsanexCategoryGroup = new("Jalsanex List View - Category Group", "listViewJalsanexCategoryGroup", new Guid("e52d84d1-7471-4745-9791-bb86e751a6da"));
    /// <summary>
    /// ListViewJalsanexForm and ListViewJalsanexForms differ only by the trailing s in name and
    /// alias, and each has its own key in the listViews array.
    /// </summary>
    public static readonly IdCollection ListViewJalsanexForm = new("Jalsanex List View - Form", "listViewJalsanexForm", new Guid("e17406f1-a904-42b9-b572-519a7222a6ce"));
    public static readonly IdCollection ListViewJalsanexForms = new("Jalsanex List View - Forms", "listViewJalsanexForms", new Guid("d0df4de9-13a4-47e2-8859-f4c3cca5ab25"));
    public static readonly IdCollection ListViewJalsanexMenus = new("Jalsanex List View - Menus", "listViewJalsanexMenus", new Guid("cd018fbe-b6b1-41cd-9837-0c25033fcd72"));
    public static readonly IdCollection ListViewJalsanexSharedBlocks = new("Jalsanex List View - Shared Blocks", "listViewJalsanexSharedBlocks", new Guid("574b31ee-6db4-4ed4-9d75-6128b4de20a7"));
    public static readonly IdCollection ListViewJalsanexShortCodes = new("Jalsanex List View - Short Codes", "listViewJalsanexShortCodes", new Guid("28650878-08bf-4741-9d1a-b6b5ff9b8eba"));
    /// <summary>
    /// The last of the eight list views. Like the other seven, it gets the umbracoWidth,
    /// umbracoHeight, aspectRatio, umbracoBytes and submissionCount templates for any of those
    /// aliases among its included columns.
    /// </summary>
    public static readonly IdCollection ListViewJalsanexThemedImageFolder = new("Jalsanex List View - Themed Image Folder", "listViewJalsanexThemedImageFolder", new Guid("f4758e30-ad59-4c0d-8cbe-f426da3a99d6"));
    public static readonly IdCollection MakeRestCallClearCaches = new("Jalsanex Make Rest Call - Clear Caches", "makeRestCallClearCaches", new Guid("f4911475-71e3-446e-80b7-867191e94524"));
    public static readonly IdCollection MediaPickerFolder = new("Jalsanex Media Picker - Folder", "mediaPickerFolder", new Guid("c80839f5-4be3-4242-83e4-00d9e85e6713"));
    public static readonly IdCollection MediaPickerMultiple = new("Jalsanex Media Picker - Multiple", "mediaPickerMultiple", new Guid("a95212fb-f75a-4305-bfce-3be025de73dd"));
    public static readonly IdCollection MediaPickerSingle = new("Jalsanex Media Picker - Single", "mediaPickerSingle", new Guid("2ffd67b7-91ad-47e5-879d-eb9feabde4ca"));
    public static readonly IdCollection MediaPickerSocialSharing = new("Jalsanex Media Picker - Social Sharing", "mediaPickerSocialSharing", new Guid("22686be9-cd1b-47bd-a171-8e900e7a3886"));
    public static readonly IdCollection MntpForm = new("Jalsanex Multinode Treepicker - Form", "mntpForm", new Guid("8dfa0e73-3089-409e-b71e-d2f374e104f2"));
    public static readonly IdCollection MntpMenu = new("Jalsanex Multinode Treepicker - Menu", "mntpMenu", new Guid("58d3d368-828b-47e8-babd-744f1b2ac7dd"));
    /// <summary>
    /// Supplies the configuration of the Mandatory sharedBlock picker on the Shared Block Block
    /// element type.
    /// </summary>
    public static readonly IdCollection MntpSharedBlock = new("Jalsanex Multinode Treepicker - Shared Block", "mntpSharedBlock", new Guid("2d4bc600-273a-4ee3-a162-ef292b068992"));
    public static readonly IdCollection MultiUrlSingleExternal = new("Jalsanex Multi URL Picker - Single External", "multiUrlSingleExternal", new Guid("19f9a6d1-e7c3-43d9-ab3c-75c495a7a3c5"));
    public static readonly IdCollection Numeric16 = new("Jalsanex Numeric - 1 to 6", "numeric16", new Guid("6477b6e5-0c23-4548-b8d0-65a08c7a2480"));
    public static readonly IdCollection NumericFileSizeBytes = new("Jalsanex Numeric - File Size Bytes", "numericFileSizeBytes", new Guid("676ffba5-029e-4931-ac64-c3700828f71e"));
    /// <summary>
    /// Supplies the options of the Mandatory location property on Injectable Code.
    /// </summary>
    public static readonly IdCollection RadioListCodeLocation = new("Jalsanex Radio List - Code Location", "radioListCodeLocation", new Guid("dc434264-1e3e-48b1-b48a-26a6ac0c5a93"));
    /// <summary>
    /// Supplies the options of the Mandatory environment property on Injectable Code, whose value
    /// appears in that block's label.
    /// </summary>
    public static readonly IdCollection RadioListEnvironment = new("Jalsanex Radio List - Environment", "radioListEnvironment", new Guid("ff3c5937-dfe0-4e4e-9ede-e174c116173c"));
    public static readonly IdCollection RadioListRedirectType = new("Jalsanex Radio List - Redirect Type", "radioListRedirectType", new Guid("4efc3df2-2b1b-44e9-ab56-4cfd39f4abe7"));
    /// <summary>
    /// Used by requiresVisitorAgreement on Injectable Code and by jalsanexHidden and
    /// jalsanexCacheBlock on Block Settings.
    /// </summary>
    public static readonly IdCollection ToggleDisabled = new("Jalsanex Toggle - Disabled", "toggleDisabled", new Guid("b6627d72-f771-40e5-99c4-ec33af5a75c3"));
    /// <summary>
    /// Used by both behavior toggles of Page Advanced Settings, allowSearchIndexing and
    /// allowBrowserCache.
    /// </summary>
    public static readonly IdCollection ToggleEnabled = new("Jalsanex Toggle - Enabled", "toggleEnabled", new Guid("c1fbe078-f6c2-4a06-a126-7627560620d1"));

    // Templates (the alias names the view Views/<alias>.cshtml)
    public static readonly IdCollection JalsanexPageTemplate = new("Jalsanex Page", "JalsanexPage", new Guid("5646d487-2962-4137-a102-61cbfb0748b7"));
    /// <summary>
    /// Shares the display name XML Site Map with the XmlSiteMap document type below. The aliases
    /// differ only in the case of the first letter, XmlSiteMap here and xmlSiteMap there, and the
    /// two entries have separate keys.
    /// </summary>
    public static readonly IdCollection XmlSiteMapPageTemplate = new("XML Site Map", "XmlSiteMap", new Guid("beba357c-6514-488b-82b6-02bee38ded11"));

    // Media types
    public static readonly IdCollection ThemedImage = new("Themed Image", "jalsanexThemedImage",
        new Guid("37854d6b-596b-4ab8-8ac7-5d002e028b95"),
        new Guid("974f78f4-98cc-403d-8373-d9feb6f4c8a7"),
        new Guid("8f3e2f0c-32f2-4bc0-b5be-541d2a6fb23e"),
        new Guid("7db3fd9b-7840-4270-aa95-1dbb0a3b8a24"),
        new Guid("a18a682b-bd59-41df-8c7f-d42d982bcd65"),
        new Guid("1c227ed5-d32c-423c-b945-953854b5e52a"),
        new Guid("ef346467-cd2a-42ce-beac-8c6b521d5a70"),
        new Guid("0b3603c9-94bd-41d2-82b0-614d4aa700b4"),
        new Guid("79b3234b-3a0d-489e-a945-283a7543c1c1"),
        new Guid("c87a46dd-d0c1-4e52-ba93-71a500950777"),
        new Guid("78a588ee-2efc-4de1-90a7-ac1a30227eef"),
        new Guid("27355eb3-65d7-411a-965d-3176a0480727"),
        new Guid("4c8e363a-9522-499f-a737-027ab1a9a36a"),
        new Guid("6fe0eea0-8f02-4336-8007-ddb8bb1db421"),
        new Guid("82447e22-13c8-49b0-b76f-e761d0fb285d"));
    /// <summary>
    /// A media type entry with one key, while ThemedImage above holds 15.
    /// ListViewJalsanexThemedImageFolder is a separate data type entry with its own key.
    /// </summary>
    public static readonly IdCollection ThemedImageFolder = new("Themed Image Folder", "jalsanexThemedImageFolder", new Guid("b476b3a5-c8b5-40a9-b613-87e37e062842"));

    // Document types
    public static readonly IdCollection BlockSettings = new("Block Settings", "jalsanexBlockSettings",
        new Guid("f7701374-2059-414b-8bb7-2292396675c6"),
        new Guid("054f7b6f-9ab3-4666-b2e3-d6ae4ceb8ca3"),
        new Guid("20735e00-d5f3-447d-b59f-7e6041b4a278"),
        new Guid("acabac02-981b-452f-be99-39025a0abd16"),
        new Guid("506bd3fa-2679-4c84-afbb-535730a752c4"));
    /// <summary>
    /// Categories, CategoryGroup, Menus, SharedBlocks, ShortCodes and XmlSiteMap are the document
    /// type entries with a single key.
    /// </summary>
    public static readonly IdCollection Categories = new("Categories", "jalsanexCategories", new Guid("fc6b4d68-810a-4fff-9269-406270338c45"));
    /// <summary>
    /// Two keys, the count shared by Forms, HomePage, Menu, PageNotFound, PlatformSettings,
    /// SharedBlock and ShortCode.
    /// </summary>
    public static readonly IdCollection Category = new("Category", "jalsanexCategory",
        new Guid("5bac3901-1b6c-4b42-8b71-9d6ccc593f6a"),
        new Guid("d0179341-151a-4df2-b5b9-a0ece91c94c5"));
    public static readonly IdCollection CategoryGroup = new("Category Group", "jalsanexCategoryGroup", new Guid("e1435839-47ac-4b7d-9c78-32fce7dbba42"));
    /// <summary>
    /// Four keys. Index 0 gets the same "{umbValue:source} → {umbValue:destination}
    /// ({umbValue:code})" label as PathRedirect, although PathRedirect holds five keys.
    /// </summary>
    public static readonly IdCollection DomainRedirect = new("Domain Redirect", "jalsanexDomainRedirect",
        new Guid("c5fa1c4d-b089-4082-9d92-672cdfd8e75e"),
        new Guid("fcd3b6d3-6ae6-46da-bb8b-ec2c9884fc7a"),
        new Guid("c5b0b8ff-0776-4df3-97d4-2eaa252a51c4"),
        new Guid("4e276c2a-7147-4db7-8521-c10ad1a49658"));
    /// <summary>
    /// Index 0 maps to "{umbValue:title} / {umbValue:emailAddress}" in BlockLabels, so the label
    /// reads the properties with those two aliases.
    /// </summary>
    public static readonly IdCollection Email = new("Email", "jalsanexEmail",
        new Guid("524a7218-7514-45f0-8584-9c21efdd4431"),
        new Guid("d0050f6f-3017-4ded-9bf6-3f00e556398a"),
        new Guid("48d915a2-2258-4743-aece-f17c578bb4aa"),
        new Guid("207095e8-9154-4cdf-aeb1-2cc7ceb532d4"));
    /// <summary>
    /// Holds 17 keys, the same count as Organization; only FormTextField holds more.
    /// </summary>
    public static readonly IdCollection Form = new("Form", "jalsanexForm",
        new Guid("ac6fd063-0ce5-418c-9d3c-d4486caea568"),
        new Guid("9d76ea2a-883f-4dd6-9535-cc7a9c090036"),
        new Guid("4b63de05-53a7-48a5-acfd-2f42fbcd5b3a"),
        new Guid("ddc5c177-ac96-466f-a071-9cda230b6afd"),
        new Guid("77aa0382-6555-4c5c-b863-1a87f12dfe94"),
        new Guid("31c8e679-360b-42cc-ad4d-ccdc4691f55f"),
        new Guid("913fd418-8680-418d-b119-8ea626d45df1"),
        new Guid("a8ee1814-88e8-434a-8df4-aab2286c9759"),
        new Guid("e6cb8812-5633-472e-82c4-56c9f8d0aa41"),
        new Guid("729ff14d-1edb-41be-9df3-24dcab8b1cd7"),
        new Guid("34d27e0a-2f3d-460e-8ae4-ce2b0e0bfbd0"),
        new Guid("0ac8cf16-bf60-4892-96d8-af47a8d099a9"),
        new Guid("93eaf436-212f-443e-a259-cb342def493f"),
        new Guid("5d1df80a-4e82-4386-b697-da601dc59ac5"),
        new Guid("2dad7813-7552-4bba-935b-0ede355118d6"),
        new Guid("e0c2b4bf-ca94-437c-b476-9810b42eb5ca"),
        new Guid("d809a2f1-6383-4a5e-b265-bd3c68ecab86"));
    /// <summary>
    /// The field name spells CheckBox, while the display name and alias spell Checkbox. BlockLabels
    /// refers to the field, so its label "{umbValue:fieldName} / Required: {umbValue:required}"
    /// does not depend on that spelling.
    /// </summary>
    public static readonly IdCollection FormCheckBoxField = new("Form Checkbox Field", "jalsanexFormCheckboxField",
        new Guid("d9d9a760-548d-4e7e-bf95-8b4e2eef3195"),
        new Guid("9321b9c2-21f9-489d-8514-7b4d1868985e"),
        new Guid("a63fef47-283e-4dc1-9cdb-f844ad1616ab"),
        new Guid("efc72e25-2203-4fd3-b07e-d68e25e12cb2"),
        new Guid("35d9dd4f-5157-47e9-8698-a22f8b9654e1"),
        new Guid("4219f986-f2d8-46ae-9f73-81330edca42e"),
        new Guid("1ef91089-6eb9-4735-8f1e-c6ca67137771"),
        new Guid("ac801812-d3e2-494f-89d4-a55620c827dc"),
        new Guid("95285b5e-49a7-4072-b09c-946f0921237b"));
    /// <summary>
    /// Ten keys but no BlockLabels entry, so AddBlockListLabels leaves the label of these blocks as
    /// it finds it, unlike the four form field types that have one.
    /// </summary>
    public static readonly IdCollection FormFileUploadField = new("Form File Upload Field", "jalsanexFormFileUploadField",
        new Guid("718d8609-2fb1-45e1-8b51-1794868ded93"),
        new Guid("a47f39d2-de85-4a35-aaf4-3b6cdbebbc9e"),
        new Guid("31222aee-7949-413e-8068-c08909d2050a"),
        new Guid("c00e9e04-d7a9-4602-83e7-768d0e733346"),
        new Guid("60a617e3-6f98-4de4-8088-7ee449609ec6"),
        new Guid("c7499647-bc2c-473e-9edc-73a92eabcc54"),
        new Guid("fec0a594-bd1b-47cc-b591-f54d7f14027b"),
        new Guid("e1e77131-e3af-4d90-8afd-49b7b9667e21"),
        new Guid("27889860-2511-4f8a-8eac-7f08789f3bc7"),
        new Guid("d854026f-7b9a-45aa-9798-339f96ecbbe6"));
    /// <summary>
    /// Its label "Hidden Field ({umbValue:fieldName})" leaves out the Required part that the four
    /// visible field types show.
    /// </summary>
    public static readonly IdCollection FormHiddenField = new("Form Hidden Field", "jalsanexFormHiddenField",
        new Guid("254bb060-f588-4101-986a-49bc4342f0f8"),
        new Guid("28c2d410-ee57-46a5-9fe1-6734e0753b55"),
        new Guid("01037fcb-e485-418c-b7c7-e144f56fda0d"),
        new Guid("0bb38bc7-303b-4391-ab08-a96e37c75d40"),
        new Guid("fa294ed2-de14-466f-b457-b3cd9136a918"));
    /// <summary>
    /// Eight keys. Like FormFileUploadField, it has no BlockLabels entry, so its block labels are
    /// never rewritten.
    /// </summary>
    public static readonly IdCollection FormMemberNameField = new("Form Member Name Field", "jalsanexFormMemberNameField",
        new Guid("0d897ce2-5f76-48ba-9575-d86f19fc6307"),
        new Guid("8de63a4a-8c50-4225-bb3c-2e06b76747fe"),
        new Guid("04787370-9dd7-4cfb-b715-0583aae9f424"),
        new Guid("2702dbe5-80ec-4690-a1d2-3c020e6c76cf"),
        new Guid("6d1eff19-4544-47b9-85fc-464e68189db4"),
        new Guid("6d66a34b-37df-489b-b38c-3ae56604320e"),
        new Guid("12510cd5-81c3-4dcd-afcb-af9369715d2a"),
        new Guid("765972a6-4f5c-4d03-a6c4-4612d4338214"));
    /// <summary>
    /// One of the four form field types that share the label "{umbValue:fieldName} / Required:
    /// {umbValue:required}"; the others are checkbox, select and text.
    /// </summary>
    public static readonly IdCollection FormRadioField = new("Form Radio Field", "jalsanexFormRadioField",
        new Guid("cde4b3e3-97d9-4df0-8833-25a8c8fc35d3"),
        new Guid("7658d513-d591-4f8f-8317-a3a4de1813f3"),
        new Guid("84588115-6c4c-40b5-845e-9f4e86803608"),
        new Guid("b9b84208-4e4e-49da-b748-1d244671aefe"),
        new Guid("7cef1467-4575-41b9-9028-55e316fa0d33"),
        new Guid("b763afc4-660e-4049-bb36-0e02292d2080"),
        new Guid("7a30aafe-73e5-4145-8c45-4ed90925edfb"),
        new Guid("49301442-ad2c-4b51-986b-6f205b015b84"),
        new Guid("1bc71107-e268-44f9-9712-450fe0144a74"),
        new Guid("3e3463a2-c460-4898-999f-184d154e580b"),
        new Guid("9c0ad0dc-3b61-4868-8e3d-437bc1ad3b3b"),
        new Guid("bdd934b8-5c98-4e2e-a077-bbd71b88c738"));
    /// <summary>
    /// Eleven keys and the shared form field label. Its options come from Form Select Item blocks,
    /// whose own label shows only displayText.
    /// </summary>
    public static readonly IdCollection FormSelectField = new("Form Select Field", "jalsanexFormSelectField",
        new Guid("df970646-85b1-4132-8a5d-7e464ed360b0"),
        new Guid("fafc69d5-1ed9-448a-8fe3-935efc75dd21"),
        new Guid("aa44c0f6-2d16-4dd4-9ad2-4f1677eaba66"),
        new Guid("45091488-c3c9-42ee-86fc-1376263e1d09"),
        new Guid("4b4a1628-3e90-44de-8189-40ac16b8dbe1"),
        new Guid("6bfaec6b-3468-4164-b7fd-6b095624035e"),
        new Guid("64d4ad4a-6b26-47fb-9534-cdaa3de8466a"),
        new Guid("0bbe6dc3-1a0c-4166-a287-1e45ca90979f"),
        new Guid("8793416e-23b5-4b2d-b1f0-b2e44f88ebd9"),
        new Guid("3e5d8c9f-e594-4357-9e95-8d932210030b"),
        new Guid("8cee68ea-f7e8-49dc-b85e-1cafeb5d7261"));
    /// <summary>
    /// Three keys. Index 0 gets the label "{umbValue:displayText}".
    /// </summary>
    public static readonly IdCollection FormSelectItem = new("Form Select Item", "jalsanexFormSelectItem",
        new Guid("a7f6bafe-7fc3-4330-9f8a-06371b438546"),
        new Guid("8d73155d-a123-4c62-b4db-7908f8a678d8"),
        new Guid("278a3b58-2c1f-4a92-b08f-d6aa01ea6bcd"));
    /// <summary>
    /// Seven keys and no BlockLabels entry.
    /// </summary>
    public static readonly IdCollection FormSubmission = new("Form Submission", "jalsanexFormSubmission",
        new Guid("75078038-5940-4e06-bb72-11813bff583a"),
        new Guid("bc5c8b26-a021-486a-9d85-312d73cbaa5c"),
        new Guid("ae740f15-fe42-4f94-9556-c3bf3c8c0bcc"),
        new Guid("b71a606c-e4ac-48a9-9d7a-f9d4d7cd0097"),
        new Guid("ad54300b-880d-48a4-a66d-9c22ee90c3e3"),
        new Guid("61fc40e6-9ea3-4cee-9710-2c8f71d02f4e"),
        new Guid("b9f7106a-9162-476a-b0db-5d4c2ad72169"));
    /// <summary>
    /// Holds 21 keys, the most of any entry here, and carries the shared form field label.
    /// </summary>
    public static readonly IdCollection FormTextField = new("Form Text Field", "jalsanexFormTextField",
        new Guid("98e51512-db70-4fda-a79a-2a2534d36555"),
        new Guid("74cebf51-6fb1-47e4-98b1-e368fdb3f0e1"),
        new Guid("ebe8be00-3a49-461c-a855-9a242f781f8e"),
        new Guid("811cdc3d-6359-4455-b568-d7076c6b868d"),
        new Guid("4299bba6-1f3e-4995-98b9-7ee4c82ac92d"),
        new Guid("7725f62b-dd3a-441f-8427-0dc1082dc4b4"),
        new Guid("81f6770a-2b29-4934-b0d4-98cec4d6fa10"),
        new Guid("cbb3ee57-95d6-4f2c-bddc-1ba9ed86aa7f"),
        new Guid("37d80c7a-6be7-4203-bbd8-9b2afb0c3ebe"),
        new Guid("a9e9c475-b0aa-4ea8-86ed-9d8e0037fb8c"),
        new Guid("79946f91-cb2c-47cf-a790-c1a1e1a6dbcd"),
        new Guid("5406e6d7-f387-45c0-ae2c-5cde61ec6bd6"),
        new Guid("2c5b673b-ae67-418a-b770-c4f7c7757e63"),
        new Guid("64ee771c-5e8e-4dc8-8de4-7862f83e7101"),
        new Guid("8777dd44-5c21-475a-b62b-55766291162c"),
        new Guid("a3184ac4-d001-47f2-abab-6f8f7d5ae3af"),
        new Guid("9c88fe6a-1338-4914-9532-5668277eb83d"),
        new Guid("f906f876-8866-4f8b-8a00-7b035e47ef6f"),
        new Guid("22727cf7-60d7-44a3-99af-a8922da1d551"),
        new Guid("3cee736d-692d-4161-ae90-0b4070a89052"),
        new Guid("4ed00f77-08e2-45cf-b1d4-82692b69fd09"));
    /// <summary>
    /// Two keys, while the other plural entries Categories, Menus, SharedBlocks and ShortCodes hold
    /// one each.
    /// </summary>
    public static readonly IdCollection Forms = new("Forms", "jalsanexForms",
        new Guid("34ca56ac-fd48-4722-9a42-7d531812cc37"),
        new Guid("9ba66439-2a78-4834-b17f-e676b68fa886"));
    /// <summary>
    /// HomePage, PageNotFound and XmlSiteMap use aliases without the jalsanex prefix that the other
    /// document types carry.
    /// </summary>
    public static readonly IdCollection HomePage = new("Home Page", "homePage",
        new Guid("e7bff2a1-a555-43db-a23c-e5a37ce8663b"),
        new Guid("48f0e4db-db87-4ca0-8637-6d158146e585"));
    /// <summary>
    /// Six keys, read in order by CreateInjectableCodeDocType: 0 for the type, then blockName,
    /// location, environment, requiresVisitorAgreement and code. Reordering them changes which
    /// property gets which key.
    /// </summary>
    public static readonly IdCollection InjectableCode = new("Injectable Code", "jalsanexInjectableCode",
        new Guid("5a65f029-9b6b-4b01-ae15-f51c9be79c18"),
        new Guid("92b05894-c55b-4255-8618-c29b3ae656f7"),
        new Guid("b92bd691-0f01-4cfa-9e10-a956ca8c0877"),
        new Guid("7eb962a3-a450-43a8-bcd2-c3aedc56b9d7"),
        new Guid("a68f6a36-87d5-43a1-96e5-187a5b6d4970"),
        new Guid("0f2ddda0-7f33-44a4-921a-21e1d611b638"));
    /// <summary>
    /// Twelve keys. Its block label shows only the title.
    /// </summary>
    public static readonly IdCollection MailingAddress = new("Mailing Address", "jalsanexMailingAddress",
        new Guid("e79642bd-8597-4863-b5c0-ba5a0fc64d52"),
        new Guid("28a0ab02-f4bb-41ad-b8c3-2d34370bb7d5"),
        new Guid("f8026f87-0e13-41e1-a39c-1062fcd70728"),
        new Guid("35cf289d-a700-4934-a0a9-05bd092125b1"),
        new Guid("3e40f6d3-bf21-47c6-bcc1-03475c5e6e75"),
        new Guid("67182408-5650-43a8-8c0f-a168fc3885c8"),
        new Guid("f1bc004e-5768-4bf7-a440-401d9f6bdab3"),
        new Guid("8900176e-d328-4b32-8df2-3f4405adf601"),
        new Guid("11f70abf-0221-49e2-9a36-9e405c599e78"),
        new Guid("b8b23253-f343-4f7d-829e-b95e9dac6a8b"),
        new Guid("e07e982a-728c-4f31-95dc-04819fdd9f87"),
        new Guid("04c1305e-5796-4c19-b710-d295887105eb"));
    /// <summary>
    /// Menu and MenuItem hold two and five keys. Only MenuItem's index 0 is in BlockLabels, with
    /// the label "{umbValue:title}".
    /// </summary>
    public static readonly IdCollection Menu = new("Menu", "jalsanexMenu",
        new Guid("5082e9b8-2f8e-4443-928f-2f2343330d66"),
        new Guid("340548aa-1661-497b-80ac-654df3715f0c"));
    public static readonly IdCollection MenuItem = new("Menu Item", "jalsanexMenuItem",
        new Guid("2690047f-33bd-410f-abbc-a8e252432953"),
        new Guid("705d440e-2f91-4479-8b52-9c74e0d66187"),
        new Guid("2219d41c-9d45-4414-9177-2a77aac7fb9e"),
        new Guid("8aeecc66-9415-4aa7-b405-e9ccb8e0ed33"),
        new Guid("bbf01fb2-b530-4ceb-a62b-5b6fc5b1805d"));
    public static readonly IdCollection Menus = new("Menus", "jalsanexMenus", new Guid("faeda056-84d2-4e91-862a-08b09406b32e"));
    /// <summary>
    /// Holds 17 keys, the same count as Form. It has no BlockLabels entry.
    /// </summary>
    public static readonly IdCollection Organization = new("Organization", "jalsanexOrganization",
        new Guid("fdd19403-85cc-4654-9689-242d818ebec3"),
        new Guid("7017fd23-4815-4763-8098-38eba87d0f65"),
        new Guid("21ec7a43-e998-4562-8dbd-847d2ba55bcc"),
        new Guid("40ac2527-0339-478d-8c64-9ed769abd025"),
        new Guid("1287fdc8-4ae8-48b3-a3d0-852921a5bd5c"),
        new Guid("ce97d49a-5291-4dc9-917f-176c0f8f6684"),
        new Guid("7a3adc88-916b-4b04-8926-92151d25f3dd"),
        new Guid("b95d9e55-a1fb-4289-9b59-239e012b21e4"),
        new Guid("b8fe21f6-7a90-49eb-b3b0-a8a01d4adf12"),
        new Guid("7a6e60fb-cca6-4e4f-ab71-529a50b8a812"),
        new Guid("6e9125d1-1557-44c9-8ee3-58b6d7241083"),
        new Guid("50f32097-cd85-4a9f-b16e-51c2be20ba66"),
        new Guid("86c85d5a-e6fc-43ae-b4e9-8c7e3c193eeb"),
        new Guid("2d135eae-6273-42c1-a713-812995eee141"),
        new Guid("9bc9c1d9-49a8-4caa-9282-e9ffc35f17e8"),
        new Guid("827b5db5-4f25-4993-b5be-79d6861896f2"),
        new Guid("c4e923be-62eb-4881-8854-f2d5ad194d61"));
    /// <summary>
    /// Five keys: 0 for the composition, then allowSearchIndexing, allowBrowserCache,
    /// inheritedInjectedCode and isolatedInjectedCode.
    /// </summary>
    public static readonly IdCollection PageAdvancedSettings = new("Page Advanced Settings", "jalsanexPageAdvancedSettings",
        new Guid("0ffaf3bc-dd51-4db1-8186-df2d7fc1dd39"),
        new Guid("4b871e71-8e89-4211-9c4f-f1945ab6e262"),
        new Guid("3318a76d-291f-416e-8df5-11c3985c7ebc"),
        new Guid("f8a4812c-1483-4754-b940-f44ca7f22183"),
        new Guid("39aeb3b8-d12b-4099-b8cc-63aba84a340e"));
    /// <summary>
    /// Two keys, with an alias that has no jalsanex prefix.
    /// </summary>
    public static readonly IdCollection PageNotFound = new("Page Not Found", "pageNotFound",
        new Guid("e8d090be-e0d0-42e5-9c6e-df6ccc979559"),
        new Guid("dac88bb2-44da-4d24-b3c9-1be5397ce64e"));
    /// <summary>
    /// Three keys: 0 for the culture-varying composition, 1 for metaTitle and 2 for
    /// metaDescription.
    /// </summary>
    public static readonly IdCollection PageProperties = new("Page Properties", "jalsanexPageProperties",
        new Guid("5488bff9-fc38-48ea-bd1b-fac1cdb48708"),
        new Guid("d18f47da-652c-42b4-81e0-9f02fb3b9832"),
        new Guid("4ac832e5-a29c-4392-a148-b949fdd7cb39"));
    /// <summary>
    /// Five keys. Its name follows the same Page pattern as the two compositions built with
    /// IsElement true.
    /// </summary>
    public static readonly IdCollection PageSocialSharing = new("Page Social Sharing", "jalsanexPageSocialSharing",
        new Guid("c9899c14-ed8f-48e9-ad58-2eb89e92445d"),
        new Guid("4cdc3a18-9d10-4f69-802d-0d6de93c47fa"),
        new Guid("df232c20-d6ae-4fa9-8ffa-94098d25f814"),
        new Guid("3c644446-1784-48cd-83b4-680fe75e7970"),
        new Guid("10669431-b06f-464b-9868-3e6798f1def8"));
    public static readonly IdCollection PathRedirect = new("Path Redirect", "jalsanexPathRedirect",
        new Guid("c061351c-6b30-496b-b7e7-f62e1ac626cb"),
        new Guid("ee7efcc3-8ed5-4780-ab45-b47265d8face"),
        new Guid("4dd84803-6878-4498-9762-425e3dbe4304"),
        new Guid("a9de9670-0d2e-47c0-94ec-01258429b738"),
        new Guid("7d229289-7be9-4bbf-95e7-c2c722b5d9b0"));
    /// <summary>
    /// Two keys, and not in BlockLabels.
    /// </summary>
    public static readonly IdCollection PlatformSettings = new("Platform Settings", "jalsanexPlatformSettings",
        new Guid("15751aab-f5f4-4f4a-ab37-811a77e9e9ac"),
        new Guid("05a08376-91d8-4cb2-b416-e03a2eab05fd"));
    /// <summary>
    /// Thirteen keys, the most of any settings entry here.
    /// </summary>
    public static readonly IdCollection Settings = new("Settings", "jalsanexSettings",
        new Guid("02552084-3758-440b-ab68-48a686fc564d"),
        new Guid("95d514cb-995d-471a-9dbe-4ddb1ef1bb42"),
        new Guid("613b06cd-3404-45ff-8a4b-d728b1e8d025"),
        new Guid("bec379a8-1cca-45b5-8e91-db8d4b3313cd"),
        new Guid("cbf78c49-4461-49e1-a093-718e9af5f8c1"),
        new Guid("fc78f2df-76b4-450d-8d14-62a8637d869b"),
        new Guid("04bea598-113b-4f89-b28c-18b01cce2606"),
        new Guid("17efcc9d-83b9-46a0-a075-ae39679365b4"),
        new Guid("96c2fff7-08b9-450a-8c07-454ee39da70b"),
        new Guid("9393a7d6-a83e-4161-89cc-67d387bc84ae"),
        new Guid("7026d66a-ce9d-43b4-a89d-4ce8beaaeac4"),
        new Guid("013f477d-57af-42be-b10b-b87772fd8db9"),
        new Guid("8cc04f77-2c9c-4bac-b6bd-38a68cf680a9"));
    /// <summary>
    /// The alias jalsanexSharedBlockItem does not match the display name Shared Block, so code that
    /// looks this type up must use the alias as written.
    /// </summary>
    public static readonly IdCollection SharedBlock = new("Shared Block", "jalsanexSharedBlockItem",
        new Guid("a4577686-7bf6-42cf-a034-7fa12c97857e"),
        new Guid("c7e3daed-348b-46ae-bfb8-7accfc186ce3"));
    /// <summary>
    /// Three keys, read by CreateSharedBlockBlockDocType: 0 for the type, 1 for blockName and 2 for
    /// sharedBlock. Index 0 is also the BlockLabels key for "Shared / {umbValue:blockName}".
    /// </summary>
    public static readonly IdCollection SharedBlockBlock = new("Shared Block Block", "jalsanexSharedBlockBlock",
        new Guid("a56aa777-5cf6-4243-833c-0b7589095b70"),
        new Guid("71850461-8515-4394-a4d4-6b5c6ee23a86"),
        new Guid("b5386f83-cd89-49c8-adb1-5a0d41d80294"));
    /// <summary>
    /// One key, the same count as ShortCodes below.
    /// </summary>
    public static readonly IdCollection SharedBlocks = new("Shared Blocks", "jalsanexSharedBlocks", new Guid("9b05fc31-86d2-409c-8b18-13e7c33de120"));
    /// <summary>
    /// Two keys. ListViewJalsanexShortCodes is a separate data type entry with its own key.
    /// </summary>
    public static readonly IdCollection ShortCode = new("Short Code", "jalsanexShortCode",
        new Guid("71842c2e-fee4-42ae-a6d0-d1371aaf7905"),
        new Guid("1f518522-124a-4e9e-b964-0dab490800a1"));
    public static readonly IdCollection ShortCodes = new("Short Codes", "jalsanexShortCodes", new Guid("ad06c0c4-1fd0-4bcc-907d-419d09a72376"));
    /// <summary>
    /// Three keys: 0 for the type, 1 for accessKey and 2 for expirationDate, the two values its
    /// block label reads.
    /// </summary>
    public static readonly IdCollection SiteAccessKey = new("Site Access Key", "jalsanexSiteAccessKey",
        new Guid("2efb7af9-d8e9-453f-8ceb-3a3228bd8b20"),
        new Guid("0d36608c-9cd2-4f36-aa5d-f233bcdacbc8"),
        new Guid("85de5467-c997-456e-866f-316f40e77da8"));
    /// <summary>
    /// Seven keys. Its block label shows only the socialNetwork value.
    /// </summary>
    public static readonly IdCollection SocialNetwork = new("Social Network", "jalsanexSocialNetwork",
        new Guid("a1edff68-7d56-40eb-8007-1a3501ca587e"),
        new Guid("cf2e3be5-c3b3-4a35-9618-c53a784c479b"),
        new Guid("37b18c49-031c-4cb7-ad58-618b0cfd2884"),
        new Guid("0a2a05cf-5264-4553-9c26-baf96c43ff3f"),
        new Guid("ff732ed0-f883-4da9-a67c-8002ac7dde8d"),
        new Guid("3726003d-025b-47f4-8ac9-d4986ec17300"),
        new Guid("6cb44499-7ace-4034-a295-2bdd585cbb66"));
    /// <summary>
    /// Four keys. Its block label reads title and telephoneNumber.
    /// </summary>
    public static readonly IdCollection Telephone = new("Telephone", "jalsanexTelephone",
        new Guid("cfd81f37-96e8-4a0e-8a31-d4b304ffacc3"),
        new Guid("65117b7b-0a05-458a-9089-6f5915b5d5a8"),
        new Guid("0a05c3aa-769b-4c66-803c-9b11f1cde02b"),
        new Guid("a2e82d28-dc5a-49ce-b0bd-96928533adde"));
    /// <summary>
    /// One key. Its alias is xmlSiteMap in lower camel case, unlike the XmlSiteMap template alias
    /// above.
    /// </summary>
    public static readonly IdCollection XmlSiteMap = new("XML Site Map", "xmlSiteMap", new Guid("2c456a13-964f-4a14-bfa8-18c6202dce90"));
}
