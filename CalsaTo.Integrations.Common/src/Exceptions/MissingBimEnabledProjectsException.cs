/*
 * An exception that carries only a message and adds no fields of its own.
 */
using System;

namespace CalsaTo.Integrations.Common.Exceptions
{
    public class MissingBimEnabledProjectsException : Exception
    {
        public MissingBimEnabledProjectsException(string message) : base(message)
        {
        }
    }
}
