/*
 * Drives the enabled state, text, tooltips and icons of host-application ribbon buttons from
 * authentication, project selection, permissions and a busy flag. Each button wrapper is
 * registered through SetOperation, which stores it in the field chosen by its OperationId, and
 * state methods skip any button that is still null. ChangeState recomputes every button, raises
 * ConnectionStateChanged, reapplies the cached models-mapping values, and can ask WPF's
 * CommandManager to requery commands. DisableRibbonButtons and EnableRibbonButtons set and clear a
 * shared busy flag and then call ChangeState, so buttons switch off while work runs. Several
 * members check that they run on the UI thread, and UpdateAboutState queues its work onto that
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.LegacyFeatures;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Dialogs;
using CalsaTo.Integrations.Common.UI.Properties;

namespace CalsaTo.Integrations.Common.UI
{
    public class UIConnectionStateController
    {
        /// <summary>
        /// NoOperation is 0 and the implicit members count up from it, so About is 8 and the
        /// explicit values 9 to 15 continue the same sequence without gaps.
        /// </summary>
        public enum OperationId
        {
            NoOperation = 0,
            Connect,
            CalsaTo,
            Refresh,
            UploadModel,
            Publish3DView,
            CreateIssue,
            CreateIssueSet,
            About,
            DocumentsApiExport = 9,
            DocumentsApiImport = 10,
            PublishClashIssues = 11,
            PublishViewpointIssues = 12,
            ProjectName = 13,
            ProjectEllipses = 14,
            ModelsMapping = 15,
        }

        /// <summary>
        /// Raised with a null sender. The args are either ConnectionStateChangedEventArgs or
        /// ProjectChangedEventArgs, so handlers tell a plain refresh from a project change by the
        /// args type.
        /// </summary>
        public event EventHandler<EventArgs> ConnectionStateChanged;

        private readonly IBimApiService _bimApiService;
        private readonly IAppSettings _appSettings;
        private readonly IHostApplicationService _hostApplicationService;
        private readonly IPermissionService _permissionService;
        private readonly IDesignIssueDialogService _dialogService;
        private readonly AbstractApplicationUiService _applicationUiService;
        private readonly IApplicationLoggingService _loggingService;
        private readonly LegacyFeatureEnabledService _legacyFeatureEnabledService;
        /// <summary>
        /// Set by DisableRibbonButtons and cleared by EnableRibbonButtons. Every Enabled value the
        /// controller computes includes !_isWorking, so all registered buttons switch off together
        /// while this is true.
        /// </summary>
        private bool _isWorking;
        /// <summary>
        /// Written when queued About work runs on the UI thread. RefreshAboutState reapplies this
        /// stored value.
        /// </summary>
        public UpdateAvailability IsThereAnUpdateCandidate { get; set; }

        /// <summary>
        /// Starts empty in the constructor. The project-selection checks and
        /// GetProjectIdWithPreference read it, and GetProjectIdWithPreference needs at least one
        /// entry.
        /// </summary>
        public IList<Project> AllProjects { get; set; }

        /// <summary>
        /// Buttons stay null until SetOperation registers them. StartUiStateUpdating and the About
        /// update use ConnectButton and AboutButton directly, so those two must be registered
        /// before those calls.
        /// </summary>
        public IButtonWrapper ConnectButton;
        public IButtonWrapper CalsaToButton;
        public IButtonWrapper RefreshButton;
        public IButtonWrapper UploadModelButton;
        public IButtonWrapper Publish3DViewButton;
        public IButtonWrapper CreateIssueButton;
        public IButtonWrapper CreateIssueSetButton;
        public IButtonWrapper AboutButton;
        public IButtonWrapper DocumentsApiExportButton;
        public IButtonWrapper DocumentsApiImportButton;
        public IButtonWrapper PublishClashIssuesButton;
        public IButtonWrapper PublishViewpointIssuesButton;
        public IButtonWrapper ProjectNameButton;
        public IButtonWrapper ProjectEllipsesButton;
        public IButtonWrapper ModelsMappingButton;

        /// <summary>
        /// The executing assembly's folder. Every ribbon image path is built under it.
        /// </summary>
        private static readonly string AssemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// These hold the last values passed to ChangeModelsMappingButtonStateValues. They are
        /// stored only when ModelsMappingButton is registered, because the method returns before
        /// caching otherwise.
        /// </summary>
        private string _modelsMappingButtonTooltipText;
        private BitmapImage _modelsMappingButtonIcon;
        private BitmapImage _modelsMappingButtonSmallIcon;

        /// <summary>
        /// A relative folder under AssemblyDirectory. Images must have exactly this DPI, within the
        /// tolerance set in GetRibbonImageAsBitmapSource.
        /// </summary>
        private const string ResourcesRibbon = "Images/Ribbon";
        private const int RibbonBarImageDpi = 96;
        /// <summary>
        /// Loaded once in the constructor and swapped onto AboutButton according to update
        /// availability.
        /// </summary>
        private BitmapSource _updateAvailableImage;
        private BitmapSource _defaultAboutImage;

        /// <summary>
        /// Maps an id to the field it fills. Registering the same id again replaces the earlier
        /// wrapper. NoOperation stores nothing and accepts a null button, and any value outside the
        /// enum throws.
        /// </summary>
        public void SetOperation(IButtonWrapper button, OperationId operationId)
        {
            switch (operationId)
            {
                case OperationId.NoOperation:
                    break;
                case OperationId.Connect:
                    SetOperationChecked(button, operationId, ref ConnectButton);
                    break;
                case OperationId.CalsaTo:
                    SetOperationChecked(button, operationId, ref CalsaToButton);
                    break;
                case OperationId.Refresh:
                    SetOperationChecked(button, operationId, ref RefreshButton);
                    break;
                case OperationId.UploadModel:
                    SetOperationChecked(button, operationId, ref UploadModelButton);
                    break;
                case OperationId.Publish3DView:
                    SetOperationChecked(button, operationId, ref Publish3DViewButton);
                    break;
                case OperationId.CreateIssue:
                    SetOperationChecked(button, operationId, ref CreateIssueButton);
                    break;
                case OperationId.CreateIssueSet:
                    SetOperationChecked(button, operationId, ref CreateIssueSetButton);
                    break;
                case OperationId.About:
                    SetOperationChecked(button, operationId, ref AboutButton);
                    break;
                case OperationId.DocumentsApiExport:
                    SetOperationChecked(button, operationId, ref DocumentsApiExportButton);
                    break;
                case OperationId.DocumentsApiImport:
                    SetOperationChecked(button, operationId, ref DocumentsApiImportButton);
                    break;
                case OperationId.PublishClashIssues:
                    SetOperationChecked(button, operationId, ref PublishClashIssuesButton);
                    break;
                case OperationId.PublishViewpointIssues:
                    SetOperationChecked(button, operationId, ref PublishViewpointIssuesButton);
                    break;
                case OperationId.ProjectName:
                    SetOperationChecked(button, operationId, ref ProjectNameButton);
                    break;
                case OperationId.ProjectEllipses:
                    SetOperationChecked(button, operationId, ref ProjectEllipsesButton);
                    break;
                case OperationId.ModelsMapping:
                    SetOperationChecked(button, operationId, ref ModelsMappingButton);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(operationId), operationId, null);
            }
        }

        /// <summary>
        /// The ref parameter writes straight into the chosen field. A null button throws before the
        /// assignment, so this path never overwrites a field with null.
        /// </summary>
        private void SetOperationChecked(IButtonWrapper button, OperationId operationId, ref IButtonWrapper memberButton)
        {
            if (button == null) throw new ArgumentNullException(nameof(button));
            memberButton = button;
        }

        /// <summary>
        /// Reapplies the stored availability through the same UI-thread queue as UpdateAboutState.
        /// </summary>
        public void RefreshAboutState()
        {
            UpdateAboutState(IsThereAnUpdateCandidate);
        }

        /// <summary>
        /// Because BeginInvoke only queues the work, this can be called from any thread. It returns
        /// before the button changes, and IsThereAnUpdateCandidate is updated only when the queued
        /// work runs.
        /// </summary>
        public void UpdateAboutState(UpdateAvailability isThereAnUpdateCandidate)
        {
            _applicationUiService.UiThreadDispatcher.BeginInvoke(() => UpdateAboutStateInCurrentThread(isThereAnUpdateCandidate));
        }

        private void UpdateAboutStateInCurrentThread(UpdateAvailability isThereAnUpdateCandidate)
        {
            _applicationUiService.VerifyCurrentThreadIsUi();
            IsThereAnUpdateCandidate = isThereAnUpdateCandidate;
            switch (isThereAnUpdateCandidate)
            {
                // Both required-update states share this branch. The button is updated first, then
                // the user is logged out and the open dialogs are force-closed.
                case UpdateAvailability.ForcedUpdate:
                case UpdateAvailability.UpdateDeadlineReached:
                    AboutButton.ToolTip = Resources.RIBBON_UPDATE_REQUIRED_TOOLTIP;
                    AboutButton.ItemText = Resources.RIBBON_UPDATE_REQUIRED;
                    AboutButton.LargeImage = _updateAvailableImage;

                    _bimApiService.LogoutUser();
                    _dialogService.WindowsForceClose();
                    break;
                case UpdateAvailability.UpdateAvailable:
                    AboutButton.ToolTip = Resources.RIBBON_UPDATE_AVAILABLE_TOOLTIP;
                    AboutButton.ItemText = Resources.RIBBON_UPDATE_AVAILABLE;
                    AboutButton.LargeImage = _updateAvailableImage;
                    break;
                // Any other availability value restores the normal About text and the information
                // image.
                default:
                    AboutButton.ToolTip = Resources.RIBBON_ABOUT_BUTTON_TOOLTIP;
                    AboutButton.ItemText = Resources.RIBBON_ABOUT_BUTTON_DISPLAY_TEXT;
                    AboutButton.LargeImage = _defaultAboutImage;
                    break;
            }
        }

        /// <summary>
        /// Only registered buttons get icons. Each image is read fresh from disk, and any missing
        /// or wrong-DPI file throws, which leaves the remaining buttons unchanged.
        /// </summary>
        public void SetRibbonIcons()
        {
            if (CalsaToButton != null)
            {
                CalsaToButton.LargeImage = GetRibbonImageAsBitmapSource("warning_24x24.png");
                CalsaToButton.Image = GetRibbonImageAsBitmapSource("warning_16x16.png");
            }

            if (RefreshButton != null)
            {
                // On Civil3D the large refresh icon is the 32x32 file. Other hosts get the 24x24
                // file.
                if (_hostApplicationService.HostApplication != HostApplication.Civil3D)
                {
                    RefreshButton.LargeImage = GetRibbonImageAsBitmapSource("refresh_24x24.png");
                }
                else
                {
                    RefreshButton.LargeImage = GetRibbonImageAsBitmapSource("refresh_32x32.png");
                }
            }

            if (ProjectEllipsesButton != null)
            {
                // The "../" prefix resolves one folder above Images/Ribbon, because Path.Combine
                // keeps it as written. Hosts other than Navisworks, Revit and Civil3D throw, but
                // only when ProjectEllipsesButton is registered.
                string iconPath;
                switch (_hostApplicationService.HostApplication)
                {
                    case HostApplication.Navisworks:
                        iconPath = "../ic_20_load_project.png";
                        break;
                    case HostApplication.Revit:
                    case HostApplication.Civil3D:
                        iconPath = "../ic_20_load_project_revit.png"; // Different icon for Revit & Civil 3D
                        break;
                    default:
                        throw new InvalidOperationException($"Invalid host application: {_hostApplicationService.HostApplication}");
                }

                ProjectEllipsesButton.Image = GetRibbonImageAsBitmapSource(iconPath);
            }

            if (UploadModelButton != null)
            {
                UploadModelButton.LargeImage = GetRibbonImageAsBitmapSource("upload_to_model_stack_24x24.png");
                UploadModelButton.Image = GetRibbonImageAsBitmapSource("upload_to_model_stack_16x16.png");
            }

            if (Publish3DViewButton != null)
            {
                Publish3DViewButton.LargeImage = GetRibbonImageAsBitmapSource("view_points_icon_24x24.png");
                Publish3DViewButton.Image = GetRibbonImageAsBitmapSource("view_points_icon_16x16.png");
            }

            if (CreateIssueButton != null)
            {
                CreateIssueButton.LargeImage = GetRibbonImageAsBitmapSource("plus-square_24x24.png");
                CreateIssueButton.Image = GetRibbonImageAsBitmapSource("plus-square_16x16.png");
            }

            if (CreateIssueSetButton != null)
            {
                CreateIssueSetButton.LargeImage = GetRibbonImageAsBitmapSource("group_24x24.png");
                CreateIssueSetButton.Image = GetRibbonImageAsBitmapSource("group_16x16.png");
            }

            if (PublishClashIssuesButton != null)
            {
                PublishClashIssuesButton.LargeImage = GetRibbonImageAsBitmapSource("clash_icon_concept_24x24.png");
                PublishClashIssuesButton.Image = GetRibbonImageAsBitmapSource("clash_icon_concept_16x16.png");
            }

            if (PublishViewpointIssuesButton != null)
            {
                // Viewpoint issues reuse the same image files as Publish3DViewButton.
                PublishViewpointIssuesButton.LargeImage = GetRibbonImageAsBitmapSource("view_points_icon_24x24.png");
                PublishViewpointIssuesButton.Image = GetRibbonImageAsBitmapSource("view_points_icon_16x16.png");
            }

            if (DocumentsApiExportButton != null)
            {
                DocumentsApiExportButton.LargeImage = GetRibbonImageAsBitmapSource("cloud_upload_24x24.png");

                if (_hostApplicationService.HostApplication != HostApplication.Civil3D)
                    // Civil3D doesn't have a small icon support
                {
                    DocumentsApiExportButton.Image = GetRibbonImageAsBitmapSource("cloud_upload_16x16.png");
                }
            }

            if (DocumentsApiImportButton != null)
            {
                DocumentsApiImportButton.LargeImage = GetRibbonImageAsBitmapSource("cloud_download_24x24.png");

                if (_hostApplicationService.HostApplication != HostApplication.Civil3D)
                    // Civil3D doesn't have a small icon support
                {
                    DocumentsApiImportButton.Image = GetRibbonImageAsBitmapSource("cloud_download_16x16.png");
                }
            }

            //update Load Models via mapping file state once again 'cause Ribbon tab may be redrawn
            ChangeModelsMappingButtonStateValues(_modelsMappingButtonTooltipText, _modelsMappingButtonIcon,
                _modelsMappingButtonSmallIcon);
        }

        /// <summary>
        /// hostAppShortName fills the placeholder in the documents API format strings. Only the
        /// export button's short tooltip is used unformatted.
        /// </summary>
        public void SetRibbonTooltips()
        {
            string hostAppShortName = _hostApplicationService.HostApplicationShortName;
            if (CalsaToButton != null)
                CalsaToButton.ToolTip = Resources.RIBBON_VIEW_EDIT_ISSUES_TOOLTIP;
            if (RefreshButton != null)
                RefreshButton.ToolTip = Resources.RIBBON_BUTTON_REFRESH_TOOLTIP;
            if (UploadModelButton != null)
            {
                UploadModelButton.ToolTip = Resources.RIBBON_UPLOAD_MODEL_BUTTON_TOOLTIP;
                UploadModelButton.ToolTipExtended = Resources.RIBBON_UPLOAD_MODEL_BUTTON_TOOLTIP_EXTENDED;
            }
            if (CreateIssueButton != null)
                CreateIssueButton.ToolTip = Resources.RIBBON_BUTTON_NEW_ISSUE_TOOLTIP;
            if (CreateIssueSetButton != null)
                CreateIssueSetButton.ToolTip = Resources.RIBBON_BUTTON_NEW_ISSUE_SET_TOOLTIP;
            if (PublishClashIssuesButton != null)
                PublishClashIssuesButton.ToolTip = Resources.RIBBON_CREATE_CLASH_ISSUES_TOOLTIP;
            if (PublishViewpointIssuesButton != null)
                PublishViewpointIssuesButton.ToolTip = Resources.RIBBON_CREATE_VIEWPOINT_ISSUES_TOOLTIP;

            if (DocumentsApiExportButton != null)
            {
                DocumentsApiExportButton.ToolTip = Resources.RIBBON_DOCUMENTS_API_EXPORT_BUTTON_TOOLTIP;
                DocumentsApiExportButton.ToolTipExtended = string.Format(
                    Resources.RIBBON_DOCUMENTS_API_EXPORT_BUTTON_TOOLTIP_EXTENDED, hostAppShortName);
            }

            if (DocumentsApiImportButton != null)
            {
                DocumentsApiImportButton.ToolTip = string.Format(
                    Resources.RIBBON_DOCUMENTS_API_IMPORT_BUTTON_TOOLTIP, hostAppShortName);
                DocumentsApiImportButton.ToolTipExtended = string.Format(
                    Resources.RIBBON_DOCUMENTS_API_IMPORT_BUTTON_TOOLTIP_EXTENDED, hostAppShortName);
            }
            //update Load Models via mapping file state once again 'cause Ribbon tab may be redrawn
            ChangeModelsMappingButtonStateValues(_modelsMappingButtonTooltipText, _modelsMappingButtonIcon,
                _modelsMappingButtonSmallIcon);
        }

        /// <summary>
        /// Icons are set before tooltips. Both methods end by reapplying the cached models-mapping
        /// values, so that update runs twice here.
        /// </summary>
        public void SetRibbonIconsAndTooltips()
        {
            SetRibbonIcons();
            SetRibbonTooltips();
        }

        /// <summary>
        /// The About images load during construction. That means the Images/Ribbon files must exist
        /// at 96 DPI and the host application must be known before this object can be created.
        /// </summary>
        public UIConnectionStateController(
            IBimApiService bimApiService,
            IAppSettings appSettings,
            IHostApplicationService hostApplicationService,
            IPermissionService permissionService,
            IDesignIssueDialogService dialogService,
            LegacyFeatureEnabledService legacyFeatureEnabledService,
            AbstractApplicationUiService applicationUiService,
            IApplicationLoggingService loggingService
            )
        {

            _bimApiService = bimApiService;
            _appSettings = appSettings;
            _hostApplicationService = hostApplicationService;
            _permissionService = permissionService;
            _dialogService = dialogService;
            _legacyFeatureEnabledService = legacyFeatureEnabledService;
            _applicationUiService = applicationUiService;
            _loggingService = loggingService;
            AllProjects = new List<Project>();
            InitAboutStateRibbonButtonImages();
        }

        /// <summary>
        /// On Civil3D both About images use the 32x32 files. Other hosts use the 24x24 files.
        /// </summary>
        private void InitAboutStateRibbonButtonImages()
        {
            if (_hostApplicationService.HostApplication != HostApplication.Civil3D)
                // Civil3D has only one single-sized icon
            {
                _updateAvailableImage = GetRibbonImageAsBitmapSource("update-available_24x24.png");
                _defaultAboutImage = GetRibbonImageAsBitmapSource("information_24x24.png");
            }
            else
            {
                _updateAvailableImage = GetRibbonImageAsBitmapSource("update-available_32x32.png");
                _defaultAboutImage = GetRibbonImageAsBitmapSource("information_32x32.png");
            }
        }

        /// <summary>
        /// Buttons are updated before ConnectionStateChanged is raised, so handlers see the new
        /// state. The forced requery runs last, after every button and the models-mapping values
        /// are set.
        /// </summary>
        public void ChangeState(bool forceRibbonToRedraw = false)
        {
            ChangeConnectButtonState();
            ChangeCalsaToButtonState();
            ChangeRefreshButtonState();
            ChangeUploadModelButtonState();
            ChangePublishClashIssuesButtonState();
            ChangePublishViewpointIssuesButtonState();
            ChangeCreateIssueButtonState();
            ChangeCreateIssueSetButtonState();
            ChangePublish3DViewButtonState();
            ChangeProjectSelectionState();
            ChangeDocumentsApiExportButtonState();
            ChangeDocumentsApiImportButtonState();
            NotifyConnectionStateChanged();
            ChangeModelsMappingButtonStateValues(_modelsMappingButtonTooltipText, _modelsMappingButtonIcon,
                _modelsMappingButtonSmallIcon);
            ForceRedrawRibbon(forceRibbonToRedraw);
        }

        /// <summary>
        /// InvalidateRequerySuggested makes WPF re-evaluate CanExecute for its commands. When the
        /// flag is false, nothing is requeried.
        /// </summary>
        private void ForceRedrawRibbon(bool forceRibbonToRedraw = false)
        {
            if (forceRibbonToRedraw) CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Must run on the UI thread. Dialogs are closed before handlers receive the new project.
        /// This method does not change AllProjects or the selected project setting, and it does not
        /// recompute any button state.
        /// </summary>
        public void UpdateProjectChanged(long projectId, string projectCode)
        {
            _applicationUiService.VerifyCurrentThreadIsUi();
            _dialogService.WindowsForceClose();
            this.ConnectionStateChanged?.Invoke(null, new ProjectChangedEventArgs()
            {
                ForceOnProjectChanged = true,
                ProjectCode = projectCode,
                ProjectId = projectId
            });

        }

        /// <summary>
        /// Public, so callers can raise the event without recomputing button state.
        /// </summary>
        public void NotifyConnectionStateChanged()
        {
            this.ConnectionStateChanged?.Invoke(null, new ConnectionStateChangedEventArgs());
        }

        /// <summary>
        /// A SelectedProjectId of 0 or less shows the choose-project prompt. Otherwise the matching
        /// ShortName goes into the "cbProjectList" child: with ids {7, 42} and selection 42,
        /// project 42's short name is shown. If no id matches, FirstOrDefault passes null.
        /// </summary>
        private void SetProjectListSelectedCode()
        {
            if (_appSettings.SelectedProjectId <= 0)
            {
                ProjectNameButton.UpdateChildControlText("cbProjectList", Resources.PROJECT_CHOOSER_CHOOSE_PROJECT);
                return;
            }

            var text = AllProjects
                .Where(x => x.Id == _appSettings.SelectedProjectId)
                .Select(x => x.ShortName)
                .FirstOrDefault();
            ProjectNameButton.UpdateChildControlText("cbProjectList", text);
        }

        /// <summary>
        /// All three buttons must be registered, or the project list is left untouched. The list is
        /// enabled only when AllProjects is non-empty and no work is running.
        /// </summary>
        private void ChangeProjectSelectionState()
        {
            if (ProjectNameButton == null)
                return;

            if (ProjectEllipsesButton == null)
                return;

            if (RefreshButton == null)
                return;

            SetProjectListEnabled(hasProjects() && !_isWorking);

            SetProjectListSelectedCode();
        }

        private void SetProjectListEnabled(bool isEnabled)
        {
            if (ProjectEllipsesButton == null)
                return;

            ProjectEllipsesButton.Enabled = isEnabled;
        }

        /// <summary>
        /// True only when AllProjects is non-empty, the user is authenticated, the selected id
        /// appears in AllProjects, and that project is EnabledForModelCoordination. Each button
        /// state method recomputes this, so ChangeState evaluates it several times.
        /// </summary>
        public bool IsModelCoordinationProjectSelected()
        {
            var userHasAccess = this.hasProjects() && this._bimApiService.UserHasAuthenticated;
            var selectedProjectCollection = this.AllProjects
                .FirstOrDefault(x => x.Id == _appSettings.SelectedProjectId);

            return userHasAccess && selectedProjectCollection != null && selectedProjectCollection.EnabledForModelCoordination;
        }

        private bool hasProjects()
        {
            return AllProjects.Count > 0;
        }


        /// <summary>
        /// The text, tooltip and icon follow authentication: an authenticated user sees the log-out
        /// variant. The button is enabled whenever no work is running.
        /// </summary>
        private void ChangeConnectButtonState()
        {
            if (ConnectButton == null)
                return;

            var userHasAuthenticated = _bimApiService.UserHasAuthenticated;

            ConnectButton.Enabled = !_isWorking;
            ConnectButton.ItemText = userHasAuthenticated ? Resources.RIBBON_DISCONNECT_BUTTON_NAME : Resources.RIBBON_CONNECT_BUTTON_NAME;

            ConnectButton.ToolTip = userHasAuthenticated
                ? Resources.RIBBON_DISCONNECT_BUTTON_TOOLTIP
                : Resources.RIBBON_CONNECT_BUTTON_TOOLTIP;
            // Civil3D takes 32x32 icons, so an authenticated Civil3D user gets
            // "log-out_32x32.png".
            string iconSuffix;
            if (this._hostApplicationService.HostApplication != HostApplication.Civil3D)
                // Civil3D uses single size icons
                iconSuffix = userHasAuthenticated ? "log-out_24x24" : "log-in_24x24";
            else
                iconSuffix = userHasAuthenticated ? "log-out_32x32" : "log-in_32x32";
            var connectIconFile = $"{iconSuffix}.png";

            ConnectButton.LargeImage = GetRibbonImageAsBitmapSource(connectIconFile);
            // The null-conditional call lets the controller run without a logging service.
            _loggingService?.LogInformation($"Connect button updated. Connected = {userHasAuthenticated}, image file: {connectIconFile}");
        }

        /// <summary>
        /// Static, so it also serves callers outside this class. The bytes are copied into a
        /// MemoryStream, so the file is not read again after ReadAllBytes. Freeze makes the bitmap
        /// immutable and usable from other threads. A missing file throws with the full path in the
        /// message.
        /// </summary>
        public static BitmapSource GetRibbonImageAsBitmapSource(string imageFileName)
        {
            var fullPath = Path.Combine(AssemblyDirectory, ResourcesRibbon, imageFileName);
            if (!File.Exists(fullPath))
            {
                throw new System.Exception("Missed ribbon image: " + fullPath);
            }

            var stream = new MemoryStream(File.ReadAllBytes(fullPath));
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();
            bitmapImage.Freeze();

            // For example, 96.05 passes, while 72 or 144 DPI throws InvalidDataException naming
            // the file.
            const double minAllowedDeviation = 0.1;
            if (Math.Abs(bitmapImage.DpiX - RibbonBarImageDpi) > minAllowedDeviation ||
                Math.Abs(bitmapImage.DpiY - RibbonBarImageDpi) > minAllowedDeviation)
            {
                throw new InvalidDataException(
                    $"Invalid DPI ({bitmapImage.DpiX}, {bitmapImage.DpiY}) for ribbon bar image '{imageFileName}', " +
                    $"expected DPI: {RibbonBarImageDpi}");
            }

            return bitmapImage;
        }

        private void ChangeCalsaToButtonState()
        {
            if (CalsaToButton == null)
                return;

            // Refresh, clash-issue and viewpoint-issue buttons follow the same rule: a
            // model-coordination project must be selected and no work may be running.
            CalsaToButton.Enabled = this.IsModelCoordinationProjectSelected() && !_isWorking;
        }

        private void ChangeRefreshButtonState()
        {
            if (RefreshButton == null)
                return;

            RefreshButton.Enabled = this.IsModelCoordinationProjectSelected() && !_isWorking;
        }

        private void ChangeUploadModelButtonState()
        {
            if (UploadModelButton == null)
                return;

            // Visibility depends only on the IfcUpload legacy feature being both available and
            // enabled. A null LegacyFeatureAccess hides the button. Enabling it needs
            // authentication but not a selected project.
            UploadModelButton.Visible = _legacyFeatureEnabledService.LegacyFeatureAccess != null &&
                                        _legacyFeatureEnabledService.LegacyFeatureAccess.IsFeatureAvailable(LegacyFeature.IfcUpload) &&
                                        _legacyFeatureEnabledService.LegacyFeatureAccess.IsFeatureEnabled(LegacyFeature.IfcUpload);
            UploadModelButton.Enabled = this._bimApiService.UserHasAuthenticated && !_isWorking;
        }

        private void ChangeCreateIssueButtonState()
        {
            if (CreateIssueButton == null)
                return;

            // Publish3DViewButton uses this same CanCreateIssue permission, while issue sets use
            // CanCreateIssueSet.
            var canCreateIssue = _permissionService.CanCreateIssue;
            CreateIssueButton.Enabled = canCreateIssue && this.IsModelCoordinationProjectSelected() && !_isWorking;
        }

        private void ChangeDocumentsApiExportButtonState()
        {
            if (DocumentsApiExportButton == null)
                return;

            // Export also needs at least one open model in the host. Import only needs no running
            // work.
            DocumentsApiExportButton.Enabled = !_isWorking && _hostApplicationService.HasOpenModels();
        }

        private void ChangeDocumentsApiImportButtonState()
        {
            if (DocumentsApiImportButton == null)
                return;

            DocumentsApiImportButton.Enabled = !_isWorking;
        }

        private void ChangeCreateIssueSetButtonState()
        {
            if (CreateIssueSetButton == null)
                return;

            var canCreateIssueSet = _permissionService.CanCreateIssueSet;
            CreateIssueSetButton.Enabled = canCreateIssueSet && this.IsModelCoordinationProjectSelected() && !_isWorking;
        }

        private void ChangePublish3DViewButtonState()
        {
            if (Publish3DViewButton == null)
                return;

            var canCreateIssue = _permissionService.CanCreateIssue;
            Publish3DViewButton.Enabled = canCreateIssue && this.IsModelCoordinationProjectSelected() && !_isWorking;
        }

        private void ChangePublishClashIssuesButtonState()
        {
            if (PublishClashIssuesButton == null)
                return;

            PublishClashIssuesButton.Enabled = this.IsModelCoordinationProjectSelected() && !_isWorking;
        }

        private void ChangePublishViewpointIssuesButtonState()
        {
            if (PublishViewpointIssuesButton == null)
                return;

            PublishViewpointIssuesButton.Enabled = this.IsModelCoordinationProjectSelected() && !_isWorking;
        }

        /// <summary>
        /// The values are cached and then applied, so later ChangeState and SetRibbonIcons/Tooltips
        /// calls can reapply them. When the button is null, the method returns before the UI-thread
        /// check and before caching.
        /// </summary>
        public void ChangeModelsMappingButtonStateValues(string tooltipText,
            BitmapImage icon, BitmapImage smallIcon)
        {
            if (ModelsMappingButton == null)
                return;

            _applicationUiService.VerifyCurrentThreadIsUi();
            _modelsMappingButtonTooltipText = tooltipText;
            _modelsMappingButtonIcon = icon;
            _modelsMappingButtonSmallIcon = smallIcon;
            ModelsMappingButton.ToolTip = tooltipText;
            ModelsMappingButton.LargeImage = icon;
            ModelsMappingButton.Image = smallIcon;
            // Enabling requires the same conditions as the issue buttons, plus at least one open
            // model in the host.
            ModelsMappingButton.Enabled = IsModelCoordinationProjectSelected()
                                          && !this._isWorking
                                          && this._hostApplicationService.HasOpenModels();
        }

        /// <summary>
        /// Always forces a command requery, because EnableRibbonButtons receives true.
        /// </summary>
        public void FinishUiStateUpdating()
        {
            EnableRibbonButtons(true);
        }

        /// <summary>
        /// Unlike DisableRibbonButtons, the default here skips the forced requery. ConnectButton
        /// must already be registered.
        /// </summary>
        public void StartUiStateUpdating(bool forceRibbonToRedraw = false)
        {
            _applicationUiService.VerifyCurrentThreadIsUi();
            ConnectButton.ItemText = "Working...";
            DisableRibbonButtons(forceRibbonToRedraw);
        }

        /// <summary>
        /// The flag is cleared before ChangeState, so the recomputed states see work as finished.
        /// </summary>
        public void EnableRibbonButtons(bool forceRibbonToRedraw = true)
        {
            _applicationUiService.VerifyCurrentThreadIsUi();
            _isWorking = false;
            ChangeState(forceRibbonToRedraw);
        }

        /// <summary>
        /// The flag is set before ChangeState, so every Enabled value computes to false.
        /// </summary>
        public void DisableRibbonButtons(bool forceRibbonToRedraw = true)
        {
            _applicationUiService.VerifyCurrentThreadIsUi();
            _isWorking = true;
            ChangeState(forceRibbonToRedraw);
        }

        /// <summary>
        /// Keeps the preferred id when it is in AllProjects. Otherwise the first project is used:
        /// with ids {5, 9}, 9 stays 9, while 3 or 0 becomes 5. With an empty list, First throws
        /// InvalidOperationException.
        /// </summary>
        public long GetProjectIdWithPreference(long preferredProjectId)
        {
            if (preferredProjectId == 0 || AllProjects.All(p => p.Id != preferredProjectId))
            {
                preferredProjectId = AllProjects.First().Id;
            }
            return preferredProjectId;
        }

    }
}
