/*
 * Priority levels of an issue; LOW shares Low's value.
 */
namespace CalsaTo.Integrations.Common
{
    public enum IssuePriority
    {
        Uninitialized,
        None,
        NoPriority,
        Minor,
        Low,
        LOW = Low,
        Medium,
        High,
        Critical
    }
}
