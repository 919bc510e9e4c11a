/*
 * Base for event log rows, carrying the event's ActivityType together with its display name and a
 * performed-by text, while derived rows add their own fields. Prism's BindableBase SetProperty
 * raises PropertyChanged only when the new value differs from the stored one.
 */
using CalsaTo.Integrations.Common.Enums;
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.EventLog
{
    public abstract class EventLogItemViewModel : BindableBase
    {
        public string EventTypeName
        {
            get => _eventTypeName;
            set => SetProperty(ref _eventTypeName, value);
        }

        public string EventPerformedInfo
        {
            get => _eventPerformedInfo;
            set => SetProperty(ref _eventPerformedInfo, value);
        }

        public ActivityType EventType
        {
            get => _eventType;
            set => SetProperty(ref _eventType, value);
        }

        private string _eventTypeName;
        private string _eventPerformedInfo;
        private ActivityType _eventType;
    }
}
