using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Mvvm.Controls.ItemSelectors;
using CalsaTo.Integrations.Mvvm.ViewModels;
using Prism.Commands;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector.Base
{
    /// <summary>
    /// Base of the multi-choice filters of the issues list. Items holds what can still be chosen,
    /// SelectedItems what was chosen; picking the "all" item clears the choice. FiltersCount is the
    /// number of chosen items, or of all items while none is chosen.
    /// </summary>
    public abstract class ItemsSelectorFilterViewModel<T> : RefreshableViewModel where T : class
    {
        private ObservableCollection<T> _items = new ObservableCollection<T>();
        private int _allItemsCount;
        private int _filtersCount;

        protected ItemsSelectorFilterViewModel(FilterType filterType, Analytics analytics, IApplicationLoggingService logger)
            : base(logger)
        {
            SelectedItems.CollectionChanged += (sender, args) => FiltersCount = GetFiltersCount();
        }

        public ObservableCollection<T> SelectedItems { get; } = new ObservableCollection<T>();

        public ObservableCollection<T> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        /// <summary>
        /// The number of items the last refresh loaded, without the "all" item.
        /// </summary>
        public int AllItemsCount
        {
            get => _allItemsCount;
            private set => SetProperty(ref _allItemsCount, value);
        }

        public int FiltersCount
        {
            get => _filtersCount;
            private set => SetProperty(ref _filtersCount, value);
        }

        /// <summary>
        /// Takes the ItemSelectedRoutedEventArgs of the selector the view shows.
        /// </summary>
        public DelegateCommand<object> ItemSelectedCommand => new DelegateCommand<object>(OnItemSelected);

        protected abstract Task<IEnumerable<T>> GetItems(CancellationToken cancellationToken);

        protected abstract T GetAllItem();

        protected virtual int GetFiltersCount()
        {
            return SelectedItems.Count > 0 ? SelectedItems.Count : AllItemsCount;
        }

        /// <summary>
        /// Loads the items again; those already chosen stay chosen and are not offered twice.
        /// </summary>
        protected override async Task RefreshData(CancellationToken cancellationToken)
        {
            var items = (await GetItems(cancellationToken)).ToList();
            AllItemsCount = items.Count;
            Items = new ObservableCollection<T>(items.Where(i => !SelectedItems.Contains(i)));
            FiltersCount = GetFiltersCount();
        }

        protected virtual void OnItemSelected(object o)
        {
            if (o is not ItemSelectedRoutedEventArgs { Item: T item } eventArgs)
            {
                return;
            }

            var allItem = GetAllItem();
            if (Equals(item, allItem))
            {
                ClearSelectedItems();
                return;
            }

            if (eventArgs.IsSelected)
            {
                Items.Remove(item);
                if (!SelectedItems.Contains(item))
                {
                    SelectedItems.Add(item);
                }

                if (!Items.Contains(allItem))
                {
                    Items.Add(allItem);
                }
            }
            else if (SelectedItems.Remove(item))
            {
                Items.Add(item);
                if (SelectedItems.Count == 0)
                {
                    Items.Remove(allItem);
                }
            }
        }

        /// <summary>
        /// Puts the chosen items back among the choices and removes the "all" item.
        /// </summary>
        public virtual void ClearSelectedItems()
        {
            foreach (var item in SelectedItems.ToList())
            {
                SelectedItems.Remove(item);
                if (!Items.Contains(item))
                {
                    Items.Add(item);
                }
            }

            Items.Remove(GetAllItem());
        }
    }
}
