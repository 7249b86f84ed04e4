/*
 * Writes display labels into the JSON configuration that Umbraco keeps for data types, reading and
 * updating the umbracoDataType table directly. Each public method opens a scope that does not
 * complete on its own and fetches the matching rows. It deserializes each config and replaces a
 * label only where a known key maps to a different text. Only changed rows are written back, and
 * the scope is completed once after the loop. Both methods read and write with LabelJsonOptions,
 * and both log and return false when anything throws.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Umbraco.Cms.Infrastructure.Scoping;

namespace Jalsanex.Helpers.Schema;

public static partial class UmbracoSchema
{
    // Stored data type configuration uses camelCase names; unset values are left out.
    private static readonly JsonSerializerOptions LabelJsonOptions = new(JsonSerializerDefaults.Web) { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

    // Block label per element type key, in the {umbValue:alias} form of the back office.
    private static readonly Dictionary<Guid, string> BlockLabels = new()
    {
        { Identifiers.SharedBlockBlock[0], "Shared / {umbValue:blockName}" },
        { Identifiers.PathRedirect[0], "{umbValue:source} \u2192 {umbValue:destination} ({umbValue:code})" },
        { Identifiers.DomainRedirect[0], "{umbValue:source} \u2192 {umbValue:destination} ({umbValue:code})" },
        { Identifiers.Email[0], "{umbValue:title} / {umbValue:emailAddress}" },
        { Identifiers.FormSelectItem[0], "{umbValue:displayText}" },
        { Identifiers.FormCheckBoxField[0], "{umbValue:fieldName} / Required: {umbValue:required}" },
        { Identifiers.FormRadioField[0], "{umbValue:fieldName} / Required: {umbValue:required}" },
        { Identifiers.FormSelectField[0], "{umbValue:fieldName} / Required: {umbValue:required}" },
        { Identifiers.FormTextField[0], "{umbValue:fieldName} / Required: {umbValue:required}" },
        { Identifiers.FormHiddenField[0], "Hidden Field ({umbValue:fieldName})" },
        { Identifiers.InjectableCode[0], "Injected Code / {umbValue:environment} / {umbValue:blockName}" },
        { Identifiers.MailingAddress[0], "{umbValue:title}" },
        { Identifiers.MenuItem[0], "{umbValue:title}" },
        { Identifiers.SiteAccessKey[0], "{umbValue:accessKey} / Exp: {umbValue:expirationDate}" },
        { Identifiers.SocialNetwork[0], "{umbValue:socialNetwork}" },
        { Identifiers.Telephone[0], "{umbValue:title} / {umbValue:telephoneNumber}" }
    };

    // List view column templates per property alias.
    private static readonly Dictionary<string, string> ListViewColumnLabels = new()
    {
        { "umbracoWidth", "{umbValue:value}" },
        { "umbracoHeight", "{umbValue:value}" },
        { "aspectRatio", "{umbValue:value}" },
        { "umbracoBytes", "{umbValue:value | bytes}" },
        { "submissionCount", "{umbValue:value}" }
    };

    /// <summary>
    /// Writes the block labels into the stored configuration of every block list data type.
    /// Blocks of other element types keep their label.
    /// </summary>
    public static bool AddBlockListLabels(IScopeProvider scopeProvider)
    {
        try
        {
            // With autoComplete false, nothing written below is kept unless scope.Complete runs.
            // An exception skips that call, so disposing the scope rolls back every update made so
            // far, including updates for rows that were already processed.
            using var scope = scopeProvider.CreateScope(autoComplete: false);
            // Fetches every block list data type, not only the Jalsanex ones. Blocks of other
            // element types are then left alone because the BlockLabels lookup finds no entry for
            // them.
            var rows = scope.Database.Fetch<UmbracoDataTypeBlockList>("select * from umbracoDataType where propertyEditorAlias = @0", "Umbraco.BlockList");
            foreach (var row in rows)
            {
                // Rows with no stored config are skipped, so they are never given an empty config.
                if (string.IsNullOrEmpty(row.Config)) continue;
                var config = JsonSerializer.Deserialize<BlocksDto>(row.Config, LabelJsonOptions);
                if (config == null) continue;

                var changed = false;
                foreach (var block in config.Blocks)
                {
                    // The inequality check leaves a row unchanged when its label already matches,
                    // so a second run writes nothing. Example: a block whose ContentElementTypeKey
                    // is Identifiers.Telephone[0] and whose label is empty gets "{umbValue:title}
                    // / {umbValue:telephoneNumber}". A block of Identifiers.FormFileUploadField[0]
                    // has no entry, so it keeps whatever label it had.
                    if (BlockLabels.TryGetValue(block.ContentElementTypeKey, out var label) && block.Label != label)
                    {
                        block.Label = label;
                        changed = true;
                    }
                }

                if (changed)
                {
                    // Serializes with the same options used for reading, so property names go back
                    // in camelCase and null values are dropped. The JSON is passed as parameter @0
                    // rather than placed in the SQL text.
                    scope.Database.Execute("update umbracoDataType set config = @0 where nodeId = @1", JsonSerializer.Serialize(config, LabelJsonOptions), row.NodeId);
                }
            }
            scope.Complete();
            return true;
        }
        catch (Exception ex)
        {
            // Only the exception message is logged, and the caller sees false.
            Serilog.Log.Error($"Jalsanex => Could not add block list labels; {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Writes the column templates into the stored configuration of the Jalsanex list views.
    /// </summary>
    public static bool AddListViewLabels(IScopeProvider scopeProvider)
    {
        // Index 0 of each entry is matched against umbracoNode.uniqueId below. List view data
        // types outside these eight are never touched.
        Guid[] listViews =
        [
            Identifiers.ListViewJalsanexCategories[0],
            Identifiers.ListViewJalsanexCategoryGroup[0],
            Identifiers.ListViewJalsanexForm[0],
            Identifiers.ListViewJalsanexForms[0],
            Identifiers.ListViewJalsanexMenus[0],
            Identifiers.ListViewJalsanexSharedBlocks[0],
            Identifiers.ListViewJalsanexShortCodes[0],
            Identifiers.ListViewJalsanexThemedImageFolder[0]
        ];

        try
        {
            using var scope = scopeProvider.CreateScope(autoComplete: false);
            // The join supplies uniqueId from umbracoNode, matched on nodeId. The Where filter
            // runs in memory after all list views have been fetched.
            var rows = scope.Database.Fetch<UmbracoDataTypeListView>("select umbracoDataType.*, umbracoNode.uniqueId from umbracoDataType inner join umbracoNode on umbracoNode.id = umbracoDataType.nodeId where umbracoDataType.propertyEditorAlias = @0", "Umbraco.ListView");
            foreach (var row in rows.Where(r => listViews.Contains(r.UniqueId)))
            {
                if (string.IsNullOrEmpty(row.Config)) continue;
                var config = JsonSerializer.Deserialize<ListViewDto>(row.Config, LabelJsonOptions);
                if (config == null) continue;

                var changed = false;
                foreach (var property in config.IncludeProperties)
                {
                    // Columns are matched by property alias. Example: an included column with
                    // alias umbracoBytes gets "{umbValue:value | bytes}", while a column whose
                    // alias is not in ListViewColumnLabels keeps its template.
                    if (ListViewColumnLabels.TryGetValue(property.Alias, out var label) && property.NameTemplate != label)
                    {
                        property.NameTemplate = label;
                        changed = true;
                    }
                }

                if (changed)
                {
                    scope.Database.Execute("update umbracoDataType set config = @0 where nodeId = @1", JsonSerializer.Serialize(config, LabelJsonOptions), row.NodeId);
                }
            }
            // Reached only after every changed row has been updated, and it commits all of those
            // updates together.
            scope.Complete();
            return true;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error($"Jalsanex => Could not add list view labels; {ex.Message}");
            return false;
        }
    }
}
