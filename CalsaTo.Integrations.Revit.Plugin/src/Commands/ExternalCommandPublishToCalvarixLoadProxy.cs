using System;
using System.Threading.Tasks;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Revit.UI.ModelStack;
using CalsaTo.Integrations.Revit.UI.RevitWrappers;
using CalsaTo.Integrations.Revit.UI.Services;
using Prism.Ioc;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Uploads the active model as a new IFC revision of a model stack: the upload form picks the stack and who may
    /// see it, the model is exported and sent with a progress dialog, and the user is told how it ended.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommandPublishToCalvarixLoadProxy : ExternalCommandLoadProxy
    {
        public const string COMPLETION_TITLE = "Publish to Calvarix";

        protected override Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData)
        {
            var uiService = calsaTo.ContainerProvider.Resolve<RevitApplicationUiService>();
            var uploadParameters = new DialogBasedModelRevisionUploadParametersRetrievalStrategy(
                calsaTo.BimApiService, calsaTo.Logger, calsaTo.AppSettings, uiService).RetrieveUploadParameters();
            if (uploadParameters == null)
            {
                return Task.CompletedTask;
            }

            var publisher = new ModelPublisherServiceImpl(new TemporaryStorageManagerImpl(),
                new ProgressDialogServiceImpl(new ProgressFeedbackAnimatorFactoryImpl(new ProgressFeedbackDialogFactory())),
                calsaTo.BimApiService, new IFCNameGenerator(), new IFCExporterImpl(new IFCExportOptionsRevit()));
            var feedback = new DialogBasedCompletionFeedbackService();
            try
            {
                publisher.Publish(new DocumentRevit(commandData.Application.ActiveUIDocument.Document), uploadParameters);
                feedback.Show(true, COMPLETION_TITLE, $"The model was published to {uploadParameters.DestinationStack.ModelStackName}.");
            }
            catch (OperationCanceledException)
            {
                feedback.Show(false, COMPLETION_TITLE, "The publish was cancelled.");
            }
            catch (Exception e)
            {
                calsaTo.Logger.LogError(e, "Publishing the model failed.");
                feedback.Show(false, COMPLETION_TITLE, e.Message);
            }

            return Task.CompletedTask;
        }

        public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return base.IsCommandAvailable(applicationData, selectedCategories) && new PublishButtonAvailability().IsCommandAvailable(applicationData, selectedCategories);
        }
    }
}
