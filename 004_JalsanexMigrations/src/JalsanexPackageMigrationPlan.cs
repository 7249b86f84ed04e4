/*
 * Defines an Umbraco package migration plan registered under Config.PackageName, with a single
 * step that takes an install from the empty starting state to JalsanexStarterMigration, using
 * Config.CurrentPackageId as the target state.
 */
using Umbraco.Cms.Core.Packaging;

namespace Jalsanex.Migrations
{
    public class JalsanexPackageMigrationPlan : PackageMigrationPlan
    {
        public JalsanexPackageMigrationPlan() : base(Config.PackageName)
        {
        }

        protected override void DefinePlan()
        {
            // From initial version to the current version
            From(string.Empty)
                .To<JalsanexStarterMigration>(Config.CurrentPackageId);

        }
    }
}
