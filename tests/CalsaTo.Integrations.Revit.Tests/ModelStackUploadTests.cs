/*
 * Drives the model stack dialog through a WinForms timer while the dialog-based strategy waits for
 * its parameters, then publishes an exported model with those parameters to the test server.
 * Reading the structure stack's sharing settings before switching to the architecture stack checks
 * that choosing a stack fills the form from its current revision. The chosen stack must then hold
 * a new current revision.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using CalsaTo.Integrations.Common.Tests;
using CalsaTo.Integrations.Common.UI.Tests;
using CalsaTo.Integrations.Revit.UI;
using CalsaTo.Integrations.Revit.UI.Forms;
using CalsaTo.Integrations.Revit.UI.ModelStack;
using CalsaTo.Integrations.Revit.UI.RevitWrappers;
using CalsaTo.Integrations.Revit.UI.Services;
using Xunit;
using ModelStack = CalsaTo.Integrations.Common.Models.ModelStack;

namespace CalsaTo.Integrations.Revit.Tests
{
    public class ModelStackUploadTests
    {
        [Fact]
        public void TheChosenModelStackGetsTheExportedModelAsItsNewRevision()
        {
            using (var session = new CalvarixTestSession())
            {
                session.SignIn(CalvarixTestSession.Anna, clientId: "calsato-integrations").GetAwaiter().GetResult();
                session.AppSettings.SelectedProjectId = CalvarixTestSession.Riverside;
                var document = new Document("Riverside Clinic", "/models/Riverside Clinic.rvt");
                document.AddElement(new FamilyInstance { Name = "Basic Wall" });
                ModelRevisionUploadParameters parameters = null;
                // Starts true, so a false result shows the check box was really read from the
                // form.
                bool structureProjectWide = true;
                long[] structureSharedWith = null;

                Ui.Run(() =>
                {
                    // The timer ticks on the message loop while the dialog is shown, polling every
                    // 20 ms until the form exists and its stack list has items.
                    var timer = new System.Windows.Forms.Timer { Interval = 20 };
                    timer.Tick += (sender, e) =>
                    {
                        var form = Application.OpenForms.OfType<ModelStackForm>().FirstOrDefault();
                        var stacks = form == null ? null : Ui.Find<ComboBox>(form, "modelStackComboBox");
                        if (stacks == null || stacks.Items.Count == 0)
                        {
                            return;
                        }

                        // Stopped first so the steps below run only once.
                        timer.Stop();
                        // A stack starts from its current revision: the structure's is shared with Anna by Marco.
                        stacks.SelectedItem = stacks.Items.Cast<ComboEntry<ModelStack>>().Single(entry => entry.Item.Id == "ms-rsc-str");
                        structureProjectWide = Ui.Find<CheckBox>(form, "projectWideCheckBox").Checked;
                        structureSharedWith = Ui.Find<SharedUsersListView>(form, "sharedUsersListView").SharedUsers.Select(u => u.userInfo.userId).OrderBy(id => id).ToArray();
                        stacks.SelectedItem = stacks.Items.Cast<ComboEntry<ModelStack>>().Single(entry => entry.Item.Id == "ms-rsc-arch");
                        // Clicking publish closes the dialog, which lets the retrieval below
                        // return.
                        Ui.Find<Button>(form, "publishButton").PerformClick();
                    };
                    timer.Start();
                    // Returns only after the dialog closes; meanwhile the timer's tick makes the
                    // user's choices.
                    parameters = new DialogBasedModelRevisionUploadParametersRetrievalStrategy(session.Api, session.Logger, session.AppSettings, new RevitApplicationUiService())
                        .RetrieveUploadParameters();
                    timer.Dispose();

                    // Exports the document and uploads it to the chosen stack with the retrieved
                    // parameters, showing a progress dialog.
                    new ModelPublisherServiceImpl(new TemporaryStorageManagerImpl(),
                            new ProgressDialogServiceImpl(new ProgressFeedbackAnimatorFactoryImpl(new ProgressFeedbackDialogFactory())),
                            session.Api, new IFCNameGenerator(), new IFCExporterImpl(new IFCExportOptionsRevit()))
                        .Publish(new DocumentRevit(document), parameters);
                });

                Assert.False(structureProjectWide);
                // The structure stack was not project wide and was shared with users 101 and 102.
                Assert.Equal(new[] { 101L, 102L }, structureSharedWith);
                Assert.Equal("ms-rsc-arch", parameters.DestinationStack.ModelStackId);
                Assert.True(parameters.ProjectWideFlag);
                var stack = session.Api.ListModelStacks(CalvarixTestSession.Riverside, CancellationToken.None).Result.Single(s => s.id == "ms-rsc-arch");
                // The stack's current revision is no longer its previous one, so the upload made a
                // new revision.
                Assert.NotEqual("rev-rsc-arch-2", stack.currentRevision);
                // Every transaction opened on the document during the export was closed again.
                Assert.Equal(0, document.OpenTransactions);
            }
        }
    }
}
