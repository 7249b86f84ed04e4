/*
 * Holds two constant strings: a package name and an identifier.
 */
namespace Jalsanex.Core.Helpers
{
    public class MigrationHelpers
    {

        public const string PackageName = "Jalsanex Starter";

        public const string PackageId = "845577ab-f14c-47aa-95f2-a9e5bf86d57D";

    }

}
