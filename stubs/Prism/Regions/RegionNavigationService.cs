// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Regions;

public interface IRegionNavigationService
{
    IRegion Region { get; }

    IRegionNavigationJournal Journal { get; }

    void RequestNavigate(string source, NavigationParameters navigationParameters);
}

public interface IRegionNavigationJournal
{
    void GoBack();
}

/// <summary>
/// Navigating tells the active view it is left (and removes it if its lifetime says so), reuses
/// a view of that name that accepts the navigation or adds a newly resolved one (given the view
/// model registered for it), activates it and tells it it is navigated to.
/// </summary>
public class RegionNavigationService : IRegionNavigationService, IRegionNavigationJournal
{
    private readonly IContainerProvider _container;
    private readonly List<(string Source, NavigationParameters Parameters)> _history = new();

    public RegionNavigationService(IRegion region, IContainerProvider container)
    {
        Region = region;
        _container = container;
    }

    public IRegion Region { get; }

    public IRegionNavigationJournal Journal => this;

    public void RequestNavigate(string source, NavigationParameters navigationParameters)
    {
        _history.Add((source, navigationParameters));
        Navigate(source, navigationParameters);
    }

    /// <summary>Shows the entry before the current one again.</summary>
    public void GoBack()
    {
        if (_history.Count > 1)
        {
            _history.RemoveAt(_history.Count - 1);
            var previous = _history[_history.Count - 1];
            Navigate(previous.Source, previous.Parameters);
        }
    }

    private void Navigate(string source, NavigationParameters navigationParameters)
    {
        var context = new NavigationContext(this, navigationParameters ?? new NavigationParameters());
        var current = Region.ActiveView;
        if (current != null)
        {
            Aware(current)?.OnNavigatedFrom(context);
            if (!KeepAlive(current))
            {
                Region.Remove(current);
            }
        }
        var view = Region.Views.FirstOrDefault(v => Region.GetView(source) == v && (Aware(v)?.IsNavigationTarget(context) ?? true));
        if (view == null)
        {
            view = _container.Resolve(typeof(object), source);
            if (view is FrameworkElement { DataContext: null } element && ViewModelLocationProvider.GetViewModelType(view.GetType()) is { } viewModelType)
            {
                element.DataContext = _container.Resolve(viewModelType);
            }
            Region.Add(view, source);
        }
        Region.Activate(view);
        Aware(view)?.OnNavigatedTo(context);
    }

    private static INavigationAware Aware(object view) => MvvmHelpers.GetImplementerFromViewOrViewModel<INavigationAware>(view);

    private static bool KeepAlive(object view) =>
        new[] { view, (view as FrameworkElement)?.DataContext }
            .Select(o => o?.GetType().GetCustomAttribute<RegionMemberLifetimeAttribute>())
            .All(a => a == null || a.KeepAlive);
}
