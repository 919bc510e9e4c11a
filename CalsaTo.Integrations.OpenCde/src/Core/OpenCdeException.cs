using System;


namespace CalsaTo.Integrations.OpenCde.Core;

/// <summary>
/// Represents errors that occur during OpenCDE operations.
/// </summary>
public class OpenCdeException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="OpenCdeException"/> class.
    /// </summary>
    public OpenCdeException()
    {
    }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="OpenCdeException"/> class.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    public OpenCdeException(string message)
        : base(message)
    {
    }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="OpenCdeException"/> class.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public OpenCdeException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
