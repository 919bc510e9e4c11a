/*
 * Base view model for issue-details panes. All of its state except `Header` arrives in one
 * `IssueDetailsParameters` bundle through `SetParameters` and is exposed as change-notifying
 * properties. Refreshes requested by `RefreshableViewModel` pass through the sealed `RefreshData`
 * into the overridable `OnRefreshData`, which logs unexpected failures and lets cancellations
 * through. `OnRefreshData` sees whatever values were last handed to `SetParameters`.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using CalsaTo.Integrations.Mvvm.Prism;
using CalsaTo.Integrations.Mvvm.Prism.Regions;
using CalsaTo.Integrations.Mvvm.ViewModels;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.Base
{
    public abstract class IssueDetailsBaseViewModel : RefreshableViewModel, ISupportParameters<IssueDetailsParameters>
    {
        private string _header;
        private IssueDisplayMode _displayMode;
        private IssueViewModel _issueViewModel;
        private EditModeIssueViewModel _editModeIssueViewModel;
        private bool _updateIssueDetails;
        private bool _isNavigatingToIssue;
        private bool _isNavigatingBetweenIssues;

        /// <summary>
        /// The header is fixed here because its setter is private and nothing else in the class
        /// assigns it.
        /// </summary>
        protected IssueDetailsBaseViewModel(IApplicationLoggingService logger, string header) : base(logger)
        {
            Header = header;
        }

        /// <summary>
        /// Unlike the other injected collaborators, this one has a public setter, so code outside
        /// `SetParameters` may replace it.
        /// </summary>
        public IControllerRegionManager RegionManager { get; set; }

        public IIssueDetailsDisplayModeController DetailsDisplayModeController { get; private set; }

        public IssueDisplayMode DisplayMode
        {
            get => _displayMode;
            private set => SetProperty(ref _displayMode, value);
        }

        public string Header
        {
            get => _header;
            private set => SetProperty(ref _header, value);
        }

        public IssueViewModel IssueViewModel
        {
            get => _issueViewModel;
            protected set => SetProperty(ref _issueViewModel, value);
        }

        public EditModeIssueViewModel EditModeIssueViewModel
        {
            get => _editModeIssueViewModel;
            private set => SetProperty(ref _editModeIssueViewModel, value);
        }

        public bool UpdateIssueDetails
        {
            get => _updateIssueDetails;
            private set => SetProperty(ref _updateIssueDetails, value);
        }

        public bool IsNavigatingToIssue
        {
            get => _isNavigatingToIssue;
            private set => SetProperty(ref _isNavigatingToIssue, value);
        }

        public bool IsNavigatingBetweenIssues
        {
            get => _isNavigatingBetweenIssues;
            private set => SetProperty(ref _isNavigatingBetweenIssues, value);
        }

        /// <summary>
        /// Copies every field of the bundle through the property setters, so each change goes
        /// through `SetProperty`. A null `parameters` fails on the first line with a
        /// `NullReferenceException`.
        /// </summary>
        public void SetParameters(IssueDetailsParameters parameters)
        {
            DisplayMode = parameters.DisplayMode;
            RegionManager = parameters.RegionManager;
            IssueViewModel = parameters.IssueViewModel;
            DetailsDisplayModeController = parameters.DetailsDisplayModeController;
            EditModeIssueViewModel = parameters.EditModeIssueViewModel;
            UpdateIssueDetails = parameters.UpdateIssueDetails;
            IsNavigatingToIssue = parameters.IsNavigatingToIssue;
            IsNavigatingBetweenIssues = parameters.IsNavigatingBetweenIssues;
        }

        /// <summary>
        /// Sealed so that subclasses put their work in `OnRefreshData` and cannot skip the logging.
        /// Cancellations of either kind are rethrown without logging, so a cancelled refresh does
        /// not show up as an error. Any other exception is logged and then rethrown with `throw;`,
        /// which keeps its original stack trace.
        /// </summary>
        protected sealed override async Task RefreshData(CancellationToken cancellationToken)
        {
            try
            {
                await OnRefreshData(cancellationToken);
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception);
                throw;
            }
        }

        /// <summary>
        /// The default has nothing to load and returns an already completed task.
        /// </summary>
        protected virtual Task OnRefreshData(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
