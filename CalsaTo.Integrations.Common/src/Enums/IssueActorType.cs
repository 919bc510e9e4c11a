/*
 * Tells whether an issue actor is one of two kinds of user or the system.
 */
namespace CalsaTo.Integrations.Common.Enums
{
    public enum IssueActorType
    {
        CalvarixUser,
        ExternalUser,
        System
    }
}
