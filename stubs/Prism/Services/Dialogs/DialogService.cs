// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Prism.Ioc;

namespace Prism.Services.Dialogs;

/// <summary>
/// Shows the view registered under a dialog name in a resolved IDialogWindow: the window is
/// created, its events wired, its content set, then it is shown.
/// </summary>
public class DialogService(IContainerExtension containerExtension)
{
    public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback) =>
        ShowDialogInternal(name, parameters, callback, false);

    public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback) =>
        ShowDialogInternal(name, parameters, callback, true);

    private void ShowDialogInternal(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool isModal)
    {
        var window = CreateDialogWindow(name);
        ConfigureDialogWindowEvents(window, callback);
        ConfigureDialogWindowContent(name, window, parameters ?? new DialogParameters());
        if (isModal)
        {
            window.ShowDialog();
        }
        else
        {
            window.Show();
        }
    }

    protected virtual IDialogWindow CreateDialogWindow(string name) => containerExtension.Resolve<IDialogWindow>();

    /// <summary>
    /// The view's DataContext must be IDialogAware; an empty one gets the view model named after
    /// the view (Views.XView to ViewModels.XViewModel).
    /// </summary>
    protected virtual void ConfigureDialogWindowContent(string dialogName, IDialogWindow window, IDialogParameters parameters)
    {
        // Prism throws NullReferenceException here and for a DataContext that is not IDialogAware;
        // this stub throws InvalidOperationException in both cases.
        if (containerExtension.Resolve(typeof(object), dialogName) is not FrameworkElement view)
        {
            throw new InvalidOperationException($"Dialog '{dialogName}' is not a FrameworkElement.");
        }
        if (view.DataContext == null)
        {
            var viewType = view.GetType();
            // Prism wires the view model through ViewModelLocationProvider and its conventions;
            // this stub uses only this fixed rule in the view's assembly, so XDialog finds
            // XDialogModel where Prism's default looks for XDialogViewModel.
            var viewModelType = viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "Model");
            view.DataContext = viewModelType == null ? null : containerExtension.Resolve(viewModelType);
        }
        if (view.DataContext is not IDialogAware viewModel)
        {
            throw new InvalidOperationException($"The DataContext of dialog '{dialogName}' must implement IDialogAware.");
        }
        window.Content = view;
        window.DataContext = viewModel;
        window.Owner ??= Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
        viewModel.OnDialogOpened(parameters);
    }

    protected virtual void ConfigureDialogWindowEvents(IDialogWindow window, Action<IDialogResult> callback)
    {
        void RequestClose(IDialogResult result)
        {
            window.Result = result;
            window.Close();
        }

        void Loaded(object sender, RoutedEventArgs e)
        {
            window.Loaded -= Loaded;
            ((IDialogAware)window.DataContext).RequestClose += RequestClose;
        }

        void Closing(object sender, CancelEventArgs e) => e.Cancel = !((IDialogAware)window.DataContext).CanCloseDialog();

        void Closed(object sender, EventArgs e)
        {
            window.Closing -= Closing;
            window.Closed -= Closed;
            var viewModel = (IDialogAware)window.DataContext;
            viewModel.RequestClose -= RequestClose;
            viewModel.OnDialogClosed();
            callback?.Invoke(window.Result ?? new DialogResult());
            window.DataContext = null;
            window.Content = null;
        }

        window.Loaded += Loaded;
        window.Closing += Closing;
        window.Closed += Closed;
    }
}
