namespace CalsaTo.Integrations.Mvvm.Revit.PublishToCalvarix;

/// <summary>
/// Names the sheets offered by the publish dialog.
/// </summary>
public interface ISheetTitleHandler
{
}
