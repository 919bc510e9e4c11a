/*
 * Turns issue DTOs and model stacks into the view models the issue panels bind to.
 * InitIssueViewModel fills an existing IssueViewModel in place, so its injected services and any
 * Viewpoint already set stay as they are. It asks the permission service about each capability and
 * the project data service for the assignee's name. GetClashMetadataItems turns clash data into
 * header and value rows, and GetIssueModelViewModel maps one model stack to a row of the models
 * tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.Clashes;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;
using CalsaTo.Integrations.Mvvm.Properties;
using CalsaTo.Integrations.Mvvm.ViewModels;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;

public static class IssuesViewModelMapper
{
    /// <summary>
    /// Copies the issue's fields and what the user may do with it. An issue without a priority
    /// gets Uninitialized; the assignee is named from the project's users, and clash data gives the
    /// clash panels their content (the BIM clash tree stays empty).
    /// </summary>
    public static void InitIssueViewModel(IssueViewModel issueViewModel, IssueDto issueDto, IPermissionService permissionService,
        ICommonProjectDataService commonProjectDataService, IViewer viewer, ErrorHandingService errorHandingService)
    {
        issueViewModel.IssueId = issueDto.id;
        issueViewModel.Title = issueDto.title;
        issueViewModel.Description = issueDto.description;
        issueViewModel.IssueNumber = issueDto.issueNumber;
        issueViewModel.AssigneeId = issueDto.assignee?.userId;
        // No lookup is made without an assignee, so the name stays null alongside a null
        // AssigneeId.
        issueViewModel.AssigneeName = issueDto.assignee == null ? null : commonProjectDataService.GetUserText(issueDto.assignee.userId);
        issueViewModel.IssueStatus = issueDto.status;
        issueViewModel.IssueType = issueDto.type;
        issueViewModel.IssuePriority = issueDto.priority ?? IssuePriority.Uninitialized;
        issueViewModel.DueDate = issueDto.dueDate;
        issueViewModel.FirstViewpointId = issueDto.firstModelViewpointId;
        // A missing OpenSets list becomes an empty one, and every set loaded with the issue may be
        // deselected.
        issueViewModel.IssueSets = (issueDto.OpenSets ?? new List<Common.Dtos.IssueSetSummaryDto>())
            .Select(i => new IssueSetViewModel(i.Id, i.Name) { CanBeDeselected = true })
            .ToList();

        issueViewModel.AllowedIssueStatuses = permissionService.GetAllowedIssueStatuses(issueDto).ToList();
        issueViewModel.CanEditCommonIssueData = permissionService.CanEditCommonIssueData(issueDto);
        issueViewModel.CanEditIssueStatus = permissionService.CanEditIssueStatus(issueDto);
        issueViewModel.CanEditAssignee = permissionService.CanAssignIssue(issueDto);
        issueViewModel.CanEditRelatedModels = permissionService.CanEditIssueRelatedModels(issueDto);
        // A missing Permissions object counts as no right to comment, since null == true is false.
        issueViewModel.CanAddComment = issueDto.Permissions?.canComment == true;

        // Only whether BimClash is present is checked; none of its content is read here.
        issueViewModel.BimClashMetadataViewModel = issueDto.BimClash == null
            ? null
            : new BimClashMetadataViewModel(new List<ClashTreeItemViewModel>(), viewer, errorHandingService);
        issueViewModel.ClashMetadataItems = issueDto.clashMetadata == null ? null : GetClashMetadataItems(issueDto.clashMetadata);
    }

    /// <summary>
    /// What the clash publishing sends about a clash, one item a value; values it left out are not listed.
    /// </summary>
    private static List<HeaderedItemViewModel> GetClashMetadataItems(ClashMetadata clash)
    {
        // Deconstructed once so the rows below can test each part for null.
        var (point, grid, items) = (clash.ClashPoint, clash.GridIntersection, clash.Items);
        // Each row pairs a header with a value, and a null or empty value drops the row. Under an
        // English culture, distance 1.5 gives "1.500 m" and point (1.5, 2, 0) gives "(1.500,
        // 2.000, 0.000)"; with no test, level, grid or point but named items, three rows remain.
        // The created time is converted from UTC to local before formatting. Two unnamed clash
        // items join to a bare newline, which Trim empties, so that row is dropped too.
        return new[]
            {
                (Resources.DetailsClashMetadataTest, clash.TestResultId?.Name),
                (Resources.DetailsClashMetadataCreated, string.Format(Resources.DateFormatMMMMddCommayyyy, clash.CreatedUtc.ToLocalTime())),
                (Resources.DetailsClashDistance, $"{clash.Distance:F3} m"),
                (Resources.DetailsClashMetadataLevel, clash.Level?.Name),
                (Resources.DetailsClashMetadataItems, $"{items?.Item1?.Name}{Environment.NewLine}{items?.Item2?.Name}".Trim()),
                (Resources.DetailsClashMetadataGridIntersection, grid == null ? null : $"{grid.Line1?.Name}-{grid.Line2?.Name}"),
                (Resources.DetailsClashMetadataClashPoint, point == null ? null : $"({point.X:0.000}, {point.Y:0.000}, {point.Z:0.000})")
            }
            .Where(item => !string.IsNullOrEmpty(item.Item2))
            .Select(item => new HeaderedItemViewModel { Header = item.Item1, Content = item.Item2 })
            .ToList();
    }

    /// <summary>
    /// A stack without a document number is shown by its name.
    /// </summary>
    public static IssueModelViewModel GetIssueModelViewModel(ModelStack modelStack)
    {
        // A null DocumentMetadata is handled like an empty document number.
        return new IssueModelViewModel
        {
            ModelId = modelStack.Id,
            DocumentNumber = string.IsNullOrEmpty(modelStack.DocumentMetadata?.DocumentNumber)
                ? modelStack.DisplayName
                : modelStack.DocumentMetadata.DocumentNumber,
            CurrentRevision = modelStack.CurrentRevision
        };
    }
}
