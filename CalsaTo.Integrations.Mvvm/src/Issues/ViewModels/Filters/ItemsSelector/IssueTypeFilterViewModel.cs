/*
 * Offers a fixed set of issue types as selectable filter items, plus one special "all types" entry
 * with a null type. GetItems supplies five typed entries with display names from GetIssueTypeName.
 * RefreshData then appends the special entry to Items when something is selected. GetAllItem
 * returns that same instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector.Base;
using CalsaTo.Integrations.Mvvm.Properties;
using CalsaTo.Integrations.Common;


namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector
{
    public class IssueTypeFilterViewModel : ItemsSelectorFilterViewModel<IssueTypeViewModel>
    {
        /// <summary>
        /// Created once in the constructor and reused by both RefreshData and GetAllItem, so every
        /// refresh compares against and adds this same object.
        /// </summary>
        private readonly IssueTypeViewModel _allTypes;

        public IssueTypeFilterViewModel(
            Analytics analytics,
            IApplicationLoggingService logger)
            : base(FilterType.IssueType, analytics, logger)
        {
            _allTypes = new IssueTypeViewModel(null, Resources.IssueFiltersSpecialItemText, 0);
        }
        /// <summary>
        /// Completes synchronously through Task.FromResult, so the cancellation token is never
        /// checked and each call builds new instances.
        /// </summary>
        protected override Task<IEnumerable<IssueTypeViewModel>> GetItems(CancellationToken cancellationToken)
        {
            return Task.FromResult<IEnumerable<IssueTypeViewModel>>(new List<IssueTypeViewModel>
            {
                new IssueTypeViewModel(IssueType.Clash, GetIssueTypeName(IssueType.Clash), 1),
                new IssueTypeViewModel(IssueType.Error, GetIssueTypeName(IssueType.Error), 2),
                new IssueTypeViewModel(IssueType.Warning, GetIssueTypeName(IssueType.Warning), 3),
                new IssueTypeViewModel(IssueType.Information, GetIssueTypeName(IssueType.Information), 4),
                new IssueTypeViewModel(IssueType.Other, GetIssueTypeName(IssueType.Other), 5)
            });
        }
        /// <summary>
        /// Any value outside these five cases throws ArgumentOutOfRangeException, so a new
        /// IssueType member needs a case here as well as an entry in GetItems.
        /// </summary>
        private string GetIssueTypeName(IssueType type)
        {
            switch (type)
            {
                case IssueType.Error:
                    return Resources.IssueTypeErrorText;
                case IssueType.Warning:
                    return Resources.IssueTypeWarningText;
                case IssueType.Information:
                    return Resources.IssueTypeInformationText;
                case IssueType.Clash:
                    return Resources.IssueTypeClashText;
                case IssueType.Other:
                    return Resources.IssueTypeOtherText;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
        protected override async Task RefreshData(CancellationToken cancellationToken)
        {
            await base.RefreshData(cancellationToken);
            // This runs only after the base refresh has finished, and only while at least one item
            // is selected; the Contains check stops repeated refreshes from adding the special
            // entry twice.
            if (SelectedItems.Count > 0 && !Items.Contains(_allTypes))
            {
                Items.Add(_allTypes);
            }
        }
        protected override IssueTypeViewModel GetAllItem()
        {
            return _allTypes;
        }
    }
}
