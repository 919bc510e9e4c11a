/*
 * Declares three access levels, VIEWER, EDITOR and ADMIN, with values 0, 1 and 2.
 */
namespace CalsaTo.Integrations.Common
{
    public enum AccessLevel
    {
        VIEWER,
        EDITOR,
        ADMIN
    }
}
