/*
 * Creates or updates Umbraco data types from the project's config objects, one public extension
 * method per editor kind, all running synchronously by blocking on the async data type service.
 * Each TryCreate method first looks up an existing data type by the configured name and deletes it
 * if its key differs from the configured key. It then looks the data type up again by key, builds
 * a configuration for the matching property editor and hands everything to the private save path.
 * The save path reuses the found data type or builds a new one under the root, sets its UI alias
 * from a fixed map of editor aliases and then calls update or create as the super user. Errors
 * inside the try blocks are logged and turned into a false result.
 */
using Serilog;
using Jalsanex.Helpers.Schema.Configurations;
using Jalsanex.Models;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Strings;

namespace Jalsanex.Helpers.Schema.Helpers
{
    /// <summary>
    /// Static holder for the IDataTypeService extension methods; it keeps no state between calls,
    /// so each call reads and writes the data type store directly.
    /// </summary>
    public static class UmbracoSchemaDataTypeHelpers
    {
        /// <summary>
        /// Passes only the first element of the collection to the service and blocks on the async
        /// lookup with Result, so a service failure surfaces as an exception from this call.
        /// </summary>
        public static IDataType GetDataType(this IDataTypeService dataTypeService, IdCollection id)
        {
            return dataTypeService.GetAsync(id[0]).Result;
        }

        /// <summary>
        /// Returns null without calling the service when the key is null or Guid.Empty. Any
        /// exception from the lookup is swallowed and also yields null, so callers cannot tell "not
        /// found" from "lookup failed".
        /// </summary>
        public static IDataType GetDataType(this IDataTypeService dataTypeService, Guid? key)
        {
            IDataType dataType = null;
            try
            {
                if (key.HasValue)
                {
                    if (key.Value != Guid.Empty)
                    {
                        // Result blocks until the async lookup completes; a faulted task throws
                        // here and the catch below absorbs it.
                        dataType = dataTypeService.GetAsync(key.Value).Result;
                    }
                }
            }
            catch
            {
            }
            return dataType;
        }

        /// <summary>
        /// Ensures a block list data type exists with the configured name, key and blocks,
        /// returning true only when the final create or update reports success.
        /// </summary>
        public static bool TryCreateBlockListDataType(this IDataTypeService dataTypeService, BlockListDataTypeConfig dataTypeConfig)
        {
            // The lookup by name finds any data type already using the configured name, whichever
            // key it has.
            IDataType? dataType = dataTypeService.GetAsync(dataTypeConfig.EditorName).Result;
            // Example: config "Hero Blocks" with key K, and a stored "Hero Blocks" with key J. J
            // differs from K, so the stored one is removed and the name is free for K. If the
            // stored one already has key K, it is kept and updated below instead.
            if (dataType != null && dataType.Key != dataTypeConfig.Key)
            {
                // A failed delete is only logged inside DeleteDataType, so the method goes on and
                // may then try to create a second data type with the same name.
                dataTypeService.DeleteDataType(dataType.Key);
            }
            // Null here means nothing is stored under the configured key (or the key is empty),
            // which makes the save step create a new data type.
            dataType = GetDataType(dataTypeService, dataTypeConfig.Key);

            try
            {
                // First throws when no editor with this alias is registered; that exception is
                // caught below, logged and reported as false.
                IDataEditor? propertyEditor = dataTypeConfig.PropertyEditorCollection.First(x => x.Alias == "Umbraco.BlockList");

                var blockListConfiguration = new BlockListConfiguration
                {
                    Blocks = dataTypeConfig.BlockConfigurations.ToArray()
                };
                // A round trip through the configuration serializer turns the typed configuration
                // object into a plain key/value dictionary, the form that ConfigurationData is
                // given in the save step.
                var configuration = dataTypeConfig.ConfigurationEditorJsonSerializer.Deserialize<IDictionary<string, object>>(dataTypeConfig.ConfigurationEditorJsonSerializer.Serialize(blockListConfiguration));

                // The Delete-then-lookup order matters: the key lookup must run after the delete
                // so the save sees the current state of the store.
                return dataTypeService.SaveDataType(dataType, propertyEditor, dataTypeConfig, configuration);
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace or the data type name.
                Log.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same delete, lookup and save sequence as the block list method, configured with the
        /// radio button list editor and the config's value list.
        /// </summary>
        public static bool TryCreateRadioListDataType(this IDataTypeService dataTypeService, RadioListDataTypeConfig dataTypeConfig)
        {
            IDataType? dataType = dataTypeService.GetAsync(dataTypeConfig.EditorName).Result;
            if (dataType != null && dataType.Key != dataTypeConfig.Key)
            {
                dataTypeService.DeleteDataType(dataType.Key);
            }
            dataType = GetDataType(dataTypeService, dataTypeConfig.Key);

            // The values are copied into a new list, so the configuration holds its own list
            // rather than the config object's collection; an empty ValueList gives an empty Items
            // list.
            List<string> updatedValueList = new List<string>();
            if (dataTypeConfig.ValueList.Count > 0)
            {
                foreach (var item in dataTypeConfig.ValueList)
                {
                    updatedValueList.Add(item);
                }
            }

            try
            {
                IDataEditor? propertyEditor = dataTypeConfig.PropertyEditorCollection.First(x => x.Alias == "Umbraco.RadioButtonList");

                var valueListConfiguration = new ValueListConfiguration()
                {
                    Items = updatedValueList
                };

                // Serializing then deserializing yields the dictionary form of the value list
                // configuration, with property names as the serializer writes them.
                var configuration = dataTypeConfig.ConfigurationEditorJsonSerializer.Deserialize<IDictionary<string, object>>(dataTypeConfig.ConfigurationEditorJsonSerializer.Serialize(valueListConfiguration));

                return dataTypeService.SaveDataType(dataType, propertyEditor, dataTypeConfig, configuration);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds a flexible dropdown data type from the value list and the Multiple flag,
        /// following the same replace-by-name then save-by-key sequence.
        /// </summary>
        public static bool TryCreateDropdownDataType(this IDataTypeService dataTypeService, DropdownDataTypeConfig dataTypeConfig)
        {
            IDataType? dataType = dataTypeService.GetAsync(dataTypeConfig.EditorName).Result;
            if (dataType != null && dataType.Key != dataTypeConfig.Key)
            {
                dataTypeService.DeleteDataType(dataType.Key);
            }
            // Unlike the other methods, the key lookup here calls the service directly instead of
            // GetDataType and sits outside the try block, so any exception it raises leaves the
            // method rather than becoming a false result.
            dataType = dataTypeService.GetAsync(dataTypeConfig.Key).Result;

            List<string> updatedValueList = new List<string>();
            if (dataTypeConfig.ValueList.Count > 0)
            {
                foreach (var item in dataTypeConfig.ValueList)
                {
                    updatedValueList.Add(item);
                }
            }

            try
            {
                IDataEditor? propertyEditor = dataTypeConfig.PropertyEditorCollection.First(x => x.Alias == "Umbraco.DropDown.Flexible");

                // Multiple is passed through from the config, so the same method builds both
                // single and multi-select dropdowns.
                var dropDownConfiguration = new DropDownFlexibleConfiguration()
                {
                    Items = updatedValueList,
                    Multiple = dataTypeConfig.Multiple
                };

                var configuration = dataTypeConfig.ConfigurationEditorJsonSerializer.Deserialize<IDictionary<string, object>>(dataTypeConfig.ConfigurationEditorJsonSerializer.Serialize(dropDownConfiguration));

                return dataTypeService.SaveDataType(dataType, propertyEditor, dataTypeConfig, configuration);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates or updates a list view (collection) data type; isMedia only changes which
        /// collection view aliases the default layouts point at.
        /// </summary>
        public static bool TryCreateListViewDataType(this IDataTypeService dataTypeService, ListViewDataTypeConfig dataTypeConfig, bool isMedia = false)
        {
            IDataType? dataType = dataTypeService.GetAsync(dataTypeConfig.EditorName).Result;
            if (dataType != null && dataType.Key != dataTypeConfig.Key)
            {
                dataTypeService.DeleteDataType(dataType.Key);
            }
            dataType = GetDataType(dataTypeService, dataTypeConfig.Key);

            // Set defaults if properties are not provided
            if (dataTypeConfig.Layouts == null || dataTypeConfig.Layouts.Length == 0)
            {
                // The defaults are written back onto the caller's config object, so a reused
                // config keeps these layouts on later calls. With isMedia true the two layouts get
                // the Media table and grid views; otherwise the Document ones.
                dataTypeConfig.Layouts = new[]
                {
                    new ListViewLayout
                    {
                        Name = "List",
                        Icon = "icon-list",
                        CollectionView = isMedia ? "Umb.CollectionView.Media.Table" : "Umb.CollectionView.Document.Table"
                    },
                    new ListViewLayout
                    {
                        Name = "Grid",
                        Icon = "icon-thumbnails-small",
                        CollectionView = isMedia ? "Umb.CollectionView.Media.Grid" : "Umb.CollectionView.Document.Grid"
                    }
                };
            }

            // An empty or null list of included columns is replaced by three system columns, each
            // with an empty header.
            if (dataTypeConfig.IncludeProperties == null || dataTypeConfig.IncludeProperties.Length == 0)
            {
                dataTypeConfig.IncludeProperties = new[]
                {
                    new ListViewProperty { Alias = "sortOrder", Header = "", IsSystem = true },
                    new ListViewProperty { Alias = "updateDate", Header = "", IsSystem = true },
                    new ListViewProperty { Alias = "creator", Header = "", IsSystem = true }
                };
            }


            // Order by name
            dataTypeConfig.OrderBy = "name";

            // Ensure BulkActionPermissions is set
            dataTypeConfig.BulkActionPermissions ??= new ListViewDefaults.BulkActionPermissions();

            try
            {
                IDataEditor? propertyEditor = dataTypeConfig.PropertyEditorCollection.First(x => x.Alias == "Umbraco.ListView");

                // The configuration dictionary is built by hand here rather than through the
                // serializer, so the keys are exactly these camelCase strings and the values are
                // stored as the objects given.
                var listViewConfiguration = new Dictionary<string, object>
                {
                    ["layouts"] = dataTypeConfig.Layouts,
                    ["includeProperties"] = dataTypeConfig.IncludeProperties,
                    ["bulkActionPermissions"] = dataTypeConfig.BulkActionPermissions,
                    ["icon"] = dataTypeConfig.Icon ?? "icon-list",
                    ["showContentFirst"] = dataTypeConfig.ShowContentFirst,
                    ["useInfiniteEditor"] = dataTypeConfig.UseInfiniteEditor,
                    ["pageSize"] = dataTypeConfig.PageSize,
                    ["orderDirection"] = dataTypeConfig.OrderDirection ?? "desc",
                    ["orderBy"] = dataTypeConfig.OrderBy ?? "updateDate",
                    ["tabName"] = dataTypeConfig.TabName ?? string.Empty

                };

                // The hand-built dictionary is passed as the configuration, so an existing list
                // view has its whole configuration replaced by these ten entries.
                return dataTypeService.SaveDataType(dataType, propertyEditor, dataTypeConfig, listViewConfiguration);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Builds a label data type whose only setting is the config's value type, using the shared
        /// delete, lookup and save sequence.
        /// </summary>
        public static bool TryCreateLabelDataType(this IDataTypeService dataTypeService, LabelDataTypeConfig dataTypeConfig)
        {
            IDataType? dataType = dataTypeService.GetAsync(dataTypeConfig.EditorName).Result;
            if (dataType != null && dataType.Key != dataTypeConfig.Key)
            {
                dataTypeService.DeleteDataType(dataType.Key);
            }

            dataType = GetDataType(dataTypeService, dataTypeConfig.Key);

            try
            {
                IDataEditor? propertyEditor = dataTypeConfig.PropertyEditorCollection.First(x => x.Alias == "Umbraco.Label");

                var labelConfiguration = new LabelConfiguration
                {
                    ValueType = dataTypeConfig.ValueType
                };

                // The label configuration goes through the same serializer round trip to become a
                // dictionary.
                var configuration = dataTypeConfig.ConfigurationEditorJsonSerializer.Deserialize<IDictionary<string, object>>(dataTypeConfig.ConfigurationEditorJsonSerializer.Serialize(labelConfiguration));

                return dataTypeService.SaveDataType(dataType, propertyEditor, dataTypeConfig, configuration);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates or updates a data type for the custom rest call editor, storing its URLs and
        /// button text as plain configuration entries.
        /// </summary>
        public static bool TryCreateMakeRestCallDataType(this IDataTypeService dataTypeService, MakeRestCallDataTypeConfig dataTypeConfig)
        {
            IDataType? dataType = dataTypeService.GetAsync(dataTypeConfig.EditorName).Result;
            if (dataType != null && dataType.Key != dataTypeConfig.Key)
            {
                dataTypeService.DeleteDataType(dataType.Key);
            }
            dataType = GetDataType(dataTypeService, dataTypeConfig.Key);

            try
            {
                // GetPropertyEditorUiAlias maps this editor alias to the Sysafen UI registered in
                // App_Plugins/Sysafen/umbraco-package.json.
                IDataEditor? propertyEditor = dataTypeConfig.PropertyEditorCollection.First(x => x.Alias == "MakeRestCallPropertyEditor");

                // Values are stored as the config holds them; nothing here checks that the URLs
                // are present or well formed.
                var makeRestCallConfiguration = new Dictionary<string, object>
                {
                    ["restUrl"] = dataTypeConfig.RestUrl,
                    ["statusRestUrl"] = dataTypeConfig.StatusRestUrl,
                    ["abortRestUrl"] = dataTypeConfig.AbortRestUrl,
                    ["buttonText"] = dataTypeConfig.ButtonText
                };

                // The editor alias found above maps to the Sysafen UI alias in
                // GetPropertyEditorUiAlias, which becomes the EditorUiAlias of the saved data
                // type.
                return dataTypeService.SaveDataType(dataType, propertyEditor, dataTypeConfig, makeRestCallConfiguration);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds a media picker data type, copying crops, filter, multiplicity, validation limit,
        /// start node and focal point settings from the config.
        /// </summary>
        public static bool TryCreateMediaPickerDataType(this IDataTypeService dataTypeService, MediaPickerDataTypeConfig dataTypeConfig)
        {
            IDataType? dataType = dataTypeService.GetAsync(dataTypeConfig.EditorName).Result;
            if (dataType != null && dataType.Key != dataTypeConfig.Key)
            {
                dataTypeService.DeleteDataType(dataType.Key);
            }
            dataType = GetDataType(dataTypeService, dataTypeConfig.Key);

            try
            {
                IDataEditor? propertyEditor = dataTypeConfig.PropertyEditorCollection.First(x => x.Alias == "Umbraco.MediaPicker3");

                var mediaPickerConfiguration = new MediaPicker3Configuration
                {
                    Crops = dataTypeConfig.Crops,
                    Filter = dataTypeConfig.Filter,
                    Multiple = dataTypeConfig.Multiple,
                    ValidationLimit = dataTypeConfig.ValidationLimit,
                    StartNodeId = dataTypeConfig.StartNodeId,
                    EnableLocalFocalPoint = dataTypeConfig.EnableLocalFocalPoint,
                    IgnoreUserStartNodes = dataTypeConfig.IgnoreUserStartNodes
                };

                // The typed media picker configuration becomes a dictionary through the serializer
                // before it is saved.
                var configuration = dataTypeConfig.ConfigurationEditorJsonSerializer.Deserialize<IDictionary<string, object>>(dataTypeConfig.ConfigurationEditorJsonSerializer.Serialize(mediaPickerConfiguration));

                return dataTypeService.SaveDataType(dataType, propertyEditor, dataTypeConfig, configuration);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds a multi URL picker data type with the config's min and max counts and start node
        /// setting.
        /// </summary>
        public static bool TryCreateMultiUrlPickerDataType(this IDataTypeService dataTypeService, MultiUrlPickerDataTypeConfig dataTypeConfig)
        {
            IDataType? dataType = dataTypeService.GetAsync(dataTypeConfig.EditorName).Result;
            if (dataType != null && dataType.Key != dataTypeConfig.Key)
            {
                dataTypeService.DeleteDataType(dataType.Key);
            }
            dataType = GetDataType(dataTypeService, dataTypeConfig.Key);

            try
            {
                IDataEditor? propertyEditor = dataTypeConfig.PropertyEditorCollection.First(x => x.Alias == "Umbraco.MultiUrlPicker");

                var multiUrlPickerConfiguration = new MultiUrlPickerConfiguration
                {
                    IgnoreUserStartNodes = dataTypeConfig.IgnoreUserStartNodes,
                    MinNumber = dataTypeConfig.MinNumber,
                    MaxNumber = dataTypeConfig.MaxNumber,
                };

                // Serializer round trip again, giving the dictionary form that replaces any stored
                // configuration.
                var configuration = dataTypeConfig.ConfigurationEditorJsonSerializer.Deserialize<IDictionary<string, object>>(dataTypeConfig.ConfigurationEditorJsonSerializer.Serialize(multiUrlPickerConfiguration));

                return dataTypeService.SaveDataType(dataType, propertyEditor, dataTypeConfig, configuration);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds a multi node tree picker data type; the tree source from the config decides what
        /// the picker browses.
        /// </summary>
        public static bool TryCreateMntpDataType(this IDataTypeService dataTypeService, MntpDataTypeConfig dataTypeConfig)
        {
            IDataType? dataType = dataTypeService.GetAsync(dataTypeConfig.EditorName).Result;
            if (dataType != null && dataType.Key != dataTypeConfig.Key)
            {
                dataTypeService.DeleteDataType(dataType.Key);
            }
            dataType = GetDataType(dataTypeService, dataTypeConfig.Key);

            try
            {
                IDataEditor? propertyEditor = dataTypeConfig.PropertyEditorCollection.First(x => x.Alias == "Umbraco.MultiNodeTreePicker");

                var multinodeTreepickerConfiguration = new MultiNodePickerConfiguration
                {
                    IgnoreUserStartNodes = dataTypeConfig.IgnoreUserStartNodes,
                    MinNumber = dataTypeConfig.MinNumber,
                    MaxNumber = dataTypeConfig.MaxNumber,
                    TreeSource = dataTypeConfig.TreeSource
                };

                // The dictionary produced here carries the tree source along with the min, max and
                // start node settings.
                var configuration = dataTypeConfig.ConfigurationEditorJsonSerializer.Deserialize<IDictionary<string, object>>(dataTypeConfig.ConfigurationEditorJsonSerializer.Serialize(multinodeTreepickerConfiguration));

                return dataTypeService.SaveDataType(dataType, propertyEditor, dataTypeConfig, configuration);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds an integer data type with minimum, maximum and step values, using a locally built
        /// editor instead of one taken from the config's editor collection.
        /// </summary>
        public static bool TryCreateNumericDataType(this IDataTypeService dataTypeService, NumericDataTypeConfig dataTypeConfig)
        {
            IDataType? dataType = dataTypeService.GetAsync(dataTypeConfig.EditorName).Result;
            if (dataType != null && dataType.Key != dataTypeConfig.Key)
            {
                dataTypeService.DeleteDataType(dataType.Key);
            }
            dataType = GetDataType(dataTypeService, dataTypeConfig.Key);

            try
            {
                // The editor is constructed with a DataValueEditorFactory from the config's
                // service provider and an integer configuration editor whose defaults hold min,
                // max and step.
                var propertyEditor = new DataEditor(new DataValueEditorFactory(dataTypeConfig.ServiceProvider))
                {
                    Alias = "Umbraco.Integer",
                    ExplicitConfigurationEditor = new IntegerConfigurationEditor
                    {
                        DefaultConfiguration = new Dictionary<string, object>
                        {
                            { "min", dataTypeConfig.Minimum },
                            { "max", dataTypeConfig.Maximum },
                            { "step", dataTypeConfig.StepSize }
                        }
                    }
                };

                // No configuration dictionary is passed, so the save step leaves ConfigurationData
                // untouched on an existing data type; min, max and step reach the store only
                // through the editor given here.
                return dataTypeService.SaveDataType(dataType, propertyEditor, dataTypeConfig, null);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds a true/false toggle data type with no configuration of its own.
        /// </summary>
        public static bool TryCreateToggleDataType(this IDataTypeService dataTypeService, ToggleDataTypeConfig dataTypeConfig)
        {
            IDataType? dataType = dataTypeService.GetAsync(dataTypeConfig.EditorName).Result;
            if (dataType != null && dataType.Key != dataTypeConfig.Key)
            {
                dataTypeService.DeleteDataType(dataType.Key);
            }
            dataType = GetDataType(dataTypeService, dataTypeConfig.Key);

            try
            {
                IDataEditor? propertyEditor = dataTypeConfig.PropertyEditorCollection.First(x => x.Alias == "Umbraco.TrueFalse");

                // With null configuration an existing toggle keeps whatever ConfigurationData it
                // already has, and only its name, parent and UI alias are refreshed.
                return dataTypeService.SaveDataType(dataType, propertyEditor, dataTypeConfig, null);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Shared save step for every TryCreate method; it receives the data type found by key (or
        /// null), the editor, the config and an optional configuration dictionary.
        /// </summary>
        private static async Task<bool> SaveDataTypeAsync(this IDataTypeService dataTypeService, IDataType? dataType, IDataEditor editor, DataTypeConfigBase dataTypeConfig, IDictionary<string, object>? configuration)
        {
            try
            {
                // Null is returned for editor aliases missing from the map, so such data types are
                // saved with a null EditorUiAlias.
                var uiAlias = GetPropertyEditorUiAlias(editor.Alias);

                // Null means no data type exists under the configured key, so a new one is built
                // with that key and name at the root.
                if (dataType == null)
                {
                    // The two branches differ only in ConfigurationData; when configuration is
                    // null the new data type keeps what the DataType constructor gives it.
                    if (configuration != null)
                    {
                        dataType = new DataType(editor, dataTypeConfig.ConfigurationEditorJsonSerializer, Constants.System.Root)
                        {
                            Key = dataTypeConfig.Key,
                            Name = dataTypeConfig.EditorName,
                            EditorUiAlias = uiAlias,
                            ConfigurationData = configuration,
                            ParentId = Constants.System.Root
                        };
                    }
                    else
                    {
                        dataType = new DataType(editor, dataTypeConfig.ConfigurationEditorJsonSerializer, Constants.System.Root)
                        {
                            Key = dataTypeConfig.Key,
                            Name = dataTypeConfig.EditorName,
                            EditorUiAlias = uiAlias,
                            ParentId = Constants.System.Root
                        };
                    }
                }
                else
                {
                    // An existing data type is moved to the root and renamed to the configured
                    // name, which matches the name freed by the earlier delete.
                    dataType.Name = dataTypeConfig.EditorName;
                    dataType.ParentId = Constants.System.Root;
                    dataType.EditorUiAlias = uiAlias;
                    // Only a non-null configuration replaces the stored one, so callers passing
                    // null keep existing settings.
                    if (configuration != null)
                    {
                        dataType.ConfigurationData = configuration;
                    }
                }

                // HasIdentity separates a data type loaded from the store from one just
                // constructed, choosing update for the first and create for the second.
                if (dataType.HasIdentity)
                {
                    // Both calls act as the super user key, so no current user is needed for the
                    // save.
                    var updateResult = await dataTypeService.UpdateAsync(dataType, Constants.Security.SuperUserKey);
                    return updateResult.Success;
                }
                else
                {
                    var updateResult = await dataTypeService.CreateAsync(dataType, Constants.Security.SuperUserKey);
                    return updateResult.Success;
                }
            }
            catch
            {
                // Exceptions here are not logged, so a false result from this path leaves no log
                // entry.
                return false;
            }
        }

        /// <summary>
        /// Blocks the caller until the async save finishes; since SaveDataTypeAsync catches its own
        /// exceptions, this normally just returns its bool.
        /// </summary>
        private static bool SaveDataType(this IDataTypeService dataTypeService, IDataType? dataType, IDataEditor editor, DataTypeConfigBase dataTypeConfig, IDictionary<string, object>? configuration)
        {
            return dataTypeService.SaveDataTypeAsync(dataType, editor, dataTypeConfig, configuration).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Deletes the data type with the given key as the super user and logs the key and status
        /// on failure instead of throwing.
        /// </summary>
        private static void DeleteDataType(this IDataTypeService dataTypeService, Guid key)
        {
            // Blocks until the delete finishes so the following create sees its outcome.
            var deleteResult = dataTypeService.DeleteAsync(key, Constants.Security.SuperUserKey).GetAwaiter().GetResult();
            if (!deleteResult.Success)
            {
                Log.Error("Could not delete data type {Key}: {Status}", key, deleteResult.Status);
            }
        }

        /// <summary>
        /// Maps a server-side property editor alias to the UI alias stored on the data type; for
        /// example "Umbraco.TrueFalse" gives "Umb.PropertyEditorUi.Toggle", and any alias not
        /// listed gives null.
        /// </summary>
        private static string? GetPropertyEditorUiAlias(string editorAlias)
        {
            // Some UI aliases are shared: "Umbraco.RichText" and "Umbraco.TinyMCE" both map to the
            // TinyMCE UI, and "Umbraco.MultiNodeTreePicker" maps to the ContentPicker UI while
            // "Umbraco.ContentPicker" maps to DocumentPicker.
            return editorAlias switch
            {
                "Umbraco.BlockList" => "Umb.PropertyEditorUi.BlockList",
                "Umbraco.BlockGrid" => "Umb.PropertyEditorUi.BlockGrid",
                "Umbraco.CheckBoxList" => "Umb.PropertyEditorUi.CheckBoxList",
                "Umbraco.ColorPicker" => "Umb.PropertyEditorUi.ColorPicker",
                // The only difference between these two color pickers are the config, but they must be different property editor aliases, so we need to map this one accordingly
                "Umbraco.ColorPicker.EyeDropper" => "Umb.PropertyEditorUi.EyeDropper",
                "Umbraco.ContentPicker" => "Umb.PropertyEditorUi.DocumentPicker",
                "Umbraco.DateTime" => "Umb.PropertyEditorUi.DatePicker",
                "Umbraco.DropDown.Flexible" => "Umb.PropertyEditorUi.Dropdown",
                "Umbraco.ImageCropper" => "Umb.PropertyEditorUi.ImageCropper",
                "Umbraco.Integer" => "Umb.PropertyEditorUi.Integer",
                "Umbraco.Decimal" => "Umb.PropertyEditorUi.Decimal",
                "Umbraco.ListView" => "Umb.PropertyEditorUi.Collection",
                "Umbraco.MediaPicker3" => "Umb.PropertyEditorUi.MediaPicker",
                "Umbraco.MemberPicker" => "Umb.PropertyEditorUi.MemberPicker",
                "Umbraco.MemberGroupPicker" => "Umb.PropertyEditorUi.MemberGroupPicker",
                "Umbraco.MultiNodeTreePicker" => "Umb.PropertyEditorUi.ContentPicker",
                "Umbraco.MultipleTextstring" => "Umb.PropertyEditorUi.MultipleTextString",
                "Umbraco.Label" => "Umb.PropertyEditorUi.Label",
                "Umbraco.RadioButtonList" => "Umb.PropertyEditorUi.RadioButtonList",
                "Umbraco.Slider" => "Umb.PropertyEditorUi.Slider",
                "Umbraco.Tags" => "Umb.PropertyEditorUi.Tags",
                "Umbraco.TextBox" => "Umb.PropertyEditorUi.TextBox",
                "Umbraco.TextArea" => "Umb.PropertyEditorUi.TextArea",
                "Umbraco.RichText" => "Umb.PropertyEditorUi.TinyMCE",
                "Umbraco.TinyMCE" => "Umb.PropertyEditorUi.TinyMCE",
                "Umbraco.TrueFalse" => "Umb.PropertyEditorUi.Toggle",
                "Umbraco.MarkdownEditor" => "Umb.PropertyEditorUi.MarkdownEditor",
                "Umbraco.UserPicker" => "Umb.PropertyEditorUi.UserPicker",
                "Umbraco.UploadField" => "Umb.PropertyEditorUi.UploadField",
                "Umbraco.EmailAddress" => "Umb.PropertyEditorUi.EmailAddress",
                "Umbraco.MultiUrlPicker" => "Umb.PropertyEditorUi.MultiUrlPicker",
                "MakeRestCallPropertyEditor" => "Sysafen.PropertyEditorUi.MakeRestCall",
                "YouTubePropertyEditor" => "Sysafen.PropertyEditorUi.YouTube",
                _ => null
            };
        }
    }
}
