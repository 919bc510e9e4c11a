/*
 * Supplies the priority filter's fixed choices: five priorities built in memory, each with a
 * localized label and an order value from 1 to 5. An "all" entry with a null priority and order 0
 * is added to Items after a refresh whenever something is selected.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector.Base;
using CalsaTo.Integrations.Mvvm.Properties;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector
{
    public class IssuePriorityFilterViewModel : ItemsSelectorFilterViewModel<IssuePriorityViewModel>
    {
        private readonly IssuePriorityViewModel _allTypes;

        public IssuePriorityFilterViewModel(Analytics analytics, IApplicationLoggingService logger)
            : base(FilterType.Priority, analytics, logger)
        {
            // A null priority with order 0 places the "all" entry before the real priorities,
            // which use 1 to 5.
            _allTypes = new IssuePriorityViewModel(null, Resources.IssueFiltersSpecialItemText, 0);
        }

        /// <summary>
        /// Makes no I/O, and the token is not used. Each call builds new instances, so only
        /// _allTypes keeps its identity across refreshes.
        /// </summary>
        protected override Task<IEnumerable<IssuePriorityViewModel>> GetItems(CancellationToken cancellationToken)
        {
            return Task.FromResult<IEnumerable<IssuePriorityViewModel>>(new List<IssuePriorityViewModel>
            {
                new IssuePriorityViewModel(IssuePriority.NoPriority, GetIssueTypeName(IssuePriority.NoPriority), 1),
                new IssuePriorityViewModel(IssuePriority.Critical, GetIssueTypeName(IssuePriority.Critical), 2),
                new IssuePriorityViewModel(IssuePriority.High, GetIssueTypeName(IssuePriority.High), 3),
                new IssuePriorityViewModel(IssuePriority.Medium, GetIssueTypeName(IssuePriority.Medium), 4),
                new IssuePriorityViewModel(IssuePriority.Low, GetIssueTypeName(IssuePriority.Low), 5)
            });
        }

        /// <summary>
        /// Maps a priority to its resource text. Any value without a case throws
        /// ArgumentOutOfRangeException, so a new priority needs a case here.
        /// </summary>
        private string GetIssueTypeName(IssuePriority type)
        {
            switch (type)
            {
                case IssuePriority.Critical:
                    return Resources.IssuePriorityCriticalText;
                case IssuePriority.High:
                    return Resources.IssuePriorityHighText;
                case IssuePriority.Low:
                    return Resources.IssuePriorityLowText;
                case IssuePriority.Medium:
                    return Resources.IssuePriorityMediumText;
                case IssuePriority.NoPriority:
                    return Resources.IssuePriorityNoPriorityText;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// The base refresh is awaited first. The Contains check stops a second "all" entry when
        /// refreshes repeat.
        /// </summary>
        protected override async Task RefreshData(CancellationToken cancellationToken)
        {
            await base.RefreshData(cancellationToken);

            // Add 'All' entry if it isn't present and we have selected items
            if (SelectedItems.Count > 0 && !Items.Contains(_allTypes))
                Items.Add(_allTypes);
        }

        /// <summary>
        /// Always the same instance, which lets RefreshData's Contains check find it.
        /// </summary>
        protected override IssuePriorityViewModel GetAllItem()
        {
            return _allTypes;
        }
    }
}
