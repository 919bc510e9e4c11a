/*
 * Three states a panel can show: loading, message, error.
 */
namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;

public enum DisplayState
{
    Loading,
    Message,
    Error
}
