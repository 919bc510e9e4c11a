/*
 * Names the four states a clash test can report.
 */
namespace CalsaTo.Integrations.Common.Dtos.Clashes.Enums
{
    public enum ClashTestStatus
    {
        Ready,
        Running,
        Compacting,
        Compacted
    }
}
