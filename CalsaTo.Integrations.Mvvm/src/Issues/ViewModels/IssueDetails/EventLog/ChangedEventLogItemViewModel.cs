/*
 * Represents an event log row for a changed value. It holds the new value, the old value and a
 * flag saying whether the old value can be shown, on top of the shared event fields.
 */
namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.EventLog
{
    public class ChangedEventLogItemViewModel : EventLogItemViewModel
    {
        private bool _isPreviousValueAvailable;

        public string CurrentValue
        {
            get => _currentValue;
            set => SetProperty(ref _currentValue, value);
        }

        public string PreviousValue
        {
            get => _previousValue;
            set => SetProperty(ref _previousValue, value);
        }

        /// <summary>
        /// Set separately from PreviousValue, so the flag does not follow from whether
        /// PreviousValue is null.
        /// </summary>
        public bool IsPreviousValueAvailable
        {
            get => _isPreviousValueAvailable;
            set => SetProperty(ref _isPreviousValueAvailable, value);
        }

        private string _currentValue;
        private string _previousValue;
    }
}
