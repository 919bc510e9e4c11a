/*
 * ContentControl that only points its default style key at its own type, so its look comes from
 * the theme style.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Issues.Controls;

public class IssueStatusControl : ContentControl
{
    static IssueStatusControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(IssueStatusControl), new FrameworkPropertyMetadata(typeof(IssueStatusControl)));
    }
}
