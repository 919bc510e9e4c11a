using System.Windows;

namespace CalsaTo.Integrations.Mvvm.AttachedProperties;

/// <summary>
/// TabItemStyle set on a view's content is the style of the tab the TabControl region adapter
/// wraps the view in.
/// </summary>
public static class TabsContainer
{
    public static readonly DependencyProperty TabItemStyleProperty =
        DependencyProperty.RegisterAttached("TabItemStyle", typeof(Style), typeof(TabsContainer), new PropertyMetadata(null));

    public static Style GetTabItemStyle(DependencyObject element)
    {
        return (Style)element?.GetValue(TabItemStyleProperty);
    }
}
