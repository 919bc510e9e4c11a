// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System;
using System.ComponentModel;
using System.Windows;

namespace Prism.Services.Dialogs;

/// <summary>The window that hosts a dialog; a WPF Window provides all but Result.</summary>
public interface IDialogWindow
{
    object Content { get; set; }

    object DataContext { get; set; }

    Window Owner { get; set; }

    IDialogResult Result { get; set; }

    event RoutedEventHandler Loaded;

    event CancelEventHandler Closing;

    event EventHandler Closed;

    void Close();

    void Show();

    bool? ShowDialog();
}
