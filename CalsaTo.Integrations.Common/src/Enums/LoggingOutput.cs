/*
 * LoggingConfiguration writes one log file a day for File and logs nothing for None.
 */
namespace CalsaTo.Integrations.Common.Enums
{
    public enum LoggingOutput
    {
        None,
        File
    }
}
