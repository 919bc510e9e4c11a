/*
 * Immutable pair of message text and title, both fixed by the constructor.
 */
namespace CalsaTo.Integrations.Common.UI.Models;

public class MessageAndTitle
{
    public string Message { get; }

    public string Title { get; }

    public MessageAndTitle(string message, string title)
    {
        Message = message;
        Title = title;
    }
}
