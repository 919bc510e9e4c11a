using System;
using System.Net;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.Exceptions;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;
using CalsaTo.Integrations.Common.UI.Forms;
using CalsaTo.Integrations.Common.UI.Properties;

namespace CalsaTo.Integrations.Common.UI.Services
{
    /// <summary>
    /// Tells the user to sign in again when the server refused the access token, and otherwise
    /// shows the error.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// Returns true when the error was an access-token refusal and the user was told to sign in
        /// again; other errors are left to the caller.
        /// </summary>
        public static bool HandleAccessTokenUserControlError(Exception exception, IApplicationLoggingService applicationLoggingService, Form parentForm = null)
        {
            if (!IsAccessTokenError(exception))
            {
                return false;
            }

            applicationLoggingService?.LogWarning($"The access token was refused: {exception.Message}");
            MessageBoxDialog.Show(parentForm, Resources.AUTH_WARNING_RECONNECT, Resources.AUTH_ERROR_TITLE);
            return true;
        }

        /// <summary>
        /// Like HandleAccessTokenUserControlError, but any other error is shown too, after the
        /// given message.
        /// </summary>
        public static bool HandleAccessTokenFormError(Exception exception, IApplicationLoggingService applicationLoggingService, string message, Form owner)
        {
            if (HandleAccessTokenUserControlError(exception, applicationLoggingService, owner))
            {
                return true;
            }

            MessageBoxDialog.Show(owner, message + Environment.NewLine + exception.Message, Resources.ERROR_MESSAGE_TITLE);
            return false;
        }

        private static bool IsAccessTokenError(Exception exception)
        {
            return exception is OAuthException
                   || exception is BIMClientException { StatusCode: HttpStatusCode.Unauthorized }
                   || exception.InnerException != null && IsAccessTokenError(exception.InnerException);
        }
    }
}
