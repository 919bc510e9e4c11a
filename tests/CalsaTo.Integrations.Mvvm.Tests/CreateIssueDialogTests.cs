/*
 * Each test points XDG_DATA_HOME at a new temporary folder, and Dispose restores it. xUnit makes
 * one instance per test, so anything stored under that location starts empty. The first test
 * drives the concrete create-issue view model with a stub viewer and reads back the issue, its
 * subjects and its thumbnails. The second uses a derived dialog with a stored model mapping, then
 * checks the offered choices and the model filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.Geometry;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using CalsaTo.Integrations.Mvvm.ViewModels;
using Prism.Services.Dialogs;
using Xunit;

namespace CalsaTo.Integrations.Mvvm.Tests
{
    /// <summary>
    /// Job 4: what the create-issue dialogs share (choices, pickers and models read from the
    /// server), an issue created from it with a viewpoint, and that viewpoint read back.
    /// </summary>
    public class CreateIssueDialogTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can restore the variable; null if it was unset.
        /// </summary>
        private readonly string _previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public CreateIssueDialogTests()
        {
            // The "N" format gives 32 hex digits without hyphens, making a unique folder name.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N")));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previousDataHome);
        }

        /// <summary>
        /// A dialog of the kind the hosts derive from the shared base.
        /// </summary>
        private sealed class CreateIssueDialog : CreateIssueBaseDialogViewModel
        {
            public CreateIssueDialog(ServerSession session, IModelsAssociationService modelsAssociationService)
                : base("New issue", session.Logger, session.BimApi, session.AppSettings, session.ProjectData, session.Host,
                    modelsAssociationService, session.ErrorHandling, session.Analytics)
            {
            }

            /// <summary>
            /// Exposes the protected initialization so the test can await it directly.
            /// </summary>
            public Task Initialize() => InitializeValues(CancellationToken.None);
        }

        /// <summary>
        /// The host's 3D view, showing one viewpoint.
        /// </summary>
        private sealed class Viewer(BimViewpoint currentView) : IViewer
        {
            /// <summary>
            /// Returns the same viewpoint whatever flags are passed.
            /// </summary>
            public BimViewpoint GetViewpoint(bool includeSectionPlanes, bool includeMarkups, bool includeFilterVisibility) => currentView;
            public bool IsModelLoaded() => true;
            /// <summary>
            /// The members the tests do not expect to be called throw, so any such call fails the
            /// test.
            /// </summary>
            public void ApplyViewpoint(BimViewpoint viewpoint) => throw new NotSupportedException();
            public void PointCameraOnSpheres(List<Sphere> spheres) => throw new NotSupportedException();
            public void SaveCurrentViewpoint() => throw new NotSupportedException();
            public void RestoreSavedViewpoint() => throw new NotSupportedException();
            public void RestoreViewpointFromSavedViewpoint(SavedViewpoint savedViewpoint) => throw new NotSupportedException();
        }

        [Fact]
        public async Task TheNewIssueDialogCreatesOneIssueWithTheCurrentView()
        {
            using (var session = new ServerSession())
            {
                var issueService = new IssueService(session.BimApi, session.Logger);
                var createdIds = new List<Guid>();
                // Collects the ids of issues created through the service.
                issueService.IssuesAdded += createdIds.Add;
                // The screenshot carries a name so the viewpoint can be recognized when it is read
                // back.
                var currentView = new BimViewpoint { ViewDetails = new ViewDetails { Screenshot = new ViewpointScreenshot { Screenshot = new byte[] { 1, 2, 3 }, Name = "Stair B" } } };
                // No models association service is passed to this dialog.
                var dialog = new CreateIssueViewModel(session.Logger, session.BimApi, session.AppSettings, session.ProjectData, session.Host,
                    null, session.ErrorHandling, session.Analytics, new Viewer(currentView), issueService);
                var loaded = new TaskCompletionSource<bool>();
                dialog.PropertyChanged += (_, e) =>
                {
                    // Loading is done when IsLoading changes to false.
                    if (e.PropertyName == nameof(dialog.IsLoading) && !dialog.IsLoading) loaded.TrySetResult(true);
                };
                var closed = new TaskCompletionSource<IDialogResult>();
                dialog.RequestClose += result => closed.TrySetResult(result);

                dialog.OnDialogOpened(new DialogParameters());
                // If the delay wins, Assert.Same fails instead of the test hanging.
                Assert.Same(loaded.Task, await Task.WhenAny(loaded.Task, Task.Delay(10000)));
                dialog.IssueTitle = "Handrail too low";
                // Exactly one model is selected as the issue's subject.
                dialog.Models.Single(m => m.DocumentNumberOrName == "RSC-STR-M3-001").IsSelected = true;
                dialog.CreateCommand.Execute();
                Assert.Same(closed.Task, await Task.WhenAny(closed.Task, Task.Delay(10000)));

                Assert.Equal(ButtonResult.OK, closed.Task.Result.Result);
                var issue = await session.BimApi.GetIssue(ServerSession.ProjectId, createdIds.Single(), true, CancellationToken.None);
                // Without other choices the issue is an open punch-list issue with no priority.
                Assert.Equal(("Handrail too low", IssueType.Punchlist, IssueStatus.Open), (issue.title, issue.type, issue.status));
                Assert.Null(issue.priority);
                // The selected model is stored as the issue's only subject, by its model stack id.
                Assert.Equal(new[] { "ms-rsc-str" },
                    (await session.BimApi.GetSubjects(ServerSession.ProjectId, issue.id, CancellationToken.None)).Select(s => s.modelStackId));
                // Thumbnails are read as the issues list reads them; an issue without a viewpoint has none.
                var thumbnails = new List<(BimViewpoint, SnapshotStatus)>();
                // Passing a null id next to the real one shows how an issue without a viewpoint is
                // reported.
                await new ViewpointService(session.BimApi, session.Logger).DownloadViewpoints(new[] { issue.firstModelViewpointId, null },
                    ServerSession.ProjectId, (id, viewpoint, status) => thumbnails.Add((viewpoint, status)), CancellationToken.None);
                Assert.Equal(("Stair B", SnapshotStatus.Loaded), (thumbnails[0].Item1.ViewDetails.Screenshot.Name, thumbnails[0].Item2));
                // The null id yields NotAvailable.
                Assert.Equal(SnapshotStatus.NotAvailable, thumbnails[1].Item2);
            }
        }

        [Fact]
        public async Task TheDialogOffersTheProjectsChoicesWithTheAssociatedModelSelected()
        {
            using (var session = new ServerSession(hostApplication: HostApplication.Navisworks))
            {
                var host = new ModelsAssociationTests.HostModels(session.BimApi);
                var storage = new ModelsMappingStorage(session.Host);
                // The first model open in the host is mapped to the architecture model stack.
                var architecture = host.GetModels(false)[0].Guid;
                await storage.Save(session.BimApi.ResourceServerUri, new MappingState(ServerSession.ProjectId,
                    new List<MappingEntry> { new MappingEntry("ms-rsc-arch", architecture, MappingStatus.Mapped) }));
                var dialog = new CreateIssueDialog(session, new ModelsAssociationService(storage, host, session.BimApi));

                // Reads issue sets, users and models from the server before any assertion.
                await dialog.Initialize();

                Assert.Equal(IssueType.Punchlist, dialog.IssueType);
                Assert.Equal(new[] { "Coordination round 1" }, dialog.IssueSetSelectorViewModel.Items.Select(s => s.Name));
                // Two fixed entries come first, followed by the project's users.
                Assert.Equal(new[] { "Assign to me", "No assignee", "Lena Vogt", "Anna Berger", "Marco Rossi" },
                    dialog.IssueAssigneeSelectorViewModel.Items.Select(u => u.Item.DisplayName));
                // No assignee is chosen until the user picks one.
                Assert.Null(dialog.IssueAssigneeSelectorViewModel.AssigneeId);
                // The model associated with an open model comes first, selected.
                Assert.Equal(new[] { "RSC-ARC-M3-001:True", "RSC-STR-M3-001:False" }, dialog.Models.Select(m => $"{m.DocumentNumberOrName}:{m.IsSelected}"));
                // Only one of the two models is selected, so "all" is false.
                Assert.False(dialog.IsAllModelsSelected);
                dialog.FilterText = "STR";
                // The filter matches part of the name, so only the structural model remains
                // listed.
                Assert.Equal(new[] { "RSC-STR-M3-001" }, dialog.Models.Select(m => m.DocumentNumberOrName));
                dialog.IsAllModelsSelected = true;
                dialog.FilterText = null;
                // Selecting all while filtered and then clearing the filter leaves
                // IsAllModelsSelected true.
                Assert.True(dialog.IsAllModelsSelected);

            }
        }
    }
}
