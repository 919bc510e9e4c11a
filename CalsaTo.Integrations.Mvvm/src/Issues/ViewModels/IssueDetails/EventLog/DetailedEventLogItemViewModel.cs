/*
 * Event log row that adds a free-text details string to the shared event fields, with change
 * notification on set.
 */
namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.EventLog
{
    public class DetailedEventLogItemViewModel : EventLogItemViewModel
    {
        public string Details
        {
            get => _details;
            set => SetProperty(ref _details, value);
        }

        private string _details;
    }
}
