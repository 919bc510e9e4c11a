/*
 * Code-behind for a UserControl whose XAML builds the edit-mode bar. It exposes UpdateCommand and
 * CancelCommand as bindable ICommand dependency properties, both null by default, so a host can
 * supply the save and cancel actions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalsaTo.Integrations.Mvvm.Issues.Controls;

/// <summary>
/// Interaction logic for EditModeCommandBar.xaml
/// </summary>
public partial class EditModeCommandBar : UserControl
{
    public EditModeCommandBar()
    {
        InitializeComponent();
    }

    public static readonly DependencyProperty UpdateCommandProperty =
        DependencyProperty.Register("UpdateCommand", typeof(ICommand),
            typeof(EditModeCommandBar),
            new PropertyMetadata(null));

    public static readonly DependencyProperty CancelCommandProperty =
        DependencyProperty.Register("CancelCommand", typeof(ICommand),
            typeof(EditModeCommandBar),
            new PropertyMetadata(null));

    /// <summary>
    /// Plain CLR wrapper. XAML and bindings call GetValue and SetValue directly, so logic placed in
    /// these accessors would not run for them.
    /// </summary>
    public ICommand CancelCommand
    {
        get
        {
            return (ICommand)GetValue(CancelCommandProperty);
        }

        set
        {
            SetValue(CancelCommandProperty, value);
        }
    }

    public ICommand UpdateCommand
    {
        get
        {
            return (ICommand)GetValue(UpdateCommandProperty);
        }

        set
        {
            SetValue(UpdateCommandProperty, value);
        }
    }
}
