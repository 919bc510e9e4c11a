/*
 * Publishes a document by exporting it to IFC in a temporary folder and uploading the file as a
 * model revision. Publish runs synchronously. It shows a progress dialog, exports, checks for
 * cancellation, uploads while reporting percentages to that dialog, and shares the revision with
 * users when it is not project-wide. The dialog and the upload are given one cancellation token
 * source. Whatever the outcome, the working folder is deleted, the dialog is closed and temporary
 * storage is cleaned up.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Revit.UI.DTOs;
using CalsaTo.Integrations.Revit.UI.RevitWrappers;

namespace CalsaTo.Integrations.Revit.UI.ModelStack
{
    public class ModelPublisherServiceImpl : ModelPublisherService
    {
        private readonly TemporaryStorageManager temporaryStorageManager;
        private readonly ProgressDialogService progressDialogService;
        private readonly IBimApiService bimApiService;
        private readonly IFCNameGenerator ifcNameGenerator;
        private readonly IFCExporter ifcExporter;

        public const string EXPORTING_MESSAGE = "Exporting model data...";
        /// <summary>
        /// The placeholders are stack name, project name and percentage; for example, Arch, Tower
        /// and 40 give "Publishing to Arch on the Tower project (40%)".
        /// </summary>
        public const string PUBLISHING_MESSAGE = "Publishing to {0} on the {1} project ({2}%)";
        public const string PROGRESS_TITLE = "Publishing to Calvarix Connected BIM. Please wait...";

        public ModelPublisherServiceImpl(TemporaryStorageManager temporaryStorageManager,
            ProgressDialogService progressDialogService,
            IBimApiService bimApiService,
            IFCNameGenerator ifcNameGenerator,
            IFCExporter ifcExporter)
        {
            this.temporaryStorageManager = temporaryStorageManager;
            this.progressDialogService = progressDialogService;
            this.bimApiService = bimApiService;
            this.ifcNameGenerator = ifcNameGenerator;
            this.ifcExporter = ifcExporter;
        }

        public void Publish(DocumentWrapper document,
            ModelRevisionUploadParameters uploadParameters,
            CancellationTokenSource cancellationTokenSource = null)
        {
            var ifcUploader = new IFCUploader(bimApiService);

            // A caller-supplied source lets outside code cancel; otherwise a private source is
            // used, and it reaches only the dialog and the upload.
            var cancelationTokenSource = cancellationTokenSource == null ?
                new CancellationTokenSource() :
                cancellationTokenSource;

            string workingFolder = temporaryStorageManager.Create();
            try
            {
                progressDialogService.ShowProgressMessage(EXPORTING_MESSAGE, PROGRESS_TITLE, cancelationTokenSource);
                string name = ifcNameGenerator.GenerateName(document);

                string ifcPathname = ifcExporter.ExportIFC(document, workingFolder, name, uploadParameters.IncludeSiteElevation);

                // The export call takes no token, so a cancel made during export is honoured here,
                // before the upload starts.
                if (cancelationTokenSource.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }

                OutputProgress(uploadParameters.DestinationStack, 0, cancelationTokenSource);
                try
                {
                    System.EventHandler<ProgressEventArgs> progressListener = (s, eventArgs) =>
                    {
                        OutputProgress(uploadParameters.DestinationStack, eventArgs.Percentage, cancelationTokenSource);
                    };
                    // Reading .Result blocks this thread until the upload ends and wraps any
                    // failure in an AggregateException.
                    ModelRevision modelRevision = ifcUploader.Upload(ifcPathname, uploadParameters.DestinationStack, uploadParameters.ProjectWideFlag, cancelationTokenSource.Token, progressListener).Result;
                    if (!uploadParameters.ProjectWideFlag)
                    {
                        ifcUploader.SetVisibility(uploadParameters, modelRevision.Id);
                    }
                } catch (AggregateException e)
                {
                    // Rethrows the first inner exception, for example a TaskCanceledException, so
                    // callers see it instead of the wrapper; its original stack trace is lost.
                    throw e.InnerException;
                }
            }
            finally
            {
                // Deletion errors are swallowed so they cannot replace the export or upload
                // outcome, and the nested finally closes the dialog even when deletion throws.
                try
                {
                    temporaryStorageManager.Delete(workingFolder);
                }
                catch
                {
                    // do nothing
                }
                finally
                {
                    progressDialogService.Close();
                }
                // This runs after the dialog has closed; if it throws, its exception replaces any
                // exception from the try block.
                temporaryStorageManager.CleanUp();
            }
        }

        private void OutputProgress(ModelStackIdentifier modelStackIdentifier, int progress, CancellationTokenSource source)
        {
            progressDialogService.ShowProgressMessage(string.Format(PUBLISHING_MESSAGE, modelStackIdentifier.ModelStackName, modelStackIdentifier.ProjectName, progress), PROGRESS_TITLE, source);
        }
    }
}
