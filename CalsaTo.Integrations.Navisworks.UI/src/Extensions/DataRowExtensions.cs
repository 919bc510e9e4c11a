/*
 * Converts a clash grid DataRow into a ClashSync by reading the Calvarix issue columns, the
 * Navisworks status and the edit permission flags. Typed field helpers map DBNull to null, false
 * or a given default, and enum columns are parsed by name. The Calvarix issue is built only when
 * the row has a CalvarixId. It takes the row's issue sets and adds any open sets of a passed-in
 * issue that are not among the sets the user may add issues to. The assignee is resolved by
 * matching the cell's user ID against the project's users.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.Clashes.Enums;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Navisworks.UI.Clashes;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;

namespace CalsaTo.Integrations.Navisworks.UI.Extensions
{
    public static class DataRowExtensions
    {
        public static ClashSync ToClashSync(this DataRow row, ICommonProjectDataService commonProjectDataService, ClashResultDataBase testResultData, Common.IssueDto issue)
        {
            // CalvarixType, CalvarixStatus and Status must hold valid enum names, because a DBNull
            // cell gives a null string and Enum.Parse throws. StatusOriginal and Priority differ:
            // they fall back to null and LOW.
            return new ClashSync
            {
                CalvarixIssue = CreateCalvarixIssue(row, commonProjectDataService, issue),
                Assignee = CreateAssignee(row, commonProjectDataService),
                AssigneeOriginal = FieldAsString(row, "CalvarixAssignedToOriginal"),
                Type = (IssueType)Enum.Parse(typeof(IssueType), FieldAsString(row, "CalvarixType")),
                Status = (IssueStatus)Enum.Parse(typeof(IssueStatus), FieldAsString(row, "CalvarixStatus")),
                StatusOriginal = EnumField(row, "CalvarixStatusOriginal", (IssueStatus?)null),
                Priority = EnumField(row, "CalvarixPriority", IssuePriority.LOW),
                DueDate = FieldAsDateTime(row, "CalvarixDueDate", DateTimeKind.Utc),
                NavisworksClash = testResultData,
                NavisworksStatusNew = (ClashResultStatus)Enum.Parse(typeof(ClashResultStatus), FieldAsString(row, "Status")),
                IssueSets = GetIssueSets(row),
                Models = GetModelStacks(row),
                CalvarixTitle = FieldAsString(row, "CalvarixTitle"),
                CalvarixDescription = FieldAsString(row, "Description"),
                CanEditCalvarixIssueAssignee = FieldAsBool(row, "CanEditCalvarixIssueAssignee"),
                CanEditCalvarixIssueCommonData = FieldAsBool(row, "CanEditCalvarixIssueCommonData"),
                CanEditCalvarixIssueStatus = FieldAsBool(row, "CanEditCalvarixIssueStatus"),
                CanEditCalvarixIssueSubjectModels = FieldAsBool(row, "CanEditCalvarixIssueSubjectModels")
            };
        }

        private static Common.IssueDto CreateCalvarixIssue(this DataRow row, ICommonProjectDataService commonProjectDataService, Common.IssueDto issue)
        {
            if (row["CalvarixId"] == DBNull.Value)
            {
                return null;
            }

            // This is null when the row holds no issue set list; a list is then created below if
            // the issue has open sets.
            var issueSets = CreateOpenIssueSets(row);

            if (issue?.OpenSets != null)
            {
                // Open sets of the passed issue whose ID is not in this set are appended to the
                // row's sets; the All(a => a != i.Id) test works as a not-contains check.
                var availableIssueSets = commonProjectDataService.IssueSetList.Where(i => i.Permission.canAddIssues).Select(i => i.Id).ToHashSet();
                var issueArtDomainSets = issue.OpenSets.Where(i => availableIssueSets.All(a => a != i.Id)).ToList();
                issueSets = issueSets ?? new List<IssueSetSummaryDto>();
                issueSets.AddRange(issueArtDomainSets);
            }

            return new Common.IssueDto
            {
                id = FieldAsGuid(row, "CalvarixId"),
                status = (IssueStatus)Enum.Parse(typeof(IssueStatus), FieldAsString(row, "CalvarixStatus")),
                type = (IssueType)Enum.Parse(typeof(IssueType), FieldAsString(row, "CalvarixType")),
                title = FieldAsString(row, "CalvarixTitle"),
                description = FieldAsString(row, "Description"),
                OpenSets = issueSets,
                dueDate = FieldAsDateTime(row, "CalvarixDueDate"),
                assignee = CreateUserDetails(row, commonProjectDataService),
                issueNumber = FieldAsString(row, "CalvarixNumber")
            };
        }

        private static Guid FieldAsGuid(this DataRow row, string fieldName)
        {
            // The cast needs a boxed Guid in the cell; any other non-DBNull type throws
            // InvalidCastException.
            return row[fieldName] is DBNull ? Guid.Empty : (Guid)row[fieldName];
        }

        private static string FieldAsString(this DataRow row, string fieldName)
        {
            // DBNull becomes null; FieldAsBool below maps it to false the same way.
            return row[fieldName] is DBNull ? default : (string)row[fieldName];
        }

        private static bool FieldAsBool(this DataRow row, string fieldName)
        {
            return row[fieldName] is DBNull ? default : (bool)row[fieldName];
        }

        private static Guid? FieldAsNullableGuidFromString(this DataRow row, string fieldName)
        {
            var str = FieldAsString(row, fieldName);
            if (!string.IsNullOrEmpty(str))
            {
                // Guid.Parse throws FormatException for a non-empty string that is not a valid
                // GUID.
                return Guid.Parse(str);
            }
            return null;
        }

        private static DateTime? FieldAsDateTime(this DataRow row, string fieldName)
        {
            return row[fieldName] is DBNull ? default(DateTime?) : (DateTime)row[fieldName];
        }

        private static UserInfo CreateAssignee(this DataRow row, ICommonProjectDataService commonProjectDataService)
        {
            // Only a UserNameDto cell yields an assignee; SingleOrDefault returns null when no
            // project user has that ID and throws when more than one does.
            if (row["CalvarixAssignedTo"] is UserNameDto)
            {
                var user = (UserNameDto)row["CalvarixAssignedTo"];
                return commonProjectDataService.UsersOnProject.SingleOrDefault(i => i.userId == user.userId);
            }

            return null;
        }

        private static Common.UserDetailsDto CreateUserDetails(this DataRow row, ICommonProjectDataService commonProjectDataService)
        {
            var assignee = row.CreateAssignee(commonProjectDataService);
            if (assignee == null)
            {
                return null;
            }

            return new Common.UserDetailsDto
            {
                organizationId = assignee.organizationId,
                userId = assignee.userId
            };
        }

        private static List<IssueSetSummaryDto> CreateOpenIssueSets(this DataRow row)
        {
            if (!(row["CalvarixIssueSet"] is List<Common.IssueSetDto>))
            {
                return null;
            }

            // Copies only the Id and Name of each set into summary objects.
            return ((List<Common.IssueSetDto>)row["CalvarixIssueSet"])
                .Select(i => new IssueSetSummaryDto
                {
                    Id = i.Id,
                    Name = i.Name
                })
                .ToList();
        }

        private static T EnumField<T>(this DataRow row, string fieldName, T defaultValue)
        {
            var value = FieldAsString(row, fieldName);
            // DBNull cells return the caller's default, e.g. LOW for priority or null for the
            // original status.
            if (value == null)
            {
                return defaultValue;
            }

            var type = typeof(T);
            // For a nullable enum such as IssueStatus?, GenericTypeArguments holds IssueStatus,
            // which is parsed and then unboxed into T; a plain enum has no type arguments and is
            // parsed directly.
            if (type.GenericTypeArguments.Length == 0)
            {
                return (T)Enum.Parse(typeof(T), value);
            }

            type = type.GenericTypeArguments[0];
            return (T)Enum.Parse(type, value);
        }

        private static List<ModelStack> GetModelStacks(this DataRow row)
        {
            // Returns the stored list itself, not a copy, when present, and a new empty list
            // otherwise; GetIssueSets below works the same way.
            if (!(row["CalvarixModels"] is List<ModelStack>))
            {
                return new List<ModelStack>();
            }

            return (List<ModelStack>)row["CalvarixModels"];
        }

        private static List<Common.IssueSetDto> GetIssueSets(this DataRow row)
        {
            if (!(row["CalvarixIssueSet"] is List<Common.IssueSetDto>))
            {
                return new List<Common.IssueSetDto>();
            }

            return (List<Common.IssueSetDto>)row["CalvarixIssueSet"];
        }

        private static DateTime? FieldAsDateTime(this DataRow row, string fieldName, DateTimeKind kind)
        {
            var calvarixDateTime = FieldAsDateTime(row, fieldName);
            if (calvarixDateTime != null)
            {
                // Drops the time of day and relabels the kind without converting, e.g. 14:30 on
                // some day becomes 00:00 of that day marked Utc.
                return DateTime.SpecifyKind(((DateTime)calvarixDateTime).Date, kind);
            }

            return null;
        }
    }
}
