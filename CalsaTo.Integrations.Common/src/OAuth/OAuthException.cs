/*
 * OAuthClient raises it when the token endpoint answers with failure.
 */
using System;

namespace CalsaTo.Integrations.Common.OAuth
{
    public class OAuthException : Exception
    {
        public OAuthException(string message) : base(message)
        {
        }
    }
}
