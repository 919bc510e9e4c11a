/*
 * Builds event log item view models from an ActivityResource: three members produce
 * DetailedEventLogItemViewModel, the viewpoint variant also taking the added viewpoint Guids, and
 * one produces a ChangedEventLogItemViewModel.
 */
using System;
using System.Collections.Generic;
using CalsaTo.Integrations.Common;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.EventLog;

public interface IEventLogTextBuilder
{
    DetailedEventLogItemViewModel CreateBaseDetailedEventLogItemViewModel(ActivityResource activityResource);
    DetailedEventLogItemViewModel CreateIssueSetChangedDetailedEventLogItemViewModel(ActivityResource activityResource);
    DetailedEventLogItemViewModel CreateViewpointAddedDetailedEventLogItemViewModel(ActivityResource activityResource,
        IList<Guid> viewpoints);

    ChangedEventLogItemViewModel CreateChangedEventLogItemViewModel(ActivityResource activityResource);
}
