/*
 * Button that switches its template between the visual states HasFiltersState and NoFiltersState
 * to match HasFilters, which defaults to false. The state is set again whenever the template is
 * applied or the property changes, always without transitions.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Issues.Controls;

public class FiltersButton : Button
{
    public static readonly DependencyProperty HasFiltersProperty = DependencyProperty.Register(nameof(HasFilters), typeof(bool), typeof(FiltersButton),
                                                                             new PropertyMetadata(false, PropertyChangedCallback));

    static FiltersButton()
    {
        // Points the default style key at this type, so WPF looks up the FiltersButton style from
        // the theme instead of using the plain Button look.
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FiltersButton), new FrameworkPropertyMetadata(typeof(FiltersButton)));
    }

    public bool HasFilters
    {
        get
        {
            return (bool)GetValue(HasFiltersProperty);
        }

        set
        {
            SetValue(HasFiltersProperty, value);
        }
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // The visual states live in the template, so the current state is applied once the
        // template exists.
        UpdateState(false);
    }

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var obj = d as FiltersButton;
        obj?.UpdateState(false);
    }

    private void UpdateState(bool useTransitions)
    {
        VisualStateManager.GoToState(this, HasFilters ? "HasFiltersState" : "NoFiltersState", useTransitions);
    }
}
