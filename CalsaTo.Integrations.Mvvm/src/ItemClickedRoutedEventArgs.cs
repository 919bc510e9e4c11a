/*
 * Routed event arguments that carry the clicked item's data context and whether it was selected,
 * along with the routed event and its source.
 */
using System.Windows;

namespace CalsaTo.Integrations.Mvvm;

public class ItemClickedRoutedEventArgs : RoutedEventArgs
{
  public object DataContext { get; }

  public bool IsSelected { get; }

  public ItemClickedRoutedEventArgs(RoutedEvent routedEvent, object source, object dataContext, bool isSelected)
      : base(routedEvent, source)
  {
    DataContext = dataContext;
    IsSelected = isSelected;
  }
}
