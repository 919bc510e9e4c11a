/*
 * Holds a comment's title and text, each raising property-change notifications for binding.
 */
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;

public class CommentItemViewModel : BindableBase
{
    private string _comment;
    private string _title;
                
    public string Comment
    {
        get => _comment;
        set => SetProperty(ref _comment, value);
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }
}
