/*
 * An exception that carries, beside its message, the lowest version counted as compatible.
 */
using System;

namespace CalsaTo.Integrations.Common.Exceptions
{
    public class BimVersionIncompatibleException : Exception
    {
        public BimVersionIncompatibleException(Version minimalCompatibleVersion, string message) : base(message)
        {
            MinimalCompatibleVersion = minimalCompatibleVersion;
        }

        public Version MinimalCompatibleVersion { get; }
    }
}
