using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Jalsanex.Core.Halide;

/// <summary>
/// Checks the status table and runs any migrations if needed
/// </summary>
public class DsMigration
    {

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="dataStore">DataStore</param>
    public DsMigration(DataStore dataStore)
        {

        // CurrentVersion starts at 2.0, so a new database with no status row counts as up to date
        // and RunMigrations does nothing.
        this.DataStore = dataStore;

        // Latest version is 2.0
        CurrentVersion = 2.0;

        // Retrieve the current status record's version
        DataReaderSettings readerSettings = new()
            {
            SqlConnectionString = this.DataStore.Settings.SqlConnectionString,
            CommandString = "SELECT TOP 1 * FROM [dbo].[datastore_status]"
            };

        using (DataReader dr = new(readerSettings))
            {
            // The record does not exist...just exit because the database is brand new.
            if (!dr.DataReady())
                {
                return;
                }

            // Read the status table
            dr.Read();
            // The version comes from the first status row only.
            CurrentVersion = dr.Value<double>("version");
            }
        }


    #region "Properties"

    private DataStore DataStore { get; }

    private double CurrentVersion { get; }

    #endregion


    #region "Public Methods"


    /// <summary>
    /// Runs any migrations needed to bring the DataStore up to the latest version
    /// </summary>
    public void RunMigrations()
        {

        // Nothing to do if we are using the latest version
        if (Math.Abs(2.0 - CurrentVersion) <= 0)
            {
            return;
            }


        // Migrate from version 1.3 ==> to 2.0
        if (Math.Abs(CurrentVersion - 1.3) < 0.00001)
            {
            // Only a stored version within 0.00001 of 1.3 is migrated. Any other version that is
            // not exactly 2.0 is left as it is.
            Migrate_1_3_to_2_0();
            }
        }

    #endregion


    #region "Private Methods"

    /// <summary>
    /// Migrates the DataStore from version 1.3 to 2.0
    /// </summary>
    public void Migrate_1_3_to_2_0()
        {
        // The table is emptied before the insert, so exactly one row, version 2.0, remains for the
        // constructor's TOP 1 read.
        var sql = $@"
truncate table [dbo].[datastore_status]

insert into [dbo].[datastore_status] ([version]) values ({2.0})
";

        DataReaderSettings myDataReaderSettings = new()
            {
            SqlConnectionString = DataStore.Settings.SqlConnectionString,
            CommandString = sql
            };


        using (DataReader dr = new(myDataReaderSettings))
            {
            dr.Execute();
            // Failures show up in LastError rather than as an exception from Execute, so they are
            // checked here and rethrown.
            if (Strings.HasValue(dr.LastError))
                {
                throw new Exception("Halide.DsMigration.Migrate_1_3_to_2_0() => " + dr.LastError);
                }

            // The DataStore status is set to version 2.0 now
            }
        }

    #endregion

    }
