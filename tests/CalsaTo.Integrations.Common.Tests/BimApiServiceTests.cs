using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Dtos.Queries;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using Newtonsoft.Json;
using RestSharp;
using Xunit;

namespace CalsaTo.Integrations.Common.Tests
{
    public class BimApiServiceTests
    {
        /// <summary>
        /// Ids of two issues the server holds in project Riverside; the tests look them up and
        /// compare results against them.
        /// </summary>
        private static readonly Guid DuctClash = Guid.Parse("9f2d1c3a-0b4e-4a5f-8c6d-1e2f3a4b5c01");
        private static readonly Guid FireDoor = Guid.Parse("9f2d1c3a-0b4e-4a5f-8c6d-1e2f3a4b5c02");
        private static readonly CancellationToken None = CancellationToken.None;

        [Fact]
        public async Task RibbonProjectsAndAssignableUsersInOrder()
        {
            using (var session = new CalvarixTestSession())
            {
                await session.SignIn(CalvarixTestSession.Anna);
                var projectData = new CommonProjectDataService(session.Api, session.Logger);

                var ribbonProjects = await session.Api.GetAllProjectsForRibbonProjectList(None);
                // Loads the project's users and permissions that GetAssignableUsersOrdered and
                // PermissionService read below.
                await projectData.LoadCommonProjectData(CalvarixTestSession.Riverside);

                // The ribbon list keeps the server's order, RSC then HBO, and only RSC is enabled
                // for model coordination.
                Assert.Equal(new[] { "RSC", "HBO" }, ribbonProjects.Select(p => p.ShortName));
                Assert.Equal(new[] { true, false }, ribbonProjects.Select(p => p.EnabledForModelCoordination));
                // The server lists Lena, Anna, Tom (a viewer) and Marco.
                Assert.Equal(new[] { "Anna", "Lena", "Marco" }, projectData.GetAssignableUsersOrdered().Select(u => u.userFirstName));
                Assert.True(new PermissionService(projectData).CanCreateIssueSet);
            }
        }

        [Fact]
        public async Task ViewerMayNotCreateIssues()
        {
            using (var session = new CalvarixTestSession())
            {
                // Tom is the viewer, so every create permission and every status change is
                // expected to be denied.
                await session.SignIn(CalvarixTestSession.Tom);
                var projectData = new CommonProjectDataService(session.Api, session.Logger);
                await projectData.LoadCommonProjectData(CalvarixTestSession.Riverside);
                var permissions = new PermissionService(projectData);

                Assert.False(permissions.CanCreateIssue);
                Assert.False(permissions.CanCreateIssueSet);
                // For a viewer the allowed statuses come back as an empty list rather than an
                // exception.
                Assert.Empty(permissions.GetAllowedIssueStatuses(await session.Api.GetIssue(CalvarixTestSession.Riverside, DuctClash, true, None)));
            }
        }

        [Fact]
        public async Task IssuesArePagedSearchedAndReadById()
        {
            using (var session = new CalvarixTestSession())
            {
                await session.SignIn(CalvarixTestSession.Anna);
                var api = session.Api;
                const long project = CalvarixTestSession.Riverside;

                // With PageSize 1 and two open issues, the page that holds DuctClash is page 2,
                // which the metadata's number reports.
                var openPage = await api.GetPageOfIssues(project,
                    new FilteredIssuePageQuery { TargetPageIssueId = DuctClash, PageSize = 1, Statuses = new List<string> { "Open" } }, None);
                // Searching for "door" matches FireDoor alone.
                var searched = await api.GetPageOfIssues(project, new PagedIssuesQuery { page = 1, pageSize = 10, searchQuery = "door" }, None);
                Assert.Equal(2, openPage.metadata.totalElements);
                Assert.Equal(2, openPage.metadata.number);
                Assert.Equal(new[] { DuctClash }, openPage.Issues.Select(i => i.id));
                Assert.Equal(new[] { FireDoor }, searched.Issues.Select(i => i.id));

                Assert.Equal("Duct clashes with beam at grid C4", (await api.GetIssue(project, DuctClash, true, None)).title);
                // An id the server does not know gives null instead of throwing.
                Assert.Null(await api.GetIssue(project, Guid.NewGuid(), false, None));
                // Issues come back in the order the ids were asked for, FireDoor first.
                Assert.Equal(new[] { FireDoor, DuctClash }, (await api.GetIssuesByIds(project, new List<Guid> { FireDoor, DuctClash }, None)).Select(i => i.id));
            }
        }

        [Fact]
        public async Task LegacyAndV2IssuePagesReadAlike()
        {
            using (var session = new CalvarixTestSession())
            {
                await session.SignIn(CalvarixTestSession.Anna);
                var query = JsonConvert.SerializeObject(new PagedIssuesQuery { page = 1, pageSize = 3 });
                var path = $"api/v1/projects/{CalvarixTestSession.Riverside}/issues/query";

                // Sent by hand with shape=legacy, bypassing GetPageOfIssues, so the legacy
                // response is deserialized straight into PagedIssueDto.
                var legacy = JsonConvert.DeserializeObject<PagedIssueDto>((await session.Api.RestClient.ExecuteAsync(
                    new RestRequest(path + "?shape=legacy", Method.Post).AddStringBody(query, ContentType.Json))).Content);
                var v2 = await session.Api.GetPageOfIssues(CalvarixTestSession.Riverside, new PagedIssuesQuery { page = 1, pageSize = 3 }, None);

                // Only the legacy shape fills page; PageMetaData still reports the same totals for
                // both shapes, as the checks below show.
                Assert.NotNull(legacy.page);
                Assert.Null(v2.page);
                Assert.Equal(v2.Issues.Select(i => i.id), legacy.Issues.Select(i => i.id));
                Assert.Equal(3, legacy.Issues.Count);
                // Three issues per page and two pages mean the project holds between four and six
                // issues.
                Assert.Equal(2, legacy.PageMetaData.totalPages);
                Assert.Equal(v2.PageMetaData.totalElements, legacy.PageMetaData.totalElements);
            }
        }

        [Fact]
        public async Task ModelRevisionIsUploadedWithProgressAndShared()
        {
            using (var session = new CalvarixTestSession())
            {
                await session.SignIn(CalvarixTestSession.Anna);
                // A unique temporary .ifc of 300000 bytes whose values cycle from 0 to 255.
                var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ifc");
                File.WriteAllBytes(file, Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray());
                var percentages = new List<int>();

                var stacks = await session.Api.ListModelStacks(CalvarixTestSession.Riverside, None);
                // The progress handler collects each reported percentage so the test can check
                // their order and last value.
                var revision = await session.Api.SubmitModelRevision(CalvarixTestSession.Riverside, "ms-rsc-arch", file, false, None,
                    (sender, e) => percentages.Add(e.Percentage));
                var shared = await session.Api.ShareModelRevisionWithUsers(CalvarixTestSession.Riverside, "ms-rsc-arch", revision.Id,
                    new List<long> { 102, 103 }, None);
                var after = await session.Api.ListModelStacks(CalvarixTestSession.Riverside, None);

                // Before the upload the stack points at revision 2; the upload becomes version 3
                // and the stack's current revision.
                Assert.Equal("rev-rsc-arch-2", stacks.Single(s => s.id == "ms-rsc-arch").currentRevision);
                Assert.Equal(300000, revision.Size);
                Assert.Equal(3, revision.VersionNumber);
                Assert.Equal(100, percentages.Last());
                // Progress never goes backwards: the sorted list equals the list as reported.
                Assert.Equal(percentages.OrderBy(p => p), percentages);
                // Anna (101) stays first in the access list, followed by the two users the
                // revision is shared with; the last entry is an editor.
                Assert.Equal(new long[] { 101, 102, 103 }, shared.AccessControlList.Select(e => e.userInfo.userId));
                Assert.Equal(AccessLevel.EDITOR, shared.AccessControlList.Last().accessLevel);
                Assert.Equal(revision.Id, after.Single(s => s.id == "ms-rsc-arch").currentRevision);
            }
        }

        [Fact]
        public async Task UpdateAvailabilityFollowsTheDescriptorVersions()
        {
            using (var session = new CalvarixTestSession())
            {
                var updates = new PluginUpdateService(session.AppSettings, session.Logger);
                var descriptor = session.Server.PluginUpdate;
                var plugin = updates.PluginVersion;

                // Writes the versions straight into the server's descriptor, then downloads it
                // again, because GetUpdateAvailability judges only the last downloaded copy.
                async Task<UpdateAvailability> Check(string latest, string minimum, string critical, DateTime? deadline = null)
                {
                    (descriptor.latestVersion, descriptor.minimumVersion, descriptor.criticalVersion) = (latest, minimum, critical);
                    descriptor.updateDeadline = deadline;
                    await updates.DownloadInstallerDescriptor();
                    return updates.GetUpdateAvailability();
                }

                var newer = new Version(plugin.Major, plugin.Minor + 1).ToString();
                var older = new Version(plugin.Major, plugin.Minor).ToString();
                Assert.Equal(UpdateAvailability.NoUpdate, await Check(older, older, older));
                Assert.Equal(UpdateAvailability.UpdateAvailable, await Check(newer, older, older));
                // A newer minimum version makes the update mandatory while the deadline is still
                // ahead, and reports the deadline reached once it has passed.
                Assert.Equal(UpdateAvailability.MandatoryUpdate, await Check(newer, newer, older, DateTime.UtcNow.AddDays(1)));
                Assert.Equal(UpdateAvailability.UpdateDeadlineReached, await Check(newer, newer, older, DateTime.UtcNow.AddDays(-1)));
                Assert.Equal(UpdateAvailability.CriticalUpdate, await Check(newer, newer, newer));
            }
        }
    }
}
