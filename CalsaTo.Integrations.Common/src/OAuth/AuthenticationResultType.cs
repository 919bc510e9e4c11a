/*
 * Outcome of a sign-in attempt; NotAuthenticated is the default value.
 */
namespace CalsaTo.Integrations.Common.OAuth
{
    public enum AuthenticationResultType
    {
        NotAuthenticated,
        Success,
        Refused
    }
}
