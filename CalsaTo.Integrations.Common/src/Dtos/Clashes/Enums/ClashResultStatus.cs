/*
 * Names the states a clash result can be in, from New to Void_Closed.
 */
namespace CalsaTo.Integrations.Common.Dtos.Clashes.Enums
{
    public enum ClashResultStatus
    {
        New,
        Open,
        Closed,
        Void,
        Void_Closed
    }
}
