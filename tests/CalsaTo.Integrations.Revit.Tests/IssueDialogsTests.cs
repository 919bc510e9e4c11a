/*
 * Covers two Revit issue features with fake Revit types. The models provider lists the documents
 * open in the application set on the UI service. The issues-from-viewpoints dialog turns chosen
 * saved 3D views into issues on the test server. The second test wires the real view model to real
 * issue, saved-viewpoint and viewer services, replaces only the dialog window service, and waits
 * on property and close events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.IssuesFromViewpoints.ViewModels;
using CalsaTo.Integrations.Dialogs;
using CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;
using CalsaTo.Integrations.Mvvm.Revit.ModelsAssociation.Services;
using CalsaTo.Integrations.Mvvm.Tests;
using CalsaTo.Integrations.Revit.UI;
using CalsaTo.Integrations.Revit.UI.Services;
using Prism.Services.Dialogs;
using Xunit;

namespace CalsaTo.Integrations.Revit.Tests
{
    /// <summary>
    /// The issue dialogs in Revit: the models they associate are Revit's open documents, and the saved 3D views
    /// chosen in the shared issues-from-viewpoints dialog become issues.
    /// </summary>
    public class IssueDialogsTests
    {
        /// <summary>
        /// Builds an application whose documents are the given ones, in order, with the last one
        /// active; Last throws if no document is given.
        /// </summary>
        private static Application Revit(params Document[] openDocuments)
        {
            var application = new Application(new ControlledApplication("Autodesk Revit 2024", "2024", "20240101", "2024.2", LanguageType.English_USA));
            application.Documents.AddRange(openDocuments);
            application.ActiveDocument = openDocuments.Last();
            return application;
        }

        [Fact]
        public void TheHostModelsAreTheDocumentsOpenInRevit()
        {
            var clinic = new Document("Riverside Clinic");
            var offices = new Document("Harbour Offices");
            var uiService = new RevitApplicationUiService();
            var provider = new RevitModelsProvider(null, uiService);
            // Before an application is set, the provider has no documents to list.
            Assert.Empty(provider.GetModels(false));

            uiService.SetApplication(Revit(clinic, offices));

            // Models come in open order, each named by its document title and identified by its
            // creation GUID.
            Assert.Equal(new[] { ("Riverside Clinic", clinic.CreationGUID), ("Harbour Offices", offices.CreationGUID) },
                provider.GetModels(false).Select(m => (m.FileName, m.Guid)));
        }

        /// <summary>
        /// The dialog windows' part for the progress dialog: its view model is opened with the parameters, and its
        /// close is the callback's result.
        /// </summary>
        private sealed class ProgressDialogWindow : IDesignIssueDialogService
        {
            /// <summary>
            /// The name check makes any request for another dialog fail the test; the callback may
            /// be null, hence the null-conditional call.
            /// </summary>
            public WindowToken ShowManagedDialog(string dialogName, IDialogParameters parameters, Action<IDialogResult> callback = null)
            {
                Assert.Equal("ProgressDialogView", dialogName);
                var dialog = new ProgressDialogViewModel(null);
                dialog.RequestClose += result => callback?.Invoke(result);
                dialog.OnDialogOpened(parameters);
                return new WindowToken();
            }

            /// <summary>
            /// These members are not expected in this flow, so any use of them fails the test.
            /// </summary>
            public WindowToken ShowManagedWindow(string dialogName, IDialogParameters parameters, Action<IDialogResult> callback) => throw new NotSupportedException();
            public void WindowsForceClose() => throw new NotSupportedException();
            public void Activate(WindowToken windowToken) => throw new NotSupportedException();
        }

        [Fact]
        public async Task TheChosenSaved3DViewsBecomeIssues()
        {
            using (var session = new ServerSession())
            {
                var document = new Document("Riverside Clinic");
                document.AddElement(new ViewFamilyType { ViewFamily = ViewFamily.ThreeDimensional, FamilyName = "3D View" });
                // The default 3D view and the perspective view are selectable, while the template
                // added next is left out of the list.
                document.AddElement(new View3D { Name = "{3D}" });
                document.AddElement(new View3D { Name = "Entrance", IsPerspective = true });
                document.AddElement(new View3D { Name = "Template", IsTemplate = true });
                // A plan is the active view, so the last check shows the active view is back after
                // the viewpoint is captured.
                var plan = document.ActiveView = document.AddElement(new ViewPlan { Name = "Level 1" });
                var uiService = new RevitApplicationUiService();
                uiService.SetApplication(Revit(document));
                var capabilities = new BimServerInfoService(session.BimApi);
                // The server's version info is filled before the saved-viewpoint service is built
                // on these capabilities.
                await capabilities.FillVersionInfo(CancellationToken.None);
                var issueService = new IssueService(session.BimApi, session.Logger);
                var created = new List<Guid>();
                // Each added issue's id is collected so the created issue can be fetched
                // afterwards.
                issueService.IssuesAdded += created.Add;
                var service = new SavedViewpointService(session.BimApi, issueService, new SavedViewpoints(capabilities, uiService), new RevitViewer(uiService, session.Logger));
                var dialog = new IssuesFromViewpointsViewModel(session.Logger, session.BimApi, session.AppSettings, session.ProjectData, session.Host,
                    null, session.ErrorHandling, session.Analytics, service, new ProgressDialogWindow());
                var loaded = new TaskCompletionSource<bool>();
                // Loading ends when IsLoading changes to false; TrySetResult ignores any later
                // change.
                dialog.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(dialog.IsLoading) && !dialog.IsLoading) loaded.TrySetResult(true);
                };
                var closed = new TaskCompletionSource<IDialogResult>();
                dialog.RequestClose += result => closed.TrySetResult(result);

                dialog.OnDialogOpened(new DialogParameters());
                // WhenAny returns whichever task finished first, so Assert.Same fails if ten
                // seconds pass before loading ends.
                Assert.Same(loaded.Task, await Task.WhenAny(loaded.Task, Task.Delay(10000)));
                // The model's 3D views under their family's folder, indented alike; a view template is none.
                Assert.Equal(new[] { "3D Views:False", "    {3D}:True", "    Entrance:True" },
                    dialog.Viewpoints.Select(v => $"{v.Name}:{v.CanBeSelected}"));
                dialog.Viewpoints.Single(v => v.SavedViewpoint.Name == "Entrance").IsSelected = true;
                // Publishing with only the perspective view selected creates one issue and closes
                // the dialog.
                dialog.PublishCommand.Execute();
                Assert.Same(closed.Task, await Task.WhenAny(closed.Task, Task.Delay(10000)));

                Assert.Equal(ButtonResult.OK, closed.Task.Result.Result);
                var issue = await session.BimApi.GetIssue(ServerSession.ProjectId, created.Single(), true, CancellationToken.None);
                // The issue takes the view's name as its title and has no priority.
                Assert.Equal(("Entrance", (IssuePriority?)null), (issue.title, issue.priority));
                var viewpoint = await session.BimApi.GetViewpoint(ServerSession.ProjectId, issue.firstModelViewpointId, CancellationToken.None);
                // A perspective view yields a perspective camera in the issue's viewpoint.
                Assert.NotNull(viewpoint.ViewDetails.PerspectiveCamera);
                Assert.Same(plan, document.ActiveView);
            }
        }
    }
}
