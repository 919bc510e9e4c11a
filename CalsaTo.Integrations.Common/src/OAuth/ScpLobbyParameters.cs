using System;
using System.Collections.Generic;

namespace CalsaTo.Integrations.Common.OAuth
{
    /// <summary>
    /// Sign-in parameters of an SCP Lobby authorization server; settings may override each by name.
    /// </summary>
    public class ScpLobbyParameters : ICloneable
    {
        public string AuthenticationServerUri { get; set; }
        public string ClientId { get; set; }
        public string ResourceServerUri { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// A setting whose key names a parameter (any case) replaces that parameter's value.
        /// </summary>
        public void OverrideParameters(IEnumerable<KeyValuePair<string, string>> parameters)
        {
            foreach (var parameter in parameters)
            {
                var property = GetType().GetProperty(parameter.Key,
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                property?.SetValue(this, parameter.Value);
            }
        }
    }
}
