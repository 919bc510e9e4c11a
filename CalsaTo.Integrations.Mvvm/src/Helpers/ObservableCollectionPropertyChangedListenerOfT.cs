/*
 * Turns property changes on any item of an observable collection into one event. The constructor
 * subscribes to the items already present, and collection notifications then attach to each added
 * item and detach from each removed one. Each change passes through a property-name filter before
 * ItemPropertyChanged is raised with the item as sender.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace CalsaTo.Integrations.Mvvm.Helpers;

/// <summary>
/// Follows the items of a collection, also those added later, and raises ItemPropertyChanged when
/// one of them changes the named property; an empty name stands for every property.
/// </summary>
public class ObservableCollectionPropertyChangedListener<T> where T : INotifyPropertyChanged
{
    private readonly ObservableCollection<T> _collection;
    private readonly string _propertyName;

    public ObservableCollectionPropertyChangedListener(ObservableCollection<T> collection, string propertyName)
    {
        _collection = collection ?? throw new ArgumentNullException(nameof(collection));
        _propertyName = propertyName;
        _collection.CollectionChanged += OnCollectionChanged;
        // CollectionChanged reports only later changes, so items present at construction are
        // subscribed here.
        foreach (var item in _collection)
        {
            item.PropertyChanged += OnItemPropertyChanged;
        }
    }

    public event PropertyChangedEventHandler ItemPropertyChanged;

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Detaching old items before attaching new ones means an item that is moved appears in
        // both lists but stays subscribed once.
        foreach (T item in e.OldItems ?? Array.Empty<T>())
        {
            item.PropertyChanged -= OnItemPropertyChanged;
        }

        foreach (T item in e.NewItems ?? Array.Empty<T>())
        {
            item.PropertyChanged += OnItemPropertyChanged;
        }
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // With a name set, a change raised with a null or empty PropertyName does not pass, since
        // it is not equal to that name.
        if (string.IsNullOrEmpty(_propertyName) || e.PropertyName == _propertyName)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
