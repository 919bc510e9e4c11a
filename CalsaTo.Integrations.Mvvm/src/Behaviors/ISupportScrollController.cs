namespace CalsaTo.Integrations.Mvvm.Behaviors;

/// <summary>
/// A view model that is given the scroll controller of its view.
/// </summary>
public interface ISupportScrollController
{
    IScrollController ScrollController { get; set; }
}
