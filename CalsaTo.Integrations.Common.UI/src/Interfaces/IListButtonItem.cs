/*
 * Gives a list button entry a numeric Id and display Text.
 */
namespace CalsaTo.Integrations.Common.UI.Interfaces
{
    public interface IListButtonItem
    {
        long Id { get; }
        string Text { get; }
    }
}
