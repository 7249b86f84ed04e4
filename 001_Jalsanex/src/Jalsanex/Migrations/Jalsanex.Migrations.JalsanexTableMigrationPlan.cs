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
using Jalsanex.Models;
using Jalsanex.Models.Schema;
using Jalsanex.Migrations;

namespace Jalsanex.Migrations
{
    /// <summary>
    /// Migration plan named "JalsanexTableMigration"; Umbraco records progress under this name, so
    /// renaming it would make the steps run again.
    /// </summary>
    public class JalsanexTableMigrationPlan : MigrationPlan
    {
        public JalsanexTableMigrationPlan() : base("JalsanexTableMigration")
        {
            // Starting from the empty state means a fresh install runs every step in order.
            From(string.Empty)
                // If a table is added, it will be detected as if its missing so its 
                // safe to add tables that exist (this will happen if a site already
                // has this package installed)
                .To<AddJalsanexSettingsTable>("AddJalsanexSettingsTable")
                ;
        }
    }
}
