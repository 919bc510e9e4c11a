using System.Threading;
using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.Behaviors;
using CalsaTo.Integrations.Mvvm.Extensions;
using CalsaTo.Integrations.Mvvm.Issues.Controls;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels;

namespace CalsaTo.Integrations.Mvvm.Issues.Views;

/// <summary>
/// Interaction logic for IssuesListView.xaml. The view is the scroll controller of its view model,
/// and asks the issues view for the next page when the list is scrolled to its end.
/// </summary>
public partial class IssuesListView : UserControl, IScrollController
{
    public IssuesListView(IssuesListViewModel viewModel)
    {
        InitializeComponent();
        viewModel.ScrollController = this;
        DataContext = viewModel;
    }

    public void ScrollToTop()
    {
        IssuesListBox.GetFirstChildOfType<ScrollViewer>()?.ScrollToTop();
    }

    public void ScrollIntoView(object item)
    {
        IssuesListBox.ScrollIntoView(item);
    }

    private async void OnIssuesScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        if (e.VerticalOffset >= e.ExtentHeight - e.ViewportHeight
            && IssuesListBox.ItemsSource is IncrementalCollectionView { HasMoreItems: true } issuesView)
        {
            await issuesView.LoadMoreItemsAsync(CancellationToken.None);
        }
    }
}
