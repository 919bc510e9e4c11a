using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Mvvm.ViewModels;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.ItemsSelector.Base
{
    /// <summary>
    /// Base class for single-choice pickers. A refresh resets the selection when GetSelectedItem
    /// gives one and reloads the items, and SearchFilter adapts the view's object-typed filter to T.
    /// </summary>
    public abstract class ItemsSelectorDetailsViewModel<T> : RefreshableViewModel, ISearchable
        where T : class
    {
        private T _selectedItem;
        private ObservableCollection<T> _items;

        protected abstract Task<IEnumerable<T>> GetItems(CancellationToken cancellationToken);

        protected ItemsSelectorDetailsViewModel(IApplicationLoggingService logger) : base(logger)
        {
            // The "as" cast passes null for items of another type, so OnSearchFilter must handle
            // null items.
            SearchFilter = (item, searchPhrase) => OnSearchFilter(item as T, searchPhrase);
        }

        public T SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public ObservableCollection<T> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        protected override async Task RefreshData(CancellationToken cancellationToken)
        {
            // The selection is reset before the await when GetSelectedItem gives one; otherwise the
            // current selection is kept. GetItems overrides may then set
            // SelectedItem themselves, and that value wins.
            SelectedItem = GetSelectedItem() ?? SelectedItem;
            var items = await GetItems(cancellationToken);
            Items = new ObservableCollection<T>(items);
        }

        protected virtual T GetSelectedItem()
        {
            return default;
        }

        public Func<object, string, bool> SearchFilter { get; }
        protected abstract bool OnSearchFilter(T item, string searchPhrase);
    }
}
