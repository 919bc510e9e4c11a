namespace CalsaTo.Integrations.Mvvm.Behaviors;

/// <summary>
/// Scrolls the list a view model is shown in; the view sets it on the view model.
/// </summary>
public interface IScrollController
{
    void ScrollToTop();

    void ScrollIntoView(object item);
}
