/*
 * Supplies the status filter's fixed choices: Open, InProgress, Solved and Closed, built in memory
 * with localized labels and order values from 1 to 4. An "all" entry with a null status and order
 * 0 joins Items after a refresh whenever the selection is non-empty.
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
    public class IssueStatusFilterViewModel : ItemsSelectorFilterViewModel<IssueStatusViewModel>
    {
        private readonly IssueStatusViewModel _allTypes;

        public IssueStatusFilterViewModel(Analytics analytics, IApplicationLoggingService logger)
            : base(FilterType.Status, analytics, logger)
        {
            // A null status with order 0 puts the "all" entry ahead of the statuses, which use 1
            // to 4.
            _allTypes = new IssueStatusViewModel(null, Resources.IssueFiltersSpecialItemText, 0);
        }

        /// <summary>
        /// Makes no I/O, and the token is not used. New instances are created on each call.
        /// </summary>
        protected override Task<IEnumerable<IssueStatusViewModel>> GetItems(CancellationToken cancellationToken)
        {
            return Task.FromResult<IEnumerable<IssueStatusViewModel>>(new List<IssueStatusViewModel>
            {
                new IssueStatusViewModel(IssueStatus.Open, GetIssueTypeName(IssueStatus.Open), 1),
                new IssueStatusViewModel(IssueStatus.InProgress, GetIssueTypeName(IssueStatus.InProgress), 2),
                new IssueStatusViewModel(IssueStatus.Solved, GetIssueTypeName(IssueStatus.Solved), 3),
                new IssueStatusViewModel(IssueStatus.Closed, GetIssueTypeName(IssueStatus.Closed), 4)
            });
        }

        /// <summary>
        /// Maps a status to its resource text. Any value without a case throws
        /// ArgumentOutOfRangeException, so a new status needs a case here.
        /// </summary>
        private string GetIssueTypeName(IssueStatus type)
        {
            switch (type)
            {
                case IssueStatus.Closed:
                    return Resources.IssueStatusClosedText;
                case IssueStatus.InProgress:
                    return Resources.IssueStatusInProgressText;
                case IssueStatus.Open:
                    return Resources.IssueStatusOpenText;
                case IssueStatus.Solved:
                    return Resources.IssueStatusSolvedText;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// The base refresh is awaited first. The Contains check keeps repeated refreshes from
        /// adding a second "all" entry.
        /// </summary>
        protected override async Task RefreshData(CancellationToken cancellationToken)
        {
            await base.RefreshData(cancellationToken);

            // Add 'All' entry if it isn't present and we have selected items
            if (SelectedItems.Count > 0 && !Items.Contains(_allTypes))
                Items.Add(_allTypes);
        }

        /// <summary>
        /// Returns the single instance created in the constructor.
        /// </summary>
        protected override IssueStatusViewModel GetAllItem()
        {
            return _allTypes;
        }
    }
}
