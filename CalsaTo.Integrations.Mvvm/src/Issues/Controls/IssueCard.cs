/*
 * Templated ContentControl with its own default style key and a bindable IsDataLoading flag, false
 * by default, that its template can read to show a loading look.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Issues.Controls;

public class IssueCard : ContentControl
{
    public static readonly DependencyProperty IsDataLoadingProperty =
        DependencyProperty.Register(nameof(IsDataLoading), typeof(bool), typeof(IssueCard), new PropertyMetadata(default(bool)));

    static IssueCard()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(IssueCard), new FrameworkPropertyMetadata(typeof(IssueCard)));
    }

    public bool IsDataLoading
    {
        get
        {
            return (bool)GetValue(IsDataLoadingProperty);
        }

        set
        {
            SetValue(IsDataLoadingProperty, value);
        }
    }
}
