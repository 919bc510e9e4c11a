/*
 * Runs PublishClashService against the test server for a clash whose issue already exists there,
 * then reads the issue back to check that the new title and status were stored.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Services;
using CalsaTo.Integrations.Mvvm.Tests;
using CalsaTo.Integrations.Navisworks.UI;
using CalsaTo.Integrations.Navisworks.UI.Clashes;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using CalsaTo.Integrations.Navisworks.UI.Services;
using Xunit;

namespace CalsaTo.Integrations.Navisworks.Tests
{
    public class PublishClashServiceTests
    {
        [Fact]
        public async Task AClashAlreadyInCalvarixUpdatesItsIssueOnTheServer()
        {
            // A using declaration, so the session and its server are disposed when the test method
            // ends.
            using var session = new ServerSession();
            var issue = await session.BimApi.GetIssue(ServerSession.ProjectId, ServerSession.Issue1, true, CancellationToken.None);
            // The fetched issue is attached as CalvarixIssue, and its description, original status
            // and type are copied over. Title, status and priority are the only values that differ
            // from the server's issue.
            var clash = new ClashSync
            {
                CalvarixIssue = issue,
                NavisworksClash = new ClashTestResultData { Id = ServerSession.Issue1 },
                CalvarixTitle = "Duct rerouted below beam C4",
                CalvarixDescription = issue.description,
                Status = IssueStatus.Solved,
                StatusOriginal = issue.status,
                Type = issue.type,
                Priority = IssuePriority.Low,
                Models = new List<ModelStack>(),
                CanEditCalvarixIssueCommonData = true,
                CanEditCalvarixIssueSubjectModels = true
            };
            var service = new PublishClashService(new IssueService(session.BimApi, session.Logger), session.ProjectData, session.Logger,
                new WorkloadService(), null, session.AppSettings, null, new NavisworksViewer(session.Logger, session.Analytics));

            // The progress callback ignores every report and the token is never cancelled; with
            // one clash sent, exactly one result is expected.
            var results = await service.PublishOrUpdateClashesAsync(new List<ClashSync> { clash }, new CancellableProgress(CancellationToken.None, _ => { }), false);

            Assert.True(Assert.Single(results).Success);
            var updated = await session.BimApi.GetIssue(ServerSession.ProjectId, ServerSession.Issue1, true, CancellationToken.None);
            Assert.Equal("Duct rerouted below beam C4", updated.title);
            Assert.Equal(IssueStatus.Solved, updated.status);
        }
    }
}
