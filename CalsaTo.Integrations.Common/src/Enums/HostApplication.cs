/*
 * Names where code runs: the server or one of three host applications.
 */
namespace CalsaTo.Integrations.Common.Enums
{
    public enum HostApplication
    {
        Server,
        Navisworks,
        Revit,
        Civil3D
    }
}
