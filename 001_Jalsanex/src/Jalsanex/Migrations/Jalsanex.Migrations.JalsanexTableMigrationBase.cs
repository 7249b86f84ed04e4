/*
 * Gives package migrations a shared helper that creates a table from a mapped entity type only
 * when no table of that name exists, so a step can run against a database that already has the
 * table.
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

namespace Jalsanex.Migrations
{
    /// <summary>
    /// Base migration class used to setup tables for the jalsanex package
    /// </summary>
    public abstract class JalsanexTableMigrationBase : AsyncMigrationBase
    {
        protected JalsanexTableMigrationBase(IMigrationContext context)
            : base(context) { }
        protected void CreateTableIfNotExists<TEntity>()
        {
            // The name is read from TEntity's NPoco mapping, so the existence check uses the same
            // table name that Create.Table will use.
            var entityTableName = Database.PocoDataFactory.ForType(typeof(TEntity)).TableInfo.TableName;
            if (!TableExists(entityTableName))
            {
                Create.Table<TEntity>().Do();
            }
        }
    }
}
