using System;

namespace CalsaTo.Integrations.Revit.UI
{
    /// <summary>
    /// The exception that is thrown when an error occurs in the Revit API.
    /// </summary>
    public class RevitApiException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RevitApiException"/> class.
        /// </summary>
        public RevitApiException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RevitApiException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public RevitApiException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RevitApiException"/> class with a specified error message and a
        /// reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no
        /// inner exception is specified.</param>
        public RevitApiException(string message, Exception inner) : base(message, inner)
        {
        }

    }
}
