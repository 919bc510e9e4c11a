namespace CalsaTo.Integrations.Revit.UI;

/// <summary>
/// One combo box entry; Item is null for an entry that only shows a text.
/// </summary>
public class ComboEntry<T>
{
    private readonly string _text;

    public ComboEntry(T item, string text)
    {
        Item = item;
        _text = text;
    }

    public T Item { get; }

    public override string ToString() => _text;
}
