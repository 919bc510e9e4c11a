namespace CalsaTo.Integrations.Mvvm;

/// <summary>
/// A list whose view filters its items by a search phrase; the filter gets the item and the phrase.
/// </summary>
public interface ISearchable
{
    Func<object, string, bool> SearchFilter { get; }
}
