/*
 * Three issue display modes; Publish, being zero, is the enum's default value.
 */
namespace CalsaTo.Integrations.Mvvm.Issues;

public enum IssueDisplayMode
{
    Publish,
    Edit,
    View,
}
