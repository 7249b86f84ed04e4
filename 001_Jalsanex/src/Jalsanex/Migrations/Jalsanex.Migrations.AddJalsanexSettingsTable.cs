/*
 * Creates the settings table as one migration step, relying on the base class helper to skip
 * creation when a table of that name already exists.
 */
using System.Data.Common;
using System.Reflection.PortableExecutable;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Xml.XPath;
using NPoco;
using Umbraco.Cms.Core.Scoping;
using Umbraco.Cms.Infrastructure.Migrations;
using Umbraco.Cms.Infrastructure.Persistence.Querying;
using Umbraco.Cms.Infrastructure.Persistence.SqlSyntax;
using Umbraco.Extensions;
using Jalsanex.Models.Schema;
using Jalsanex.Migrations;

namespace Jalsanex.Migrations
{
    public class AddJalsanexSettingsTable : JalsanexTableMigrationBase
    {
        public AddJalsanexSettingsTable(IMigrationContext context) : base(context)
        {
        }

        protected override Task MigrateAsync()
        {
            // The table name checked comes from the NPoco mapping of JalsanexSettingsTable, not
            // from this class's name.
            CreateTableIfNotExists<JalsanexSettingsTable>();
            return Task.CompletedTask;
        }
    }
}
