using System.Collections.Generic;
using System.Linq;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;
using CalsaTo.Integrations.Mvvm.ViewModels;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;

public static class IssuesViewModelMapper
{
    /// <summary>
    /// Copies the issue's fields and what the user may do with it. An issue without a priority
    /// gets Uninitialized; clash data gives the clash panels their (empty) content.
    /// </summary>
    public static void InitIssueViewModel(IssueViewModel issueViewModel, IssueDto issueDto, IPermissionService permissionService,
        ICommonProjectDataService commonProjectDataService, IViewer viewer, ErrorHandingService errorHandingService)
    {
        issueViewModel.IssueId = issueDto.id;
        issueViewModel.Title = issueDto.title;
        issueViewModel.Description = issueDto.description;
        issueViewModel.IssueNumber = issueDto.issueNumber;
        issueViewModel.AssigneeId = issueDto.assignee?.userId;
        issueViewModel.IssueStatus = issueDto.status;
        issueViewModel.IssueType = issueDto.type;
        issueViewModel.IssuePriority = issueDto.priority ?? IssuePriority.Uninitialized;
        issueViewModel.DueDate = issueDto.dueDate;
        issueViewModel.FirstViewpointId = issueDto.firstModelViewpointId;
        issueViewModel.IssueSets = (issueDto.OpenSets ?? new List<Common.Dtos.IssueSetSummaryDto>())
            .Select(i => new IssueSetViewModel(i.Id, i.Name) { CanBeDeselected = true })
            .ToList();

        issueViewModel.AllowedIssueStatuses = permissionService.GetAllowedIssueStatuses(issueDto).ToList();
        issueViewModel.CanEditCommonIssueData = permissionService.CanEditCommonIssueData(issueDto);
        issueViewModel.CanEditIssueStatus = permissionService.CanEditIssueStatus(issueDto);
        issueViewModel.CanEditAssignee = permissionService.CanAssignIssue(issueDto);
        issueViewModel.CanEditRelatedModels = permissionService.CanEditIssueRelatedModels(issueDto);
        issueViewModel.CanAddComment = issueDto.Permissions?.canComment == true;

        issueViewModel.BimClashMetadataViewModel = issueDto.BimClash == null
            ? null
            : new BimClashMetadataViewModel(new List<ClashTreeItemViewModel>(), viewer, errorHandingService);
        issueViewModel.ClashMetadataItems = issueDto.clashMetadata == null ? null : new List<HeaderedItemViewModel>();
    }

    /// <summary>
    /// A stack without a document number is shown by its name.
    /// </summary>
    public static IssueModelViewModel GetIssueModelViewModel(ModelStack modelStack)
    {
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
