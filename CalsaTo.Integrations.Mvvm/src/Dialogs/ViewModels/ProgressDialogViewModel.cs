/*
 * Every option arrives as a dialog parameter read once in OnDialogOpened; the progress provider's
 * four events are subscribed there and removed in OnDialogClosed. RequestClose is redeclared so
 * that the first handler added completes a task, and the opened action waits for that task before
 * it runs. Completion and abort set _isFinished before closing, which is all CanCloseDialog
 * checks, and close with OK or Ignore. Close and Activate go through OnUiContext, which runs the
 * action directly on the UI context, or when no context was given, and otherwise posts it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Dialogs.ViewModels;
using CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;

/// <summary>
/// The "ProgressDialogView" dialog. The operation passed as the opened action starts once the
/// dialog service listens for close requests (when the window has loaded); the operation's progress
/// provider updates the dialog and closes it when it completes or aborts, even at once.
/// Until then the dialog cannot be closed, only cancelled while cancellation is available.
/// The operation may report from any thread: the window is closed and activated on the UI context.
/// </summary>
public class ProgressDialogViewModel : DialogViewModel, IDialogAware
{
    private const string ProgressDataProviderParameterKey = nameof(ProgressDataProviderParameterKey);
    private const string TitleParameterKey = nameof(TitleParameterKey);
    private const string CloseWarningTextParameterKey = nameof(CloseWarningTextParameterKey);
    private const string SubTitleTextParameterKey = nameof(SubTitleTextParameterKey);
    /// <summary>
    /// Unlike the other keys, whose values are their own names, this key is the literal
    /// "SpecificRemainingText".
    /// </summary>
    private const string SpecificRemainingTextParameterKey = "SpecificRemainingText";
    private const string GeneralRemainingTextParameterKey = nameof(GeneralRemainingTextParameterKey);
    private const string DialogOpenedActionParameterKey = nameof(DialogOpenedActionParameterKey);
    private const string CancelRequestedActionParameterKey = nameof(CancelRequestedActionParameterKey);
    private const string ActivationProviderParameterKey = nameof(ActivationProviderParameterKey);

    private IUiProgressDataProvider _progressDataProvider;
    private Action _cancelRequestedAction;
    /// <summary>
    /// Set only by the completion and abort handlers; CanCloseDialog returns it, so a user close is
    /// refused until one of them runs.
    /// </summary>
    private bool _isFinished;
    private string _subTitleText;
    private string _closeWarningText;
    private string _specificRemainingText;
    private string _generalRemainingText;
    private float _progressRatio;
    /// <summary>
    /// Starts true, so Cancel is enabled until the provider reports otherwise.
    /// </summary>
    private bool _isCancellationAvailable = true;
    /// <summary>
    /// Completed by the first RequestClose subscription. RunContinuationsAsynchronously keeps the
    /// awaiting OnDialogOpened from resuming inside the add accessor before the subscription call
    /// returns.
    /// </summary>
    private readonly TaskCompletionSource<bool> _closeRequestsHeard = new(TaskCreationOptions.RunContinuationsAsynchronously);
    /// <summary>
    /// May be null, in which case OnUiContext runs every action on the calling thread.
    /// </summary>
    private readonly SynchronizationContext _uiSynchronizationContext;

    public ProgressDialogViewModel(SynchronizationContext uiSynchronizationContext) : base(string.Empty)
    {
        _uiSynchronizationContext = uiSynchronizationContext;
        // The cancel action may be absent from the parameters; the command then does nothing when
        // executed.
        CancelCommand = new DelegateCommand(() => _cancelRequestedAction?.Invoke(), () => IsCancellationAvailable)
            .ObservesProperty(() => IsCancellationAvailable);
    }

    public DelegateCommand CancelCommand { get; }

    /// <summary>
    /// Hides the base event: only subscriptions made through this type add to base.RequestClose and
    /// signal _closeRequestsHeard, and TrySetResult does nothing after the first.
    /// </summary>
    public new event Action<IDialogResult> RequestClose
    {
        add
        {
            base.RequestClose += value;
            _closeRequestsHeard.TrySetResult(true);
        }
        remove => base.RequestClose -= value;
    }

    public string SubTitleText
    {
        get => _subTitleText;
        private set => SetProperty(ref _subTitleText, value);
    }

    public string CloseWarningText
    {
        get => _closeWarningText;
        private set => SetProperty(ref _closeWarningText, value);
    }

    public string SpecificRemainingText
    {
        get => _specificRemainingText;
        private set => SetProperty(ref _specificRemainingText, value);
    }

    public string GeneralRemainingText
    {
        get => _generalRemainingText;
        private set => SetProperty(ref _generalRemainingText, value);
    }

    public float ProgressRatio
    {
        get => _progressRatio;
        private set => SetProperty(ref _progressRatio, value);
    }

    public bool IsCancellationAvailable
    {
        get => _isCancellationAvailable;
        private set => SetProperty(ref _isCancellationAvailable, value);
    }

    public override bool CanCloseDialog() => _isFinished;

    protected override void Close(IDialogResult dialogResult) => OnUiContext(() => base.Close(dialogResult));

    protected override void Activate() => OnUiContext(base.Activate);

    /// <summary>
    /// Example: a report from a worker thread, where Current differs, is posted and runs later; a
    /// call already on the UI context runs at once, so a Close made there is synchronous.
    /// </summary>
    private void OnUiContext(Action action)
    {
        if (_uiSynchronizationContext == null || _uiSynchronizationContext == SynchronizationContext.Current)
        {
            action();
        }
        else
        {
            _uiSynchronizationContext.Post(_ => action(), null);
        }
    }

    public override async void OnDialogOpened(IDialogParameters parameters)
    {
        Title = parameters.GetValue<string>(TitleParameterKey);
        CloseWarningText = parameters.GetValue<string>(CloseWarningTextParameterKey);
        SubTitleText = parameters.GetValue<string>(SubTitleTextParameterKey);
        SpecificRemainingText = parameters.GetValue<string>(SpecificRemainingTextParameterKey);
        GeneralRemainingText = parameters.GetValue<string>(GeneralRemainingTextParameterKey);
        _cancelRequestedAction = parameters.GetValue<Action>(CancelRequestedActionParameterKey);

        var activationProvider = parameters.GetValue<InteractionProvider>(ActivationProviderParameterKey);
        if (activationProvider != null)
        {
            // An interaction request from the operation calls Activate, which reaches the window
            // on the UI context.
            activationProvider.InteractionRequested += Activate;
        }

        // Subscribing before the opened action starts means no event the operation raises is
        // missed.
        _progressDataProvider = parameters.GetValue<IUiProgressDataProvider>(ProgressDataProviderParameterKey);
        if (_progressDataProvider != null)
        {
            _progressDataProvider.ProgressChanged += OnProgressChanged;
            _progressDataProvider.CancellationAvailabilityChanged += OnCancellationAvailabilityChanged;
            _progressDataProvider.ProgressCompleted += OnProgressCompleted;
            _progressDataProvider.ProgressAborted += OnProgressAborted;
        }

        // Without an opened action the dialog only follows the provider's events.
        var dialogOpenedAction = parameters.GetValue<Func<Task>>(DialogOpenedActionParameterKey);
        if (dialogOpenedAction != null)
        {
            // Waits until the dialog service has subscribed RequestClose, so a completion raised
            // at once by the operation can still close the window.
            await _closeRequestsHeard.Task;
            await dialogOpenedAction();
        }
    }

    /// <summary>
    /// Detaches from the provider so later reports no longer update this dialog.
    /// </summary>
    public override void OnDialogClosed()
    {
        if (_progressDataProvider != null)
        {
            _progressDataProvider.ProgressChanged -= OnProgressChanged;
            _progressDataProvider.CancellationAvailabilityChanged -= OnCancellationAvailabilityChanged;
            _progressDataProvider.ProgressCompleted -= OnProgressCompleted;
            _progressDataProvider.ProgressAborted -= OnProgressAborted;
        }
    }

    private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        ProgressRatio = e.ProgressRatio;
        SpecificRemainingText = e.SpecificRemainingText;
        GeneralRemainingText = e.GeneralRemainingText;
    }

    private void OnCancellationAvailabilityChanged(object sender, CancellationAvailabilityChangedEventArgs e)
    {
        IsCancellationAvailable = e.IsCancellationAvailable;
    }

    private void OnProgressCompleted(object sender, EventArgs e)
    {
        // Set before Close so that CanCloseDialog allows the close that follows.
        _isFinished = true;
        Close(new DialogResult(ButtonResult.OK));
    }

    private void OnProgressAborted(object sender, EventArgs e)
    {
        _isFinished = true;
        // Abort closes with Ignore, which tells it apart from a completed run closed with OK.
        Close(new DialogResult(ButtonResult.Ignore));
    }
}
