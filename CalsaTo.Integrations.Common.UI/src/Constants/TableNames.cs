/*
 * Holds the names of the tests table and the clashes table.
 */
namespace CalsaTo.Integrations.Common.UI.Constants
{
    public static class TableNames
    {
        public const string TestsTable = "Tests";
        public const string ClashesTable = "Clashes";
    }
}
