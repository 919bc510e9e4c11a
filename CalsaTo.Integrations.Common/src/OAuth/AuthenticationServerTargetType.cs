/*
 * Kind of authorization server; for Okta the client sends the email as login hint.
 */
namespace CalsaTo.Integrations.Common.OAuth
{
    public enum AuthenticationServerTargetType
    {
        AutodeskAuthServer,
        OktaAuthServer
    }
}
