/*
 * Holds the package name and package ID constants that the migration code shares.
 */
namespace Jalsanex.Migrations
{
    public class Config
    {
        public const string PackageName = "Jalsanex Starter";
        public const string CurrentPackageId = "845577ab-f14c-47aa-95f2-a9e5bf86d590";
    }
}
