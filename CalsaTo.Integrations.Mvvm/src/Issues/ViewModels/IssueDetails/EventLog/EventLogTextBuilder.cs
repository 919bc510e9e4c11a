/*
 * Turns `ActivityResource` records from an issue's history into event-log item view models with
 * localized display text. Each public method builds one item shape. The base item takes its title
 * and details from the `Type` switches in `CreateEventTypeName` and `CreateDetails`. Separate
 * builders handle issue-set changes and viewpoint additions, and the changed item carries the raw
 * before/after strings. The untyped `Payload.Before`/`After` values change shape with the event
 * type (strings, lists of ids, dictionaries, dates), and the helpers cast or parse them to match.
 * User, model and issue-set names are looked up through the common project data service.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Mvvm.Converters;
using CalsaTo.Integrations.Mvvm.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.EventLog
{
    public class EventLogTextBuilder : IEventLogTextBuilder
    {
        /// <summary>
        /// Source for every lookup in this class: users, issue sets and models.
        /// </summary>
        private readonly ICommonProjectDataService _commonProjectDataService;

        public EventLogTextBuilder(ICommonProjectDataService commonProjectDataService)
        {
            _commonProjectDataService = commonProjectDataService ?? throw new ArgumentNullException(nameof(commonProjectDataService));
        }

        /// <summary>
        /// `CreateEventTypeName` throws `ArgumentOutOfRangeException` for types it does not list,
        /// such as `IssueSetChanged`. `CreateDetails` returns an empty string for listed types it
        /// has no case for, such as `IssueDescriptionChanged` and `IssueViewpointAdded`.
        /// </summary>
        public DetailedEventLogItemViewModel CreateBaseDetailedEventLogItemViewModel(
            ActivityResource activityResource)
        {
            var item = new DetailedEventLogItemViewModel
            {
                EventType = activityResource.Type,
                EventPerformedInfo = CreateEventPerformedInfo(activityResource),
                EventTypeName = CreateEventTypeName(activityResource),
                Details = CreateDetails(activityResource),
            };

            return item;
        }

        public DetailedEventLogItemViewModel CreateIssueSetChangedDetailedEventLogItemViewModel(ActivityResource activityResource)
        {
            if (activityResource.Type != ActivityType.IssueSetChanged)
            {
                throw new ArgumentException($"{nameof(activityResource)} should be of type {ActivityType.IssueSetChanged}");
            }

            // Each side must be a `List<object>` whose items print as GUIDs. Another type throws
            // `InvalidCastException`, and unparsable text throws `FormatException`. A null side
            // becomes an empty set, and repeated ids collapse into one entry.
            var beforeGuids = activityResource.Payload?.Before == null ? new HashSet<Guid>() : ((List<object>)activityResource.Payload.Before).Select(i => Guid.Parse(i.ToString())).ToHashSet();
            var afterGuids = activityResource.Payload?.After == null ? new HashSet<Guid>() : ((List<object>)activityResource.Payload.After).Select(i => Guid.Parse(i.ToString())).ToHashSet();

            // Example: before {A, B} and after {B, C} give added [C] and removed [A].
            var addedGuids = afterGuids.Where(i => !beforeGuids.Contains(i)).ToList();
            var removedGuids = beforeGuids.Where(i => !afterGuids.Contains(i)).ToList();

            var eventTypeName = string.Empty;
            var detailsText = string.Empty;

            // `ToDictionary` throws if `IssueSetList` contains two sets with the same id.
            var issueSetDictionary = _commonProjectDataService.IssueSetList.ToDictionary(k => k.Id, v => v);
            if (addedGuids.Count > 0)
            {
                eventTypeName = Resources.IssueAddedToSets ?? "";
                detailsText = CreateLinesOfIssueSetNames(addedGuids, issueSetDictionary);
            }

            // This check runs after the added one, so when both added and removed ids exist, the
            // removed title and names follow the added names in the details.
            if (removedGuids.Count > 0)
            {
                detailsText += addedGuids.Count > 0 ? Environment.NewLine + Resources.IssueRemovedFromSets : "";
                // The added title is kept when both lists are non-empty. When only ids were
                // removed, the title is the removed text and the details list just those names.
                // When neither list has ids, both title and details stay empty.
                eventTypeName = addedGuids.Count > 0 ? eventTypeName : Resources.IssueRemovedFromSets ?? "";
                detailsText += CreateLinesOfIssueSetNames(removedGuids, issueSetDictionary);
            }

            // The title and details are set from the values computed above, because
            // `CreateEventTypeName` has no case for this event type and would throw.
            var viewModel = new DetailedEventLogItemViewModel
            {
                EventType = activityResource.Type,
                EventPerformedInfo = CreateEventPerformedInfo(activityResource),
                EventTypeName = eventTypeName,
                Details = detailsText,
            };

            return viewModel;
        }

        public DetailedEventLogItemViewModel CreateViewpointAddedDetailedEventLogItemViewModel(
            ActivityResource activityResource,
            IList<Guid> viewpoints)
        {
            if (activityResource.Type != ActivityType.IssueViewpointAdded)
            {
                throw new ArgumentException($"{nameof(activityResource)} should be of type {ActivityType.IssueViewpointAdded}");
            }

            // Details hold the viewpoint's one-based position in `viewpoints`, computed by
            // `GetViewpointAddedDetails`.
            var viewModel = new DetailedEventLogItemViewModel
            {
                EventType = activityResource.Type,
                EventPerformedInfo = CreateEventPerformedInfo(activityResource),
                EventTypeName = CreateEventTypeName(activityResource),
                Details = GetViewpointAddedDetails(activityResource, viewpoints)
            };

            return viewModel;
        }

        /// <summary>
        /// There is no type check here, but `CreateEventTypeName` still throws for unlisted types.
        /// `IsPreviousValueAvailable` is false when `Before` is null or prints as empty text.
        /// </summary>
        public ChangedEventLogItemViewModel CreateChangedEventLogItemViewModel(ActivityResource activityResource)
        {
            var viewModel = new ChangedEventLogItemViewModel()
            {
                EventType = activityResource.Type,
                EventTypeName = CreateEventTypeName(activityResource),
                EventPerformedInfo = CreateEventPerformedInfo(activityResource),
                IsPreviousValueAvailable = !string.IsNullOrEmpty(activityResource?.Payload?.Before?.ToString()),
                CurrentValue = activityResource?.Payload?.After?.ToString(),
                PreviousValue = activityResource?.Payload?.Before?.ToString()
            };

            return viewModel;
        }

        private string CreateEventTypeName(ActivityResource activity)
        {
            switch (activity.Type)
            {
                case ActivityType.IssueCreated:
                    return Resources.CreatedIssue;

                case ActivityType.IssueStatusChanged:
                    return Resources.EditedStatus;

                case ActivityType.IssueTypeChanged:
                    return Resources.EditedType;

                case ActivityType.IssueTitleChanged:
                    return Resources.EditedTitle;

                case ActivityType.IssueAssigneeChanged:
                    return Resources.EditedAssignee;

                case ActivityType.IssueDescriptionChanged:
                    return Resources.EditedDescription;

                case ActivityType.IssueDueDateChanged:
                    return Resources.ChangedDueDate;

                case ActivityType.IssueViewpointAdded:
                    return Resources.AddedViewpoint;

                // Related-model and related-word events share one title for additions and one for
                // removals.
                case ActivityType.IssueRelatedModelAdded:
                case ActivityType.IssueRelatedWordAdded:
                    return Resources.AddedRelatedSubjectModels;

                case ActivityType.IssueRelatedModelRemoved:
                case ActivityType.IssueRelatedWordRemoved:
                    return Resources.RemovedRelatedSubjectModels;

                case ActivityType.IssuePriorityChanged:
                    return Resources.EditedPriority;

                default:
                    throw new ArgumentOutOfRangeException(nameof(activity), activity, null);
            }
        }

        /// <summary>
        /// Both sides go through `CleanIssueStatusString`, so stored enum names are shown in
        /// display form.
        /// </summary>
        private string GetIssueStatusChangedDetails(ActivityResource activityResource)
        {
            var beforeText = activityResource.Payload?.Before?.ToString() ?? string.Empty;
            var afterText = activityResource.Payload?.After?.ToString() ?? string.Empty;
            beforeText = CleanIssueStatusString(beforeText);
            afterText = CleanIssueStatusString(afterText);
            return string.Format(Resources.ChangedFromToWithPlaceholder,
                beforeText,
                afterText);
        }

        private string GetTypeChangedDetails(ActivityResource activityResource)
        {
            var beforeText = activityResource.Payload?.Before?.ToString() ?? string.Empty;
            var afterText = activityResource.Payload?.After?.ToString() ?? string.Empty;

            return string.Format(Resources.ChangedFromToWithPlaceholder,
                beforeText,
                afterText);
        }

        private string GetAssigneeChangedDetails(ActivityResource activityResource)
        {
            // A side that is not a dictionary, including a null side, shows the no-assignee text.
            // A dictionary must contain `userId`, or the lookup throws `KeyNotFoundException`.
            // `Convert.ToInt64` accepts both numeric and numeric-string ids.
            var before = Resources.IssueNoAssignee;
            var after = Resources.IssueNoAssignee;

            if (activityResource.Payload?.Before is IReadOnlyDictionary<string, object> beforeValue)
            {
                before = _commonProjectDataService.GetUserText(Convert.ToInt64(beforeValue["userId"]));
            }

            if (activityResource.Payload?.After is IReadOnlyDictionary<string, object> afterValue)
            {
                after = _commonProjectDataService.GetUserText(Convert.ToInt64(afterValue["userId"]));
            }

            return string.Format(Resources.ChangedFromToWithPlaceholder,
                before,
                after);
        }

        private string GetDueDateChangedDetails(ActivityResource activityResource)
        {
            var beforeDateTime = activityResource.Payload?.Before;
            var afterDateTime = activityResource.Payload?.After;

            // A null side shows the no-due-date text. Otherwise the payload's text is parsed with
            // `DateTime.Parse` under the current culture and formatted with the resource date
            // pattern.
            var beforeText = beforeDateTime == null
                ? Resources.IssueNoDueDate
                : string.Format(Resources.DateFormatddMMMMyyyy,
                    DateTime.Parse(beforeDateTime.ToString()));

            var afterText = afterDateTime == null
                ? Resources.IssueNoDueDate
                : string.Format(Resources.DateFormatddMMMMyyyy,
                    DateTime.Parse(afterDateTime.ToString()));

            return string.Format(Resources.ChangedFromToWithPlaceholder, beforeText, afterText);
        }

        private string GetPriorityChangedDetails(ActivityResource activityResource)
        {
            var beforeValue = activityResource.Payload?.Before;
            var afterValue = activityResource.Payload?.After;

            // Priorities are shown as their raw text, with a placeholder when a side is null.
            var beforeText = beforeValue== null
                ? Resources.IssuePriorityNoPriorityText
                : beforeValue.ToString();

            var afterText = afterValue== null
                ? Resources.IssuePriorityNoPriorityText
                : afterValue.ToString();

            return string.Format(Resources.ChangedFromToWithPlaceholder, beforeText, afterText);
        }

        private string GetViewpointAddedDetails(ActivityResource activityResource,
            IList<Guid> viewpoints)
        {
            // Example: with `viewpoints` [X, Y, Z] and `After` holding Y's id, the index is 1 and
            // the result is "2". A null payload or `After` throws.
            var guid = viewpoints.FirstOrDefault(i => i == Guid.Parse(activityResource.Payload.After.ToString()));
            var index = viewpoints.IndexOf(guid);
            index++;
            return index.ToString();
        }

        /// <summary>
        /// Only `After` is read, and this path serves both the added and the removed related-item
        /// events. Every name is preceded by a line break, so the text starts on a new line.
        /// </summary>
        private string CreateDetailsForSubjectModels(ActivityResource activityResource)
        {
            var stringBuilder = new StringBuilder();
            var modelStackIds = GetRelatedItemList(activityResource.Payload.After) ?? new List<string>();
            var addedSubjects = GetAddedSubjects(modelStackIds, activityResource);
            foreach (var modelStack in addedSubjects)
            {
                stringBuilder.AppendLine();
                stringBuilder.Append(modelStack);
            }

            return stringBuilder.ToString();
        }

        private string CreateLinesOfIssueSetNames(List<Guid> issueSetGuids, Dictionary<Guid, IssueSetDto> availableIssueSets)
        {
            // Ids missing from `availableIssueSets` are shown as `UnknownSet`. Every name is
            // preceded by a line break, which is what separates the names from each other and from
            // the removed title that may come before them.
            var stringBuilder = new StringBuilder(issueSetGuids.Count);
            foreach (var issueSetGuid in issueSetGuids)
            {
                string issueSetName = Resources.UnknownSet;
                if (availableIssueSets.TryGetValue(issueSetGuid, out var issueSet))
                {
                    issueSetName = issueSet.Name;
                }

                stringBuilder.AppendLine();
                stringBuilder.Append(issueSetName);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Empty or null input is returned unchanged. If `Enum.TryParse` fails, the status left in
        /// `issueStatus` is the enum's default value, and that value is what gets converted.
        /// </summary>
        private string CleanIssueStatusString(string issueStatusAsString)
        {
            if(string.IsNullOrEmpty(issueStatusAsString))
            {
                return issueStatusAsString;
            }

            Enum.TryParse(issueStatusAsString, out IssueStatus issueStatus);
            return EnumToStringConverter
                .Convert(issueStatus);
        }

        /// <summary>
        /// Returns a lazy query that runs when the caller enumerates it. Names come out in the
        /// order of `Models`, not in the order of `modelStackIds`. The document number is used when
        /// it is non-empty, otherwise the display name.
        /// </summary>
        private IEnumerable<string> GetAddedSubjects(IEnumerable<string> modelStackIds, ActivityResource? activity)
        {
            IEnumerable<string> modelStack = Enumerable.Empty<string>();

            if (activity is not null)
                modelStack = _commonProjectDataService.Models
                    .Where(value => modelStackIds.Contains(value.Id))
                    .Select(modelStack =>
                        !string.IsNullOrEmpty(modelStack.DocumentMetadata?.DocumentNumber) ? modelStack.DocumentMetadata.DocumentNumber :
                        modelStack.DisplayName);

            return modelStack;
        }

        /// <summary>
        /// A null payload returns null, which the caller replaces with an empty list. Any other
        /// non-list payload, or an element that is not a dictionary, throws `InvalidCastException`.
        /// From each element, the first value the dictionary enumerates is taken as the id.
        /// </summary>
        private IList<string> GetRelatedItemList(object payloadItem)
        {
            var before = (IList<object>)payloadItem;
            if (before == null) return null;

            return before.Select(x => (IReadOnlyDictionary<string, object>)x)
                .Select(x => x.Values.FirstOrDefault()?.ToString())
                .ToList();
        }

        private string CreateDetails(ActivityResource activityResource)
        {
            switch (activityResource.Type)
            {
                case ActivityType.IssueCreated:
                    // The creation details name the client that created the issue, taken from
                    // `UserAgent`.
                    return string.Format(Resources.IssueCreatedInHostText, activityResource.UserAgent);

                case ActivityType.IssueStatusChanged:
                    return GetIssueStatusChangedDetails(activityResource);

                case ActivityType.IssueTypeChanged:
                    return GetTypeChangedDetails(activityResource);

                case ActivityType.IssueTitleChanged:
                    // The raw payload objects are passed straight to the format string, and a null
                    // side prints as empty text.
                    return string.Format(Resources.ChangedFromToWithPlaceholder,
                        activityResource.Payload?.Before,
                        activityResource.Payload?.After);

                case ActivityType.IssueAssigneeChanged:
                    return GetAssigneeChangedDetails(activityResource);

                case ActivityType.IssueDueDateChanged:
                    return GetDueDateChangedDetails(activityResource);

                case ActivityType.IssuePriorityChanged:
                    return GetPriorityChangedDetails(activityResource);

                case ActivityType.IssueRelatedModelAdded:
                case ActivityType.IssueRelatedModelRemoved:
                case ActivityType.IssueRelatedWordAdded:
                case ActivityType.IssueRelatedWordRemoved:
                    return CreateDetailsForSubjectModels(activityResource);

                default:
                    return string.Empty;
            }
        }

        private string CreateEventPerformedInfo(ActivityResource activityResource)
        {            
            // `CreatedBy` and the user that `GetUser` returns are both dereferenced without null
            // checks. A null `CreatedOn` leaves the date placeholder empty. Otherwise the time is
            // converted to the machine's local time zone before formatting.
            var user = _commonProjectDataService.GetUser(activityResource.CreatedBy.calvarixUserId);
            var dateTime = activityResource.CreatedOn?.ToLocalTime();
            var dateOfEvent = string.Format(Resources.DateFormatMMMMddCommayyyy, dateTime);
            return string.Format(Resources.EventPerformedInfoText, user.userFirstName, user.userLastName,
                user.organizationName, dateOfEvent);
        }
    }
}
