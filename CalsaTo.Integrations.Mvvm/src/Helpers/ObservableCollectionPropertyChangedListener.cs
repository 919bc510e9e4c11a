/*
 * Non-generic factory whose Create method builds an ObservableCollectionPropertyChangedListener<T>
 * for a collection of change-notifying items, with an optional property name that defaults to
 * empty.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CalsaTo.Integrations.Mvvm.Helpers;

public class ObservableCollectionPropertyChangedListener
{
    public ObservableCollectionPropertyChangedListener<T> Create<T>(ObservableCollection<T> collection, string propertyName = "") where T : INotifyPropertyChanged
    {
        return new ObservableCollectionPropertyChangedListener<T>(collection, propertyName);
    }
}
