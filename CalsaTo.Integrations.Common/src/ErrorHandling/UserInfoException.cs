using System;

namespace CalsaTo.Integrations.Common.ErrorHandling
{
    /// <summary>
    /// An error whose text and title are meant for the user as they are.
    /// </summary>
    public class UserInfoException : Exception
    {
        public UserInfoException(string userMessageText, string userMessageTitle) : base(userMessageText)
        {
            UserMessageText = userMessageText;
            UserMessageTitle = userMessageTitle;
        }

        public string UserMessageText { get; }
        public string UserMessageTitle { get; }
    }
}
