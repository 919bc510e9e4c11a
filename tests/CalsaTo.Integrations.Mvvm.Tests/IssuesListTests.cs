/*
 * Exercises the paged issues collection against the test server seeded through ServerSession. Each
 * test builds a filter service, a data source and the collection with CreateList, then calls
 * LoadNextPageAsync and asserts which issue numbers arrive, in what order and when paging stops.
 * Changing the filter model, directly or through the filters panel's apply command, empties the
 * collection, so the next page starts over with only the matching issues. Other tests cover a page
 * that fails because no one is signed in, and the assignee filter's options before and after
 * "Assigned to me" is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm.Issues.Collections;
using CalsaTo.Integrations.Mvvm.Issues.Data;
using CalsaTo.Integrations.Mvvm.Issues.Filters;
using CalsaTo.Integrations.Mvvm.Issues.Services;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector;
using CalsaTo.Integrations.Mvvm.Services;
using Prism.Events;
using Prism.Regions;
using Xunit;

namespace CalsaTo.Integrations.Mvvm.Tests
{
    /// <summary>
    /// Job 1: the issues list pages in from the server, filters narrow it, a failed page is
    /// reported. (Seed project 1001 holds issues 1 to 4.)
    /// </summary>
    public class IssuesListTests
    {
        /// <summary>
        /// The same filter service instance goes to both the data source and the collection, and
        /// that sharing is what lets a filter change clear the list in the tests below. pageSize
        /// sets how many issues one LoadNextPageAsync call brings, as the first test's pages of 3
        /// and then 1 show.
        /// </summary>
        private static (IssuesInfiniteLoadingCollection Issues, IssuesListFilterService Filter) CreateList(ServerSession session, int pageSize)
        {
            var filter = new IssuesListFilterService();
            var dataSource = new IssuesDataSource(session.BimApi, session.Logger, session.Permissions, session.ProjectData, filter,
                session.Analytics, new ViewpointPreviewService(null), session.AppSettings, null, session.ErrorHandling);
            return (new IssuesInfiniteLoadingCollection(new EventAggregator(), filter, dataSource, pageSize), filter);
        }

        [Fact]
        public async Task PagesAreAddedInPlaceOfTheirPlaceholdersUntilTheLastPage()
        {
            using (var session = new ServerSession())
            {
                // With a page size of 3 and four seeded issues, the first page holds the three
                // highest numbers, newest first, and the second page brings the remaining one and
                // ends paging.
                var (issues, _) = CreateList(session, 3);

                await issues.LoadNextPageAsync(CancellationToken.None);
                Assert.Equal(new[] { "4", "3", "2" }, issues.Select(i => i.IssueNumber));
                Assert.True(issues.CanLoadMoreItems);

                await issues.LoadNextPageAsync(CancellationToken.None);
                Assert.Equal(new[] { "4", "3", "2", "1" }, issues.Select(i => i.IssueNumber));
                Assert.False(issues.CanLoadMoreItems);
                // issues[3] is issue 1, the last one loaded; checking its fields shows the second
                // page carries full issue data and not just numbers.
                Assert.Equal("Duct clashes with beam at grid C4", issues[3].Title);
                Assert.Equal(ServerSession.Lena, issues[3].AssigneeId);
            }
        }

        [Fact]
        public async Task AFilterEmptiesTheListAndTheNextPageHoldsOnlyMatchingIssues()
        {
            using (var session = new ServerSession())
            {
                // A page size of 20 takes all four seeded issues in one call.
                var (issues, filter) = CreateList(session, 20);
                await issues.LoadNextPageAsync(CancellationToken.None);
                Assert.Equal(4, issues.Count);

                // Only issue 1 meets every criterion at once. Setting the model clears the
                // collection synchronously, before any page is loaded, as the next assertion
                // checks.
                filter.SetFilterModelAndNotifyUpdate(new IssuesFilterModel
                {
                    AssigneeUserIds = new List<long?> { ServerSession.Lena, ServerSession.Anna },
                    Statuses = new List<string> { "Open", "InProgress" },
                    Priorities = new List<string> { "High", "Medium" },
                    Types = new List<string> { "Clash" },
                    IssueSetIds = new List<string> { ServerSession.CoordinationRound1.ToString() }
                });
                Assert.Empty(issues);

                await issues.LoadNextPageAsync(CancellationToken.None);
                Assert.Equal(new[] { "1" }, issues.Select(i => i.IssueNumber));
            }
        }

        [Fact]
        public async Task NotInASetAndNoPriorityChosenInTheFiltersPanelNarrowTheList()
        {
            using (var session = new ServerSession())
            {
                var (issues, filter) = CreateList(session, 20);
                var filters = new IssueFiltersViewModel(new DataRefreshingService(), new EventAggregator(), session.Logger, filter,
                    new AssigneeFilterViewModel(session.BimApi, session.Analytics, session.Logger, session.AppSettings, session.ProjectData),
                    new IssueStatusFilterViewModel(session.Analytics, session.Logger), new IssuePriorityFilterViewModel(session.Analytics, session.Logger),
                    new IssueTypeFilterViewModel(session.Analytics, session.Logger),
                    new IssueSetFilterViewModel(session.BimApi, session.Analytics, session.Logger, session.AppSettings));
                // Navigating to the panel starts loading its filter options. The loop polls
                // IsLoading every 100 ms for at most 100 rounds, about 10 seconds, and then goes
                // on even if loading has not finished.
                filters.OnNavigatedTo(new NavigationContext(new RegionNavigationService(new Region(), null), null));
                for (var i = 0; i < 100 && filters.IsLoading; i++)
                {
                    await Task.Delay(100);
                }

                // Choosing the "not in a set" item leaves issues 4 and 3, so issues 1 and 2 belong
                // to a set.
                filters.IssueSetFilterViewModel.SelectedItems.Add(filters.IssueSetFilterViewModel.NotInSetItem);
                filters.ApplyFiltersCommand.Execute();
                await issues.LoadNextPageAsync(CancellationToken.None);
                Assert.Equal(new[] { "4", "3" }, issues.Select(i => i.IssueNumber));

                var priorities = filters.IssuePriorityFilterViewModel;
                // The set choice is still selected, so the two filters combine: of issues 4 and 3,
                // only issue 4 has no priority.
                priorities.SelectedItems.Add(priorities.Items.Single(p => p.IssuePriority == IssuePriority.NoPriority));
                filters.ApplyFiltersCommand.Execute();
                await issues.LoadNextPageAsync(CancellationToken.None);
                Assert.Equal(new[] { "4" }, issues.Select(i => i.IssueNumber));
            }
        }

        [Fact]
        public async Task AFailedPageIsReportedAndEndsTheLoading()
        {
            // signIn false leaves the session without a user, so the first page request fails with
            // the server's authorization error.
            using (var session = new ServerSession(signIn: false))
            {
                var (issues, _) = CreateList(session, 20);
                Exception error = null;
                var ended = false;
                // Both events are hooked before loading. The test expects the error to be reported
                // and AfterNextPageLoaded to fire anyway, with the loading flag cleared and no
                // page counted.
                issues.ErrorOccured += e => error = e;
                issues.AfterNextPageLoaded += () => ended = true;

                await issues.LoadNextPageAsync(CancellationToken.None);

                Assert.Equal("User not authorized.", error?.Message);
                Assert.True(ended);
                Assert.False(issues.IsLoadingItems);
                Assert.Equal(0, issues.CurrentPage);
            }
        }

        [Fact]
        public async Task AssigneeFilterOffersTheAssignedUsersAndKeepsAssignedToMeChosenAcrossRefreshes()
        {
            using (var session = new ServerSession())
            {
                var assignees = new AssigneeFilterViewModel(session.BimApi, session.Analytics, session.Logger, session.AppSettings, session.ProjectData);
                await assignees.Refresh(CancellationToken.None);

                Assert.Equal(new[] { "Assigned to me", "Not assigned", "Lena Vogt", "Anna Berger", "Marco Rossi" },
                    assignees.Items.Select(i => i.Item.DisplayName));
                // Anna's own entry and "assigned to me" are the same person, counted once.
                Assert.Equal(4, assignees.FiltersCount);

                // After "Assigned to me" is selected and the list is refreshed, Anna's own entry
                // is gone, since she is the signed-in user, and an "All" item is appended.
                // FiltersCount then drops to 1.
                assignees.SelectedItems.Add(assignees.AssignedToMeItem);
                await assignees.Refresh(CancellationToken.None);

                Assert.Equal(new[] { "Not assigned", "Lena Vogt", "Marco Rossi", "All" }, assignees.Items.Select(i => i.Item.DisplayName));
                Assert.Equal(1, assignees.FiltersCount);
            }
        }
    }
}
