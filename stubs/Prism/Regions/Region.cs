// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Prism.Regions;

public interface IRegion : INotifyPropertyChanged
{
    string Name { get; set; }

    ObservableCollection<object> Views { get; }

    object ActiveView { get; }

    IRegionManager RegionManager { get; set; }

    IRegionBehaviorCollection Behaviors { get; }

    IRegionNavigationService NavigationService { get; set; }

    IRegionManager Add(object view, string viewName);

    void Remove(object view);

    void RemoveAll();

    object GetView(string viewName);

    void Activate(object view);
}

/// <summary>Holds views by name; at most one of them is active.</summary>
public class Region : IRegion
{
    private readonly Dictionary<object, string> _viewNames = new();
    private IRegionManager _regionManager;
    private object _activeView;

    public event PropertyChangedEventHandler PropertyChanged;

    public string Name { get; set; }

    public ObservableCollection<object> Views { get; } = new();

    public object ActiveView
    {
        get => _activeView;
        private set
        {
            _activeView = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ActiveView)));
        }
    }

    public IRegionManager RegionManager
    {
        get => _regionManager;
        set
        {
            _regionManager = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RegionManager)));
        }
    }

    public IRegionBehaviorCollection Behaviors { get; } = new RegionBehaviorCollection();

    public IRegionNavigationService NavigationService { get; set; }

    /// <summary>
    /// Unlike Prism, which throws when another view in the region already has this name, this stub
    /// accepts a repeated name, and GetView then returns whichever entry it finds first.
    /// </summary>
    public IRegionManager Add(object view, string viewName)
    {
        _viewNames[view] = viewName;
        Views.Add(view);
        return RegionManager;
    }

    public void Remove(object view)
    {
        _viewNames.Remove(view);
        Views.Remove(view);
        if (ActiveView == view)
        {
            ActiveView = null;
        }
    }

    public void RemoveAll()
    {
        foreach (var view in Views.ToList())
        {
            Remove(view);
        }
    }

    public object GetView(string viewName) => _viewNames.FirstOrDefault(p => p.Value == viewName).Key;

    /// <summary>
    /// Prism throws for a view that is not in the region; this stub makes any object active.
    /// </summary>
    public void Activate(object view) => ActiveView = view;
}

public class SingleActiveRegion : Region
{
}
