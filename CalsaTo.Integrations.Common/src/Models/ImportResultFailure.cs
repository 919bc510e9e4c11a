/*
 * Failed import of one object: Success is always false, and the exception records the failure.
 */
using System;

namespace CalsaTo.Integrations.Common.Models
{
    public class ImportResultFailure<T> : ImportResult<T>
    {
        public ImportResultFailure(T importObject, Exception exception)
            : base(importObject, false)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
