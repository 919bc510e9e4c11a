/*
 * Lists the host's saved viewpoints as one flat, indented list. On publish, it turns each picked
 * viewpoint into an issue through the progress dialog. OnDialogOpened fills Viewpoints and then
 * awaits InitializeValues from the base class, keeping IsLoading true meanwhile so PublishCommand
 * stays disabled. Closing the dialog cancels the shared initialization token. Publish gathers the
 * selections and hands a publishing process to the progress dialog as the action to run once it
 * opens. This dialog closes with OK only when the progress dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Dialogs;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using CalsaTo.Integrations.Mvvm.ViewModels;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Common.UI.IssuesFromViewpoints.ViewModels
{
    /// <summary>
    /// The "IssuesFromViewpointsView" dialog: one issue is created for each picked saved viewpoint,
    /// all with the type, priority, due date, sets, assignee and models chosen here. The publishing
    /// runs while the progress dialog is open; the dialog closes with OK when it has completed.
    /// </summary>
    public class IssuesFromViewpointsViewModel : CreateIssueBaseDialogViewModel
    {
        private readonly ISavedViewpointService _savedViewpointService;
        private readonly IDesignIssueDialogService _dialogService;
        /// <summary>
        /// One source serves the whole dialog. OnDialogClosed cancels it so an InitializeValues
        /// call still running stops, and OnDialogOpened then logs the cancellation instead of
        /// reporting an error.
        /// </summary>
        private readonly CancellationTokenSource _initializationCancellation = new CancellationTokenSource();
        private ObservableCollection<SavedViewpointItemViewModel> _viewpoints;

        public IssuesFromViewpointsViewModel(
            IApplicationLoggingService applicationLoggingService,
            IBimApiService bimApiService,
            IAppSettings appSettings,
            ICommonProjectDataService commonProjectDataService,
            IHostApplicationService hostApplicationService,
            IModelsAssociationService modelsAssociationService,
            ErrorHandingService errorHandingService,
            Analytics analytics,
            ISavedViewpointService savedViewpointService,
            IDesignIssueDialogService dialogService)
            : base("Create issues from viewpoints", applicationLoggingService, bimApiService, appSettings, commonProjectDataService,
                hostApplicationService, modelsAssociationService, errorHandingService, analytics)
        {
            _savedViewpointService = savedViewpointService;
            _dialogService = dialogService;
        }

        /// <summary>
        /// The collection is replaced as a whole on each opening; the private setter raises the
        /// change notification so the bound list picks up the new collection.
        /// </summary>
        public ObservableCollection<SavedViewpointItemViewModel> Viewpoints
        {
            get => _viewpoints;
            private set => SetProperty(ref _viewpoints, value);
        }

        /// <summary>
        /// CanExecute is re-evaluated whenever IsLoading changes, so publishing is only possible
        /// after loading has finished.
        /// </summary>
        public DelegateCommand PublishCommand =>
            new DelegateCommand(Publish, () => !IsLoading).ObservesProperty(() => IsLoading);

        /// <summary>
        /// The saved viewpoints are listed depth first, each folder before what it holds.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            // The method returns void, so every error has to be caught here; anything other than a
            // cancellation goes to the error handler.
            try
            {
                IsLoading = true;
                Viewpoints = new ObservableCollection<SavedViewpointItemViewModel>(
                    Flatten(_savedViewpointService.GetSavedViewPoints()).Select(v => new SavedViewpointItemViewModel(v)));
                await InitializeValues(_initializationCancellation.Token);
            }
            catch (OperationCanceledException)
            {
                ApplicationLoggingService.LogVerbose("Issues from viewpoints: initialization cancelled.");
            }
            catch (Exception exception)
            {
                ErrorHandingService.HandleError(exception);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public override void OnDialogClosed()
        {
            _initializationCancellation.Cancel();
            base.OnDialogClosed();
        }

        private static IEnumerable<SavedViewpoint> Flatten(IEnumerable<SavedViewpoint> savedViewpoints)
        {
            // A null list, at the top or as a node's Children, counts as empty. Each node is
            // followed by its whole subtree, so folder A holding B (which holds D) and C yields A,
            // B, D, C.
            return (savedViewpoints ?? Enumerable.Empty<SavedViewpoint>())
                .SelectMany(v => new[] { v }.Concat(Flatten(v.Children)));
        }

        private void Publish()
        {
            var savedViewpoints = Viewpoints?.Where(v => v.IsSelected).Select(v => v.SavedViewpoint).ToList();
            // Nothing happens when no viewpoint is ticked or the list was never loaded.
            if (savedViewpoints == null || savedViewpoints.Count == 0)
            {
                return;
            }

            // Selected model view models are matched back to the loaded models by Id; a null list
            // on either side just yields no models.
            var selectedModelIds = (AllModelViewModels ?? new List<ModelStackViewModel>()).Where(m => m.IsSelected).Select(m => m.Id).ToList();
            var selectedModels = (AllModels ?? new List<Common.Models.ModelStack>()).Where(m => selectedModelIds.Contains(m.Id)).ToList();
            var issueSets = IssueSetSelectorViewModel.SelectedItems.Select(s => s.Guid).ToList();
            // Uninitialized means no priority was picked, which is passed on as null.
            IssuePriority? issuePriority = IssuePriority == IssuePriority.Uninitialized ? null : IssuePriority;

            // The progress provider gets the number of picked viewpoints, and the publishing
            // process reports through it while the progress dialog shows it.
            var progressDataProvider = new PublishViewpointsUiProgressDataProvider(savedViewpoints.Count);
            var publishingProcess = new ViewpointsPublishingProcess(progressDataProvider, _savedViewpointService, ApplicationLoggingService, ErrorHandingService);
            // Each run gets its own source. The progress dialog's cancel action below cancels it,
            // which affects only this publishing run and not initialization.
            var cancellation = new CancellationTokenSource();

            var parameters = new DialogParameters
            {
                { "OwnerWindowHandle", DialogWindowHandle },
                { "ProgressDataProviderParameterKey", progressDataProvider },
                { "TitleParameterKey", Title },
                { "DialogOpenedActionParameterKey", new Func<Task>(async () =>
                    {
                        // This runs only when the progress dialog calls the action after opening.
                        // Type, due date and assignee are read at that moment, while the
                        // viewpoints, models, sets and priority were fixed above.
                        await publishingProcess.StartAsync(AppSettings.SelectedProjectId, savedViewpoints, IssueType, selectedModels,
                            IssueDueDate, IssueAssigneeSelectorViewModel.AssigneeId, issueSets, issuePriority, cancellation.Token);
                    })
                },
                { "CancelRequestedActionParameterKey", new Action(() => cancellation.Cancel()) }
            };

            _dialogService.ShowManagedDialog("ProgressDialogView", parameters, result =>
            {
                // Any other result, such as after a cancel, leaves this dialog open with its
                // choices intact.
                if (result.Result == ButtonResult.OK)
                {
                    Close(new DialogResult(ButtonResult.OK));
                }
            });
        }
    }
}
