using System.Windows;

namespace CalsaTo.Integrations.Mvvm.Controls.ItemSelectors;

/// <summary>
/// Routed event data of an item selector: the item that was selected or deselected.
/// </summary>
public class ItemSelectedRoutedEventArgs : RoutedEventArgs
{
    public ItemSelectedRoutedEventArgs(RoutedEvent routedEvent, object source, object item, bool isSelected)
        : base(routedEvent, source)
    {
        Item = item;
        IsSelected = isSelected;
    }

    public object Item { get; }

    public bool IsSelected { get; }
}
