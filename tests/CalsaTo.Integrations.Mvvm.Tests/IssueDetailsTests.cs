/*
 * Drives the issue details screen against a ServerSession. The nested Details helper connects a
 * display-mode controller, the details panel, and the models and comments panels to the session's
 * API. Its constructor reads the first page of issues once, so any issue a test needs must be
 * created before Details is built. Tests follow a fixed order: ShowIssue, then
 * SwitchToDisplayMode(Edit) to get EditModeIssueViewModel, then UpdateIssue. Results are then read
 * back with BimApi.GetIssue and compared with both the server copy and the shown IssueViewModel.
 * Setting session.AppSettings.SelectedProjectId to 9999 makes the server refuse a call, and each
 * test restores it before the next step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.Clashes;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Mvvm.Issues;
using CalsaTo.Integrations.Mvvm.Issues.Collections;
using CalsaTo.Integrations.Mvvm.Issues.Services;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.EventLog;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.ItemsSelector;
using CalsaTo.Integrations.Mvvm.Prism.Regions;
using CalsaTo.Integrations.Mvvm.Services;
using Prism.Regions;
using Xunit;

namespace CalsaTo.Integrations.Mvvm.Tests
{
    /// <summary>
    /// Job 2: an issue shown in its details, models and comments panels, edited and saved, its
    /// comments, and its event log.
    /// </summary>
    public class IssueDetailsTests
    {
        /// <summary>
        /// One Details is built per test from that test's session. It holds the controller, its
        /// panels and the issue list that every assertion reads.
        /// </summary>
        private sealed class Details
        {
            public Details(ServerSession session)
            {
                // The controller is given the ContentRegion as its RegionManager. Every view it
                // adds to the "IssueDetailsContent" region therefore shows up, by name, in
                // Content.Views. Content is set by its property initializer, which runs before
                // this constructor body, so it is not null here.
                Controller = new IssueDetailsDisplayModeController(session.BimApi, session.AppSettings, session.Logger, session.Analytics,
                    session.Permissions, session.ProjectData, null, session.ErrorHandling) { RegionManager = Content };
                // The panel gets a NoViewer, so any attempt to apply a viewpoint throws
                // NotSupportedException and fails the test. It is not added to the controller
                // here; ShowWithDetailsPanel adds it only after an issue is shown.
                Panel = new IssueDetailsViewModel(new NoViewer(), session.Analytics, session.Logger,
                    new IssueSetSelectorViewModel(session.BimApi, session.Logger, session.AppSettings),
                    new IssueAssigneeSelectorViewModel(session.BimApi, session.Logger, session.AppSettings, session.ProjectData),
                    session.BimApi, session.AppSettings, new EventLogTextBuilder(session.ProjectData));
                Models = new IssueModelsViewModel(session.BimApi, session.Analytics, session.Logger, session.AppSettings);
                Comments = new IssueCommentsViewModel(session.BimApi, session.Analytics, session.Logger, session.AppSettings, session.ProjectData);
                // Models and Comments are registered before any issue is shown. A later ShowIssue
                // therefore fills them, and the tests read SelectedModels and Comments right after
                // it.
                Controller.AddPanel(Models);
                Controller.AddPanel(Comments);
                // The data source is built only to read the issue list. It gets the same API,
                // project data and settings as the panels, so both see the same server state.
                var dataSource = new IssuesDataSource(session.BimApi, session.Logger, session.Permissions, session.ProjectData,
                    new IssuesListFilterService(), session.Analytics, new ViewpointPreviewService(null), session.AppSettings, null,
                    session.ErrorHandling);
                // Page 1 with 20 items, read synchronously in the constructor.
                // GetAwaiter().GetResult() rethrows the original exception rather than an
                // AggregateException. Issues created later are not in this list.
                Issues = dataSource.GetItemsAsync(1, 20, CancellationToken.None).GetAwaiter().GetResult();
            }

            public IssueDetailsDisplayModeController Controller { get; }
            public ContentRegion Content { get; } = new ContentRegion();
            public IssueDetailsViewModel Panel { get; }
            public IssueModelsViewModel Models { get; }
            public IssueCommentsViewModel Comments { get; }
            public IList<IssueViewModel> Issues { get; }

            /// <summary>
            /// Single throws unless exactly one loaded issue has the number. Issue("5") works only
            /// because those tests create a fifth issue before constructing Details.
            /// </summary>
            public IssueViewModel Issue(string number) => Issues.Single(i => i.IssueNumber == number);

            /// <summary>
            /// Shows the issue, then adds the details panel: the first viewpoint the panel applies on
            /// arrival is a WPF ViewpointViewModel, which Mono cannot load.
            /// </summary>
            public async Task ShowWithDetailsPanel(IssueViewModel issue)
            {
                await Controller.ShowIssue(issue, false, CancellationToken.None);
                Controller.AddPanel(Panel);
            }
        }

        /// <summary>
        /// The details panel's content region: the names of the views added to it.
        /// </summary>
        private sealed class ContentRegion : IControllerRegionManager
        {
            /// <summary>
            /// The collection holds the single region the controller uses, named
            /// "IssueDetailsContent".
            /// </summary>
            public IRegionCollection Regions { get; } = new RegionCollection(null, null) { new Region { Name = "IssueDetailsContent" } };
            public IEnumerable<object> Views => Regions["IssueDetailsContent"].Views;
            /// <summary>
            /// The target name is added as both the view and its name, so Views holds strings. When
            /// Add returns null, the manager itself is returned.
            /// </summary>
            public IRegionManager AddToRegion(string regionName, string targetName) => Regions[regionName].Add(targetName, targetName) ?? this;
            /// <summary>
            /// The remaining members throw, so any use of navigation, pane titles or named adds
            /// fails the test.
            /// </summary>
            public void RequestNavigate(string regionName, string source, NavigationParameters parameters = null) => throw new NotSupportedException();
            public void SetDockPaneTitle(string title) => throw new NotSupportedException();
            public IRegionManager AddToRegionWithName(string regionName, string targetName) => throw new NotSupportedException();
        }

        /// <summary>
        /// Stands in for the viewer. Viewpoint application is not expected in these tests.
        /// </summary>
        private sealed class NoViewer : IViewerService
        {
            public void ApplyViewpoint(BimViewpoint view) => throw new NotSupportedException();
        }

        /// <summary>
        /// Edits every field, the issue sets and the related models, saves, and checks the server
        /// copy, the shown issue and the models panel.
        /// </summary>
        [Fact]
        public async Task EditedFieldsSetsAndModelsAreSavedAndShownAgain()
        {
            using (var session = new ServerSession())
            {
                var details = new Details(session);
                var issue = details.Issue("1");
                // Before editing, issue 1 has two related models and is assigned to Lena Vogt.
                await details.Controller.ShowIssue(issue, false, CancellationToken.None);
                Assert.Equal(new[] { "RSC-ARC-M3-001", "RSC-STR-M3-001" }, details.Models.SelectedModels.Select(m => m.DocumentNumber));
                Assert.Equal("Lena Vogt", issue.AssigneeName);

                // A stack list the server does not send fails the reload; the edit below still has the stacks read before.
                session.AppSettings.SelectedProjectId = 9999;
                // With an unknown project id the models reload must throw. The id is restored
                // before editing, so the edit relies on the stack list read during ShowIssue.
                await Assert.ThrowsAnyAsync<Exception>(() => details.Models.Refresh(CancellationToken.None));
                session.AppSettings.SelectedProjectId = ServerSession.ProjectId;

                // Switching to Edit creates the EditModeIssueViewModel read on the next line.
                await details.Controller.SwitchToDisplayMode(IssueDisplayMode.Edit, false);
                var edit = details.Controller.EditModeIssueViewModel;
                edit.Title = "Duct rerouted above beam";
                edit.IssueStatus = IssueStatus.InProgress;
                edit.IssueType = IssueType.Design;
                edit.IssuePriority = IssuePriority.Critical;
                // Midnight UTC on 2024-06-01. The check below converts the saved date back to UTC
                // and compares only the date part.
                edit.DueDate = new DateTime(2024, 6, 1, 0, 0, 0, DateTimeKind.Utc);
                edit.AssigneeId = ServerSession.Marco;
                // Clearing the sets should save an empty set list; the later assertion treats a
                // null OpenSets as empty.
                edit.IssueSets.Clear();
                // The search hides the architecture model; it stays selected all the same.
                details.Models.SearchCommand.Execute("str");
                // After the "str" search, SelectedModels must yield exactly one model for Single
                // to pass. Toggling that model deselects the structural model, so only
                // "ms-rsc-arch" / RSC-ARC-M3-001 remain.
                details.Models.ToggleModelSelectionCommand.Execute(details.Models.SelectedModels.Single());
                Assert.True(edit.HasChanges);

                // Blocks for up to 30 seconds instead of awaiting. Wait returns false, and the
                // assertion fails, if the save has not finished by then.
                Assert.True(edit.UpdateIssue().Wait(TimeSpan.FromSeconds(30)));

                // A successful save returns the controller to View mode.
                Assert.Equal(IssueDisplayMode.View, details.Controller.DisplayMode);
                var saved = await session.BimApi.GetIssue(ServerSession.ProjectId, issue.IssueId, true, CancellationToken.None);
                Assert.Equal("Duct rerouted above beam", saved.title);
                Assert.Equal(IssueStatus.InProgress, saved.status);
                Assert.Equal(IssueType.Design, saved.type);
                Assert.Equal(IssuePriority.Critical, saved.priority);
                Assert.Equal(new DateTime(2024, 6, 1), saved.dueDate?.ToUniversalTime().Date);
                Assert.Equal(ServerSession.Marco, saved.assignee?.userId);
                Assert.Empty(saved.OpenSets ?? new List<IssueSetSummaryDto>());
                // The shown IssueViewModel is updated as well: new title, the new assignee's id
                // and display name, and the remaining model id.
                Assert.Equal("Duct rerouted above beam", issue.Title);
                Assert.Equal(ServerSession.Marco, issue.AssigneeId);
                Assert.Equal("Marco Rossi", issue.AssigneeName);
                Assert.Equal(new[] { "ms-rsc-arch" }, issue.SubjectModelsIds);
                Assert.Equal(new[] { "RSC-ARC-M3-001" }, details.Models.SelectedModels.Select(m => m.DocumentNumber));
            }
        }

        /// <summary>
        /// Clearing the assignee, due date and priority saves them as nulls. A separate
        /// status-and-assignee update on issue 2 leaves its other fields untouched.
        /// </summary>
        [Fact]
        public async Task ClearedFieldsAreSavedClearedAndAStatusAndAssigneeUpdateKeepsTheRest()
        {
            using (var session = new ServerSession())
            {
                var details = new Details(session);
                await details.Controller.ShowIssue(details.Issue("1"), false, CancellationToken.None);
                await details.Controller.SwitchToDisplayMode(IssueDisplayMode.Edit, false);
                var edit = details.Controller.EditModeIssueViewModel;
                // A null assignee, a null date and IssuePriority.Uninitialized are each expected
                // to come back from the server as null.
                edit.AssigneeId = null;
                edit.DueDate = null;
                edit.IssuePriority = IssuePriority.Uninitialized;
                await edit.UpdateIssue();

                var cleared = await session.BimApi.GetIssue(ServerSession.ProjectId, ServerSession.Issue1, true, CancellationToken.None);
                // The title was not edited, so it keeps the server's original value.
                Assert.Equal("Duct clashes with beam at grid C4", cleared.title);
                Assert.Null(cleared.assignee);
                Assert.Null(cleared.dueDate);
                Assert.Null(cleared.priority);

                // The update the clash publishing sends for a user who may change only these two.
                Assert.True(await new IssueService(session.BimApi, session.Logger).UpdateStatusAssignee(ServerSession.ProjectId,
                    ServerSession.Issue2, IssueStatus.Solved, IssueStatus.InProgress, ServerSession.Anna, ServerSession.Anna, false));
                var kept = await session.BimApi.GetIssue(ServerSession.ProjectId, ServerSession.Issue2, true, CancellationToken.None);
                Assert.Equal((IssueStatus.Solved, "Missing fire door in corridor 2.14", (IssuePriority?)IssuePriority.Medium, (long?)ServerSession.Anna),
                    (kept.status, kept.title, kept.priority, kept.assignee?.userId));
                Assert.Equal(new DateTime(2024, 5, 20), kept.dueDate?.ToUniversalTime().Date);
                // OpenSets is not null-guarded here, so the server must return the set list for
                // issue 2.
                Assert.Equal(new[] { ServerSession.CoordinationRound1 }, kept.OpenSets.Select(s => s.Id));
            }
        }

        /// <summary>
        /// Two edits in a row, each from a fresh edit view model. The second save must still carry
        /// Lena as assignee, so the assignee is taken from the issue, not lost.
        /// </summary>
        [Fact]
        public async Task ASecondEditStartsFromTheIssuesAssignee()
        {
            using (var session = new ServerSession())
            {
                var details = new Details(session);
                var issue = details.Issue("1");
                // The details panel is added here because the edits run while the full screen is
                // shown.
                await details.ShowWithDetailsPanel(issue);
                foreach (var title in new[] { "Duct rerouted", "Duct rerouted above beam" })
                {
                    await details.Controller.SwitchToDisplayMode(IssueDisplayMode.Edit, false);
                    details.Controller.EditModeIssueViewModel.Title = title;
                    await details.Controller.EditModeIssueViewModel.UpdateIssue();
                }

                var saved = await session.BimApi.GetIssue(ServerSession.ProjectId, ServerSession.Issue1, true, CancellationToken.None);
                // Both the last title and the unchanged assignee are checked in one tuple
                // comparison.
                Assert.Equal(("Duct rerouted above beam", (long?)ServerSession.Lena), (saved.title, saved.assignee?.userId));
                Assert.Equal("Lena Vogt", issue.AssigneeName);
            }
        }

        /// <summary>
        /// Publishes a clash issue with metadata and checks the clash view and the formatted lines
        /// it shows.
        /// </summary>
        [Fact]
        public async Task AClashIssueShowsTheClashDataItWasPublishedWith()
        {
            using (var session = new ServerSession())
            {
                // Created before Details, so it is in the loaded list as issue "5".
                await session.BimApi.CreateDesignIssue(ServerSession.ProjectId, new CreateIssueDto
                {
                    Title = "Duct clashes with beam B-C4-02",
                    Type = IssueType.Clash,
                    ClashMetadata = new ClashMetadata(new TestResultId { Id = Guid.NewGuid(), Name = "MEP vs STR" },
                        new DateTime(2024, 4, 3, 10, 0, 0, DateTimeKind.Utc), 0.25, new IfcElement("Level 2"),
                        new Items { Item1 = new Item { Name = "Duct DN400" }, Item2 = new Item { Name = "Beam B-C4-02" } },
                        new GridIntersection { Line1 = new IfcElement("C"), Line2 = new IfcElement("4") }, new ClashPoint(12.5, 3, 7.25, 1))
                }, CancellationToken.None);
                var details = new Details(session);
                var issue = details.Issue("5");

                await details.ShowWithDetailsPanel(issue);
                // Switching to View after showing is what puts the clash metadata view into the
                // content region.
                await details.Controller.SwitchToDisplayMode(IssueDisplayMode.View, false);

                Assert.Contains("IssueClashMetadataView", details.Content.Views);
                // Expected formatting: 0.25 becomes "0.250 m", coordinates use three decimals and
                // only the first three ClashPoint values appear. Item names are joined by a
                // newline, and grid lines C and 4 become "C-4". Each line is Header and Content
                // joined by a space.
                Assert.Equal(new[] { "Clash test: MEP vs STR", "Created: April 03, 2024", "Distance: 0.250 m", "Level: Level 2",
                        $"Items: Duct DN400{Environment.NewLine}Beam B-C4-02", "Grid intersection: C-4", "Clash point: (12.500, 3.000, 7.250)" },
                    issue.ClashMetadataItems.Select(i => $"{i.Header} {i.Content}"));
            }
        }

        /// <summary>
        /// A whitespace-only title counts as blank. It fails validation, nothing is sent and the
        /// controller stays in Edit mode.
        /// </summary>
        [Fact]
        public async Task ABlankTitleIsRefusedAndNothingIsSaved()
        {
            using (var session = new ServerSession())
            {
                var details = new Details(session);
                var issue = details.Issue("1");
                await details.Controller.ShowIssue(issue, false, CancellationToken.None);
                await details.Controller.SwitchToDisplayMode(IssueDisplayMode.Edit, false);
                var edit = details.Controller.EditModeIssueViewModel;

                edit.Title = "   ";
                await edit.UpdateIssue();

                Assert.True(edit.HasErrors);
                // The error is recorded against the Title property, with exactly one message.
                Assert.Equal(new[] { "Enter a title." }, edit.GetErrors(nameof(edit.Title)).Cast<string>());
                Assert.Equal(IssueDisplayMode.Edit, details.Controller.DisplayMode);
                var stored = await session.BimApi.GetIssue(ServerSession.ProjectId, issue.IssueId, true, CancellationToken.None);
                Assert.Equal("Duct clashes with beam at grid C4", stored.title);
            }
        }

        /// <summary>
        /// Issue 1 is in "Coordination round 1". With that set preselected, Refresh offers no
        /// items, so a set that is already selected is left out.
        /// </summary>
        [Fact]
        public async Task ASetTheIssueIsInIsNotOfferedAgain()
        {
            using (var session = new ServerSession())
            {
                var issue = new Details(session).Issue("1");
                Assert.Equal(new[] { "Coordination round 1" }, issue.IssueSets.Select(s => s.Name));
                var sets = new IssueSetSelectorViewModel(session.BimApi, session.Logger, session.AppSettings)
                {
                    SelectedItems = new ObservableCollection<IssueSetViewModel>(issue.IssueSets)
                };

                // Refresh reads the sets from the server and must not list the preselected one.
                await sets.Refresh(CancellationToken.None);

                Assert.Empty(sets.Items);
            }
        }

        /// <summary>
        /// Lists comments newest first, posts one, checks that a refused post gives the typed text
        /// back, and checks that switching issues replaces the list.
        /// </summary>
        [Fact]
        public async Task CommentsAreListedNewestFirstAndAPostedOneIsAdded()
        {
            using (var session = new ServerSession())
            {
                var details = new Details(session);
                await details.Controller.ShowIssue(details.Issue("1"), false, CancellationToken.None);
                Assert.Equal(new[] { "Beam cannot move; please reroute the duct." }, details.Comments.Comments.Select(c => c.Comment));

                // Whitespace-only text disables the post command.
                details.Comments.CommentText = " ";
                Assert.False(details.Comments.PostCommentCommand.CanExecute());

                details.Comments.CommentText = "Rerouted above the beam.";
                Assert.True(details.Comments.PostCommentCommand.CanExecute());
                // Execute returns before the post completes. The loop polls up to 100 times at 100
                // ms, about 10 seconds, until a second comment appears.
                details.Comments.PostCommentCommand.Execute();
                for (var i = 0; i < 100 && details.Comments.Comments.Count < 2; i++)
                {
                    await Task.Delay(100);
                }

                Assert.Equal(new[] { "Rerouted above the beam.", "Beam cannot move; please reroute the duct." },
                    details.Comments.Comments.Select(c => c.Comment));
                // The new comment comes first, and its title begins with the poster's name and a
                // comma.
                Assert.StartsWith("Anna Berger, ", details.Comments.Comments[0].Title);

                // A post the server refuses gives the typed text back.
                session.AppSettings.SelectedProjectId = 9999;
                details.Comments.CommentText = "Checked on site.";
                details.Comments.PostCommentCommand.Execute();
                for (var i = 0; i < 100 && details.Comments.CommentText != "Checked on site."; i++)
                {
                    await Task.Delay(100);
                }

                Assert.Equal("Checked on site.", details.Comments.CommentText);
                // The refused post adds nothing to the list. The project id is restored right
                // after.
                Assert.Equal(2, details.Comments.Comments.Count);
                session.AppSettings.SelectedProjectId = ServerSession.ProjectId;

                // Issue 2 has no comments: those of issue 1 are not left on show.
                await details.Controller.ShowIssue(details.Issue("2"), true, CancellationToken.None);
                Assert.Empty(details.Comments.Comments);
            }
        }

        /// <summary>
        /// Creates an issue, edits it, adds a set and posts a comment. Expanding the event log must
        /// then list four activities with their author and details.
        /// </summary>
        [Fact]
        public async Task TheEventLogShownListsWhatWasDoneToTheIssueAndByWhom()
        {
            using (var session = new ServerSession())
            {
                await session.BimApi.CreateDesignIssue(ServerSession.ProjectId, new CreateIssueDto { Title = "Handrail too low" }, CancellationToken.None);
                var details = new Details(session);
                await details.ShowWithDetailsPanel(details.Issue("5"));
                await details.Controller.SwitchToDisplayMode(IssueDisplayMode.Edit, false);
                var edit = details.Controller.EditModeIssueViewModel;
                edit.IssueStatus = IssueStatus.InProgress;
                edit.Description = "Rail at 0.90 m.";
                // The set is added by id and name. It appears in the log as the "Added to issue
                // sets" entry.
                edit.IssueSets.Add(new IssueSetViewModel(ServerSession.CoordinationRound1, "Coordination round 1"));
                await edit.UpdateIssue();
                details.Comments.CommentText = "Raised to 1.10 m.";
                // The comment post is not awaited. It is not expected in the log.
                details.Comments.PostCommentCommand.Execute();

                // Expanding the log starts its loading. The loop polls up to about 10 seconds for
                // four entries.
                details.Panel.IsEventLogsExpanded = true;
                for (var i = 0; i < 100 && details.Panel.EventLogItems.Count < 4; i++)
                {
                    await Task.Delay(100);
                }

                // A comment is no activity of the log (it has no kind of its own there); the comments tab lists it.
                var log = details.Panel.EventLogItems;
                Assert.Equal(new[] { "Created the issue", "Changed the description", "Changed the status", "Added to issue sets" },
                    log.Select(e => e.EventTypeName));
                Assert.All(log, e => Assert.StartsWith("Anna Berger (Berger Architekten), ", e.EventPerformedInfo));
                // The creation entry's details start with the creating client's name.
                Assert.StartsWith("Created in CalsaTo.Integrations ", ((DetailedEventLogItemViewModel)log[0]).Details);
                Assert.Equal("Rail at 0.90 m.", ((ChangedEventLogItemViewModel)log[1]).CurrentValue);
                Assert.Equal("From Open to In progress", ((DetailedEventLogItemViewModel)log[2]).Details);
                // Issue-set details start with a newline, followed by each added set's name.
                Assert.Equal($"{Environment.NewLine}Coordination round 1", ((DetailedEventLogItemViewModel)log[3]).Details);

                // While it is shown, the log is read again with the issue.
                await details.Controller.SwitchToDisplayMode(IssueDisplayMode.Edit, false);
                details.Controller.EditModeIssueViewModel.Title = "Handrail too low at stair B";
                await details.Controller.EditModeIssueViewModel.UpdateIssue();
                Assert.Equal("Changed the title", details.Panel.EventLogItems.Last().EventTypeName);
            }
        }

        /// <summary>
        /// Calls the text builder directly with hand-built activities, so no screen or polling is
        /// involved.
        /// </summary>
        [Fact]
        public void EventLogTextsTellWhatChanged()
        {
            using (var session = new ServerSession())
            {
                var builder = new EventLogTextBuilder(session.ProjectData);
                // Each activity is by Marco at a fixed time and from a fixed client. Only the type
                // and the before and after payload differ.
                ActivityResource Activity(ActivityType type, object before, object after) => new ActivityResource
                {
                    Type = type,
                    CreatedBy = new IssueActorDto { calvarixUserId = ServerSession.Marco },
                    CreatedOn = new DateTime(2024, 4, 4, 12, 0, 0, DateTimeKind.Utc),
                    UserAgent = new UserAgent { name = "Revit", version = "2024" },
                    Payload = new ActivityPayload { Before = before, After = after }
                };

                // A title change keeps both values and marks the previous value as available.
                var title = builder.CreateChangedEventLogItemViewModel(Activity(ActivityType.IssueTitleChanged, "Old", "New"));
                Assert.True(title.IsPreviousValueAvailable);
                Assert.Equal(("Old", "New"), (title.PreviousValue, title.CurrentValue));

                // A random id matches no set in the project, so it is shown as "Unknown set".
                var unknownSet = Guid.NewGuid();
                var sets = builder.CreateIssueSetChangedDetailedEventLogItemViewModel(Activity(ActivityType.IssueSetChanged,
                    new List<object> { unknownSet.ToString() }, new List<object> { ServerSession.CoordinationRound1.ToString() }));
                Assert.Equal("Added to issue sets", sets.EventTypeName);
                var nl = Environment.NewLine;
                // Although the activity both adds and removes, the type name is "Added to issue
                // sets". The details list the added set, then a "Removed from issue sets" line,
                // then the removed names.
                Assert.Equal($"{nl}Coordination round 1{nl}Removed from issue sets{nl}Unknown set", sets.Details);

                // Each entry's "modelStackId" is looked up in ProjectData, so "ms-rsc-str" is
                // shown as RSC-STR-M3-001.
                var models = builder.CreateBaseDetailedEventLogItemViewModel(Activity(ActivityType.IssueRelatedModelRemoved, null,
                    new List<object> { new Dictionary<string, object> { ["modelStackId"] = "ms-rsc-str" } }));
                Assert.Equal("Removed related models", models.EventTypeName);
                Assert.Equal($"{nl}RSC-STR-M3-001", models.Details);
                // An event that carries no model list names none.
                Assert.Equal("", builder.CreateBaseDetailedEventLogItemViewModel(Activity(ActivityType.IssueRelatedModelRemoved, null, null)).Details);
            }
        }
    }
}
