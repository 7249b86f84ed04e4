using System;
using Umbraco.Cms.Core.Packaging;

namespace Jalsanex.Core.Migrations
{
    /// <summary>
    /// Registers the package under the name "Jalsanex Starter".
    /// </summary>
    public class JalsanexPackageMigrationPlan : PackageMigrationPlan
    {
        public JalsanexPackageMigrationPlan() : base("Jalsanex Starter")
        {

        }

        /// <summary>
        /// This Guid is the migration state key; changing it makes the plan run again.
        /// </summary>
        protected override void DefinePlan() => To<JalsanexPackageMigration>(new Guid("845577ab-f14c-47aa-95f2-a9e5bf86d57D"));
    }
}
