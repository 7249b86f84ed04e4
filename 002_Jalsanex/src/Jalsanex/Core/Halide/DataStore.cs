/*
 * Holds the per-table settings for the data store and answers whether a named table uses lineage
 * features. A settings object carries a connection string and a list of table definitions.
 * TableUsesLineageFeatures looks the name up in that list and returns false when no definition
 * matches.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.Json;
using Jalsanex.Extensions;

namespace Jalsanex.Core.Halide
    {
    public class DataStoreTableSetting
        {
        public string TableName { get; set; } = string.Empty;
        public bool UseLineageFeatures { get; set; } = false;
        }

    public class DataStoreSettings
        {
        public List<DataStoreTableSetting> TableDefinitions { get; init; } = new List<DataStoreTableSetting>();
        public string SqlConnectionString { get; init; } = string.Empty;


        public bool TableUsesLineageFeatures(string tableName)
            {

            bool result = false; // default to false

            // This check runs before the list is looked at, so an empty name throws even when no
            // definitions exist.
            if (Strings.IsEmpty(tableName))
                {
                throw new Exception("Halide.DataStore.TableUsesLineageFeatures() => Table name cannot be empty");
                }

            if (!TableDefinitions.Any())
                {
                return false;
                }

            // Both names are lowercased, so "Orders" matches "ORDERS". If two definitions share a
            // name, the first in list order wins.
            DataStoreTableSetting tdef = TableDefinitions.FirstOrDefault(c => c.TableName.ToLower() == tableName.ToLower());
            if (tdef != null)
                {
                result = tdef.UseLineageFeatures;
                }

            return result;
            }
        }

    } // end namespace
