using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalsaTo.Integrations.Mvvm.Controls.ItemSelectors;

namespace CalsaTo.Integrations.Mvvm.Issues.Views.Filters;

/// <summary>
/// Interaction logic for FilterSelectorView.xaml. Its DataContext is one filter of the issues
/// list: the chosen items are shown checked above the items still to choose, and a click on
/// either is handed to ItemSelectedCommand as an ItemSelectedRoutedEventArgs.
/// </summary>
public partial class FilterSelectorView : UserControl
{
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(string), typeof(FilterSelectorView), new PropertyMetadata(null));

    public static readonly DependencyProperty ItemTemplateProperty =
        DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate), typeof(FilterSelectorView), new PropertyMetadata(null));

    public static readonly DependencyProperty ItemSelectedCommandProperty =
        DependencyProperty.Register(nameof(ItemSelectedCommand), typeof(ICommand), typeof(FilterSelectorView), new PropertyMetadata(null));

    public FilterSelectorView() => InitializeComponent();

    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    public ICommand ItemSelectedCommand
    {
        get => (ICommand)GetValue(ItemSelectedCommandProperty);
        set => SetValue(ItemSelectedCommandProperty, value);
    }

    private void OnItemClick(object sender, RoutedEventArgs e)
    {
        var checkBox = (CheckBox)sender;
        ItemSelectedCommand?.Execute(new ItemSelectedRoutedEventArgs(e.RoutedEvent, sender, checkBox.DataContext, checkBox.IsChecked == true));
    }
}
