/*
 * Data-transfer shapes for issues, issue sets, comments, viewpoints, activity history, paging and
 * access entries exchanged with the issue service. Most types are plain auto-properties whose
 * names follow the payload fields, so renaming one changes the data it carries. The few with logic
 * are these: ActivityPayload converts its values when they are set, IssueSetDto derives Value and
 * DisplayName, PagedIssueDto chooses between a legacy page layout and a v2 page layout, and the
 * legacy containers create their collections on first read.
 */
using System;
using System.Collections.Generic;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.BimClash;
using CalsaTo.Integrations.Common.Dtos.Clashes;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.Extensions;


namespace CalsaTo.Integrations.Common
{
    public class ActivityResource
    {
        public IssueActorDto? CreatedBy { get; set; }

        public DateTime? CreatedOn { get; set; }

        public Guid Id { get; set; }

        public Guid IssueId { get; set; }

        public ActivityPayload Payload { get; set; }

        public long ProjectId { get; set; }

        public ActivityType Type { get; set; }

        public UserAgent UserAgent { get; set; }
    }
    /// <summary>
    /// Before and After pass through JsonConversionExtensions.ToCollections on every assignment.
    /// The getter therefore returns the converted object, not the instance that was assigned.
    /// </summary>
    public class ActivityPayload
    {
        private object _before;
        private object _after;
        public object? Before
        {
            get => _before;
            set
            {
                _before = JsonConversionExtensions.ToCollections(value);
            }
        }

        public object? After
        {
            get { return _after; }
            set
            {
                _after = JsonConversionExtensions.ToCollections(value);
            }
        }
    }

    /// <summary>
    /// The nullable members can be left unset, but Type and Status are non-nullable and always
    /// carry a value, which is the enum default if never assigned.
    /// </summary>
    public class UpdateIssueDto
    {
        public string? Title { get; set; }
        public string? Description { get; set; }
        public string? DueDate { get; set; }
        public IssueType Type { get; set; }
        public IssueStatus Status { get; set; }
        public long? AssigneeId { get; set; }
        public List<Guid>? IssueSetIds { get; set; }

        public IssuePriority? Priority { get; set; }
    }

    /// <summary>
    /// Issues are listed as AddIssueSetIssueDto wrappers, not raw Guids, and the dates are plain
    /// strings, not DateTime.
    /// </summary>
    public class AddIssueSetDto
    {
        public string? Name { get; set; }

        public AddIssueSetIssueDto[] IssueIds { get; set; }

        public AddIssueSetMemberDto[] Members { get; set; }

        public string startDate { get; set; }
        public string endDate { get; set; }
    }

    public class AddIssueSetMemberDto
    {
        public IssueSetMemberRole Role { get; set; }

        public long UserId { get; set; }
    }

    public class AddIssueSetIssueDto
    {
        public Guid issueId { get; set; }
    }

    public class AddViewpointDto
    {
        public ViewpointDto viewpoint { get; set; }
    }

    public class IssueSetCommentDto
    {
        public string comment { get; set; }
    }

    public class IssueSetPermissionDto
    {
        public bool canEdit { get; set; }
        public bool canAddIssues { get; set; }
        public bool canRemoveIssues { get; set; }
        public bool canClose { get; set; }
        public bool canArchive { get; set; }
    }

    public class IssueSetDto
    {
        public Guid Id { get; set; }
        public string? Name { get; set; }
        public IssueSetStatus Status { get; set; }
        public List<Guid> IssueIds { get; set; }
        public List<IssueSetCommentDto> Comments { get; set; }

        public List<UserDetailsDto> Owners { get; set; }
        public List<UserDetailsDto> Viewers { get; set; }
        public List<UserDetailsDto> Contributors { get; set; }

        public IssueSetPermissionDto Permission { get; set; }

        /// <summary>
        /// An unset Id (Guid.Empty) gives null. Any other Id gives its standard hyphenated text,
        /// for example "3f2504e0-4f89-11d3-9a0c-0305e82c3301".
        /// </summary>
        public string? Value=>
            !Id.Equals(Guid.Empty) ? Id.ToString() : null;

        /// <summary>
        /// DisplayName mirrors Name, so it is null whenever Name is null.
        /// </summary>
        public string DisplayName => Name;
    }

    public class IssueDto
    {
        public Guid id { get; set; }
        public string title { get; set; }
        public List<UserDetailsDto> owners { get; set; }
        public UserDetailsDto assignee { get; set; }
        public IssueStatus status { get; set; }
        public bool? archived { get; set; }
        public string description { get; set; }
        public DateTime? dueDate { get; set; }
        public IssueType type { get; set; }
        public string issueNumber { get; set; }
        public List<IssueSetSummaryDto> OpenSets { get; set; }
        public IssuePermissionsDto Permissions { get; set; }
        public string firstModelViewpointId { get; set; }
        public IssueActorDto createdBy { get; set; }
        public DateTime? createdOn { get; set; }
        public IssueActorDto lastModifiedBy { get; set; }
        public DateTime? lastModifiedOn { get; set; }
        public ClashMetadata? clashMetadata { get; set; }
        public BimClashDto BimClash { get; set; }
        public IssuePriority? priority { get; set; }
    }

    public class FilterOptionsDto
    {
        public IEnumerable<long?>? assignedUserIds { get; set; }
    }

    /// <summary>
    /// Filters are sent as strings and lists of strings, so enum filters must be converted to text
    /// by the caller. page and pageSize default to 0 when not set.
    /// </summary>
    public class PagedIssuesQuery
    {
        public int page { get; set; }
        public int pageSize { get; set; }
        public List<string>? statuses { get; set; }
        public List<string>? priorities { get; set; }
        public List<string>? types { get; set; }
        public List<string>? issueSetIds { get; set; }
        public List<long?>? assigneeUserIds { get; set; }
        public bool ownedByMe { get; set; }
        public string overdueByDate { get; set; }
        public string searchQuery { get; set; }
    }

    public class PageMetaData
    {
        public int number { get; set; }
        public int size { get; set; }
        public int totalElements { get; set; }
        public int totalPages { get; set; }
    }


    /// <summary>
    /// The layout is detected from the page field. A legacy response fills page and embedded, while
    /// a v2 response fills metadata and content. For example, when page is non-null, Issues returns
    /// embedded.issueResourceList. When page is null, Issues returns content, which is null if the
    /// response carried none.
    /// </summary>
    public class PagedIssueDto
    {
        private bool IsLegacy => page != null;

        // API v2
        public PageMetaData PageMetaData => IsLegacy ? page : metadata;
        public List<IssueDto> Issues => IsLegacy ? embedded.issueResourceList : content;

        // Legacy format
        private IssueResourceListContainer _issueResourceListContainer;
        public IssueResourceListContainer embedded
        {
            // The container is created on first read, so the legacy path of Issues never
            // dereferences null.
            get { return _issueResourceListContainer ??= new IssueResourceListContainer(); }
            set { _issueResourceListContainer = value; }
        }
        public PageMetaData page { get; set; }

        // API v2 format
        public List<IssueDto> content { get; set; }
        public PageMetaData metadata { get; set; }
    }


    public class IssueResourceListContainer
    {
        private List<IssueDto> _issueResourceList;
        public List<IssueDto> issueResourceList
        {
            // The list is created on first read, so a legacy page with no issues gives an empty
            // list, not null.
            get { return _issueResourceList ??= new List<IssueDto>(); }
            set { _issueResourceList = value; }
        }
    }

    public class CommentDto
    {
        public Guid Id { get; set; }

        public string Text { get; set; }

        public DateTime CreatedOn { get; set; }

        public IssueActorDto? CreatedBy { get; set; }
    }

    public class IssueTargetDto
    {
        public Guid? issueTargetId { get; set; }
        public string? type { get; set; }
        public string? modelStackId { get; set; }
        public string? modelRevisionId { get; set; }
        public string? trackingId { get; set; }
        public string? versionNumber { get; set; }
    }

    public class UserIdDto
    {
        public UserIdDto()
        { }
        /// <summary>
        /// Stores the id as decimal text, for example 42 becomes "42".
        /// </summary>
        public UserIdDto(long assigneeUserId)
        {
            userId = assigneeUserId.ToString() ?? "";
        }

        public string userId { get; set; }
    }

    public class ViewSpecifier
    {
        public string view { get; set; }
        public List<ModelRevisionSpecifier> models { get; set; }
    }

    public class ModelRevisionSpecifier
    {
        public string modelStackId { get; set; }
        public string modelRevisionId { get; set; }
    }

    public class AddCommentDto
    {
        public string comment { get; set; }
    }

    public class UserDetailsDto
    {
        public long userId { get; set; }

        public long organizationId { get; set; }
    }

    /// <summary>
    /// Identifies who performed an action. externalUserId is null unless the actor has an external
    /// id.
    /// </summary>
    public class IssueActorDto
    {
        public IssueActorType issueActorType { get; set; }

        public long calvarixOrganizationId { get; set; }

        public long calvarixUserId { get; set; }

        public long? externalUserId { get; set; }
    }



    public class ViewpointDto
    {
        public Guid? id { get; set; }
        public string? type { get; set; }
        public string? viewpointId { get; set; }
    }

    /// <summary>
    /// Pairs a user with an access level, and SharedUser can be built directly from it.
    /// </summary>
    public class AccessControlEntry
    {
        public UserInfo userInfo { get; set; }
        public AccessLevel accessLevel { get; set; }
    }
}
