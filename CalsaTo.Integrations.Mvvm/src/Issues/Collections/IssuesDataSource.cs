/*
 * Loads pages of issues for the selected project from the BIM API service and maps each IssueDto
 * to an IssueViewModel, feeding the infinite-loading issues collection. The latest filter pushed
 * by IIssuesListFilterService is cached in _issuesFilterModel and copied into every query. One
 * path fetches a page by number. The other asks the server for the page that holds a given issue,
 * then also loads every earlier item in batches of up to 100, so the list runs without gaps from
 * the first issue. The public methods throw when the user is not authenticated. The private
 * loaders log errors and cancellations and return what they have.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.Queries;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Mvvm.Collections;
using CalsaTo.Integrations.Mvvm.Issues.Filters;
using CalsaTo.Integrations.Mvvm.Issues.Services;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using CalsaTo.Integrations.Mvvm.Services;

namespace CalsaTo.Integrations.Mvvm.Issues.Collections;

public class IssuesDataSource : IDataSource<IssueViewModel>
{
    /// <summary>
    /// Batch size for the requests that fill in issues before a target page.
    /// </summary>
    private const int MaxAllowedPageSize = 100;

    private readonly IApplicationLoggingService _logger;
    private readonly IBimApiService _bimApiService;
    private readonly IPermissionService _permissionService;
    private readonly IViewer _viewer;
    private readonly IIssuesListFilterService _issuesListFilterService;
    private readonly ViewpointPreviewService _viewpointPreviewService;
    private readonly Analytics _analytics;
    private readonly IAppSettings _appSettings;
    /// <summary>
    /// Stays null until the first FilterChanged. Until then, queries carry only paging and target
    /// fields.
    /// </summary>
    private IssuesFilterModel _issuesFilterModel;
    private readonly ICommonProjectDataService _commonProjectDataService;
    private readonly ErrorHandingService _errorHandingService;

    public IssuesDataSource(
        IBimApiService bimApiService,
        IApplicationLoggingService logger,
        IPermissionService permissionService,
        ICommonProjectDataService commonProjectDataService,
        IIssuesListFilterService issuesListFilterService,
        Analytics analytics,
        ViewpointPreviewService viewpointPreviewService,
        IAppSettings appSettings,
        IViewer viewer,
        ErrorHandingService errorHandingService)
    {
        _bimApiService             = bimApiService             ?? throw new ArgumentNullException(nameof(bimApiService));
        _logger                    = logger                    ?? throw new ArgumentNullException(nameof(logger));
        _permissionService         = permissionService         ?? throw new ArgumentNullException(nameof(permissionService));
        _commonProjectDataService  = commonProjectDataService  ?? throw new ArgumentNullException(nameof(commonProjectDataService));
        _analytics                 = analytics                 ?? throw new ArgumentNullException(nameof(analytics));
        _issuesListFilterService   = issuesListFilterService   ?? throw new ArgumentNullException(nameof(issuesListFilterService));
        _viewpointPreviewService   = viewpointPreviewService   ?? throw new ArgumentNullException(nameof(viewpointPreviewService));
        _appSettings               = appSettings               ?? throw new ArgumentNullException(nameof(appSettings));
        _viewer                    = viewer;
        _errorHandingService       = errorHandingService;
        // The filter cache is refreshed on every change, so each later query uses the newest
        // filter.
        _issuesListFilterService.FilterChanged += OnIssuesFilterUpdated;

    }

    private void OnIssuesFilterUpdated(IssuesFilterModel issuesFilterModel)
    {
        _issuesFilterModel = issuesFilterModel;
    }


    /// <summary>
    /// Cancellation and any API or mapping error are logged and swallowed. The caller then gets an
    /// empty list rather than an exception.
    /// </summary>
    private async Task<IList<IssueViewModel>> GetItemsAsync(PagedIssuesQuery pagedIssuesQuery, CancellationToken cancellationToken)
    {
        var issueViewModels = new List<IssueViewModel>();
        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            var pagedIssues = await _bimApiService.GetPageOfIssues(_appSettings.SelectedProjectId, pagedIssuesQuery, cancellationToken);
            MapIssueViewModelsFromIssueDto(pagedIssues.Issues, issueViewModels);
        }

        catch (OperationCanceledException)
        {
            _logger.LogVerbose($"LoadPageForTargetItemAsync cancelled.");
        }
        catch (Exception e)
        {
            _logger.LogError(e, e.ToString());
        }

        return issueViewModels;
    }

    /// <summary>
    /// Only the authentication check, or a failure while building the query, reaches the caller. It
    /// is logged and then rethrown, because the inner overload never throws.
    /// </summary>
    public async Task<IList<IssueViewModel>> GetItemsAsync(int pageNumber, int pageSize, CancellationToken cancellationToken)
    {
        try
        {
            if (!_bimApiService.UserHasAuthenticated)
            {
                throw new Exception("User not authorized.");
            }

            // The filter is read at call time, so a change mid-scroll affects only later pages.
            var pagedIssuesQuery = CreatePagedIssuesQuery(_issuesFilterModel, pageNumber, pageSize);

            return await GetItemsAsync(pagedIssuesQuery, cancellationToken);
        }
        catch (Exception e)
        {
            _logger.LogError(e);
            throw;
        }
    }

    /// <summary>
    /// More network efficient but repeated loading/removing of pages is possible
    /// </summary>
    private async Task<PagedItemsData<IssueViewModel>> GetItemsAsync(FilteredIssuePageQuery filteredIssuePageQuery, CancellationToken cancellationToken)
    {
        var issueViewModels = new  List<IssueViewModel>();
        var pageNumber      = 0;
        var totalPages      = 0;
        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            // The server decides which page contains TargetPageIssueId. Its metadata supplies that
            // page number and the total page count.
            var pagedIssues = await _bimApiService.GetPageOfIssues(_appSettings.SelectedProjectId, filteredIssuePageQuery, cancellationToken);
            pageNumber = pagedIssues.metadata.number;
            totalPages = pagedIssues.metadata.totalPages;
            var issues = new List<IssueDto>();
            // Treats metadata.number as 1-based. For example, page size 50 and target page 4 give
            // 150 earlier items to fetch, and page 1 gives 0, which skips the loop.
            var itemsToLoadCount = (pagedIssues.metadata.number - 1) * filteredIssuePageQuery.PageSize;
            // Tracing 150: batch page 1 takes all 100 because 150 is over 100, leaving 50. Batch
            // page 2 takes only its first 50, leaving -50, and the loop stops.
            for (int page = 1; itemsToLoadCount > 0 ; page++, itemsToLoadCount -= MaxAllowedPageSize)
            {
                var pagedIssuesQuery = CreatePagedIssuesQuery(_issuesFilterModel, page, MaxAllowedPageSize);
                var getItemsResult = await _bimApiService.GetPageOfIssues(_appSettings.SelectedProjectId, pagedIssuesQuery, cancellationToken);
                issues.AddRange(itemsToLoadCount > MaxAllowedPageSize 
                                    ? getItemsResult.Issues 
                                    : getItemsResult.Issues.Take(itemsToLoadCount));
            }

            // The target page goes last, so the items run in order from the first issue through
            // the end of the target page.
            issues.AddRange(pagedIssues.Issues);

            MapIssueViewModelsFromIssueDto(issues, issueViewModels);
        }
        catch (OperationCanceledException)
        {
            _logger.LogVerbose($"LoadPageForTargetItemAsync cancelled.");
        }
        catch (Exception e)
        {
            _logger.LogError(e, e.ToString());
        }

        // On cancel or error the item list is empty. PageNumber and TotalPages stay 0 only when
        // the first request failed.
        return new PagedItemsData<IssueViewModel>() { Items = issueViewModels, PageNumber = pageNumber, TotalPages = totalPages };
    }

    public async Task<PagedItemsData<IssueViewModel>> LoadPageForTargetItemAsync(Guid targetPageIssueId, int pageSize, CancellationToken cancellationToken)
    {
        try
        {
            if (!_bimApiService.UserHasAuthenticated)
            {
                throw new Exception("User not authorized.");
            }

            // Mirrors CreatePagedIssuesQuery field for field. A new filter field has to be copied
            // in both places.
            var filteredIssuePageQuery = new FilteredIssuePageQuery
            {
                TargetPageIssueId = targetPageIssueId,
                PageSize          = pageSize,
            };
            if (_issuesFilterModel != null)
            {
                filteredIssuePageQuery.AssigneeUserIds = _issuesFilterModel.AssigneeUserIds;
                filteredIssuePageQuery.OwnedByMe       = _issuesFilterModel.OwnedByMe;
                filteredIssuePageQuery.Priorities      = _issuesFilterModel.Priorities;
                filteredIssuePageQuery.Statuses        = _issuesFilterModel.Statuses;
                filteredIssuePageQuery.Types           = _issuesFilterModel.Types;
                filteredIssuePageQuery.IssueSetIds     = _issuesFilterModel.IssueSetIds;
                // OverdueOnly sends today's local date as yyyy-MM-dd. Otherwise no date is sent.
                filteredIssuePageQuery.OverdueByDate   = _issuesFilterModel.OverdueOnly ? DateTime.Now.Date.ToString("yyyy-MM-dd") : null;
                filteredIssuePageQuery.SearchQuery     = _issuesFilterModel.SearchQuery;
            }

            return await GetItemsAsync(filteredIssuePageQuery, cancellationToken);
        }
        catch (Exception e)
        {
            _logger.LogError(e);
            throw;
        }
    }

    /// <summary>
    /// Appends to the caller's list in DTO order. Each view model starts blank with IsDataLoading
    /// set, then the mapper fills it.
    /// </summary>
    private void MapIssueViewModelsFromIssueDto(List<IssueDto> issues, List<IssueViewModel> issueViewModels)
    {
        foreach (var issueDto in issues)
        {
            var issueViewModel = CreateBlankIssueViewModel();
            IssuesViewModelMapper.InitIssueViewModel(issueViewModel, issueDto,
                _permissionService, _commonProjectDataService,
                _viewer, _errorHandingService);
            issueViewModels.Add(issueViewModel);
        }
    }

    /// <summary>
    /// A null filter yields a query with only page and pageSize.
    /// </summary>
    private PagedIssuesQuery CreatePagedIssuesQuery(IssuesFilterModel issuesFilterModel, int page, int pageSize)
    {
        var pagedIssuesQuery = new PagedIssuesQuery
        {
            page     = page,
            pageSize = pageSize,
        };
        if (issuesFilterModel != null)
        {
            pagedIssuesQuery.assigneeUserIds = issuesFilterModel.AssigneeUserIds;
            pagedIssuesQuery.ownedByMe       = issuesFilterModel.OwnedByMe;
            pagedIssuesQuery.priorities      = issuesFilterModel.Priorities;
            pagedIssuesQuery.statuses        = issuesFilterModel.Statuses;
            pagedIssuesQuery.types           = issuesFilterModel.Types;
            pagedIssuesQuery.issueSetIds     = issuesFilterModel.IssueSetIds;
            pagedIssuesQuery.overdueByDate   = issuesFilterModel.OverdueOnly ? DateTime.Now.Date.ToString("yyyy-MM-dd") : null;
            pagedIssuesQuery.searchQuery     = issuesFilterModel.SearchQuery;
        }
        return pagedIssuesQuery;
    }

    private IssueViewModel CreateBlankIssueViewModel()
    {
        return new IssueViewModel(_analytics, _viewpointPreviewService)
               {
                   IsDataLoading = true
               };
    }

    /// <summary>
    /// Placeholders are unmapped view models flagged as loading, used to fill space until real
    /// items arrive. A count of 0 gives an empty array, and a negative count throws
    /// OverflowException.
    /// </summary>
    public IList<IssueViewModel> CreatePlaceholders(int count)
    {
        var placeholders = new IssueViewModel[count];
        for (int i = 0; i < placeholders.Length; i++)
        {
            placeholders[i] = new IssueViewModel(_analytics, _viewpointPreviewService)
                              {
                                  IsDataLoading = true
                              };
        }

        return placeholders;
    }
}
