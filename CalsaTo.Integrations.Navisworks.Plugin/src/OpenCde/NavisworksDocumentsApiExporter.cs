/*
 * Navisworks side of the documents API export workflow. It supplies the active model's file for
 * upload, disables and re-enables the ribbon buttons around the workflow, and forwards numeric
 * server contexts to a delegate set by the caller. Services are resolved in the constructor from
 * the ribbon command handler's container.
 */
using Autodesk.Navisworks.Api;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.OpenCde.Workflows;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.UI.Interfaces;
using Prism.Ioc;
using CalsaTo.Integrations.Common.UI;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.UI.Properties;

namespace CalsaTo.Integrations.Navisworks.Plugin.OpenCde
{
    internal class NavisworksDocumentsApiExporter : AbstractDocumentsApiExporter
    {
        /// <summary>
        /// Set from outside; while it is null, server context changes are ignored.
        /// </summary>
        public Func<long, CancellationToken, Task> RequestServerContextChangeActionAsync;

        private readonly AbstractApplicationUiService _applicationUiService;
        private readonly CalsaToRibbonCommandHandler _navisworksCommandHandler;
        private readonly UIConnectionStateController _uiConnectionStateController;
        private readonly IHostApplicationService _hostApplicationService;

        public NavisworksDocumentsApiExporter(CalsaToRibbonCommandHandler navisworksCommandHandler)
        {
            _navisworksCommandHandler = navisworksCommandHandler;
            _uiConnectionStateController = _navisworksCommandHandler.ContainerProvider.Resolve<UIConnectionStateController>();
            _hostApplicationService = _navisworksCommandHandler.ContainerProvider.Resolve<IHostApplicationService>();
            _applicationUiService = _navisworksCommandHandler.ContainerProvider.Resolve<AbstractApplicationUiService>();
        }

        protected override void DisabledUnrelatedControls()
        {
            _uiConnectionStateController.DisableRibbonButtons(true);
        }

        protected override void EnabledUnrelatedControls()
        {
            _uiConnectionStateController.EnableRibbonButtons(true);
        }

        protected override IContainerProvider GetContainerProvider()
        {
            return _navisworksCommandHandler.ContainerProvider;
        }

        /// <summary>
        /// A document counts as saved on disk only when its suggested name is already an absolute
        /// path and its FileName is not empty. For example, a bare name such as "model.nwd" expands
        /// to a full path against the current directory, so it fails the first check.
        /// </summary>
        private bool DoesFileForDocumentExist(Document doc)
        {
            string fileName = doc.SuggestedFileName;

            // Is the path not relative?
            bool isAbsolutePath = Path.GetFullPath(fileName) == fileName;

            // Also check if the file name property is empty (for the case when the model is modified, but wasn't saved yet)
            bool isFileNameAvailable = !string.IsNullOrEmpty(doc.FileName);

            return isAbsolutePath && isFileNameAvailable;
        }

        /// <summary>
        /// Returns null when no model is open or when the user declines to save; otherwise it
        /// returns a single-item list holding the model path. The temp folder argument is not used
        /// here.
        /// </summary>
        protected override List<FilePathInfo> PrepareAndGetModelFileNames(string tempFolderPath)
        {
            if(!_hostApplicationService.HasOpenModels())
            {
                return null;
            }

            var doc = Autodesk.Navisworks.Api.Application.ActiveDocument;
            string navisModelPath = doc.SuggestedFileName;
            // Federated .nwf files are refused with a message shown to the user; the comparison is
            // in lower case, so ".NWF" is refused too.
            if (Path.GetExtension(navisModelPath).ToLower() == ".nwf")
            {
                string fileNameToShow = Path.GetFileName(navisModelPath);
                throw new UserInfoException(
                    string.Format(Resources.DOCUMENTS_API_NAVISWORKS_FILE_UPLOAD_NWF_DISABLED_TEXT_TEMPLATE, fileNameToShow),
                    Resources.DOCUMENTS_API_NAVISWORKS_FILE_UPLOAD_NWF_DISABLED_TITLE);
            }

            // Unsaved changes, or no file on disk, mean the model must be saved before upload;
            // choosing Cancel aborts the export by returning null.
            if (doc.IsModified || !DoesFileForDocumentExist(doc))
            {
                var res = MessageBox.Show(_applicationUiService.MainWindow, Resources.ACTIVE_MODEL_MODIFIED_SAVE_UPLOAD_MESSAGE_TEXT,
                    Resources.ACTIVE_MODEL_MODIFIED_SAVE_UPLOAD_MESSAGE_TITLE, MessageBoxButtons.OKCancel);

                if (res == DialogResult.OK)
                {
                    doc.SaveFile(navisModelPath);
                    // Read again after saving so that the uploaded path is the path of the saved
                    // file.
                    navisModelPath = doc.SuggestedFileName;
                }
                else
                {
                    return null;
                }
            }

            if (string.IsNullOrWhiteSpace(navisModelPath))
            {
                throw new InvalidOperationException("File to upload is not available");
            }

            return new List<FilePathInfo>
                {
                    new FilePathInfo(navisModelPath)
                };
        }

        protected override void HostAppHandleError(Exception ex)
        {
        }

        protected override (string, string) HostAppGetErrorStrings(Exception ex)
        {
            return (null, null);
        }

        protected override async Task RequestServerContextChangeAsync(string serverContext, CancellationToken cancellationToken)
        {
            // The context must parse as a long: "42" is forwarded as 42, while a non-numeric value
            // or a missing delegate means nothing is sent.
            if (long.TryParse(serverContext, out long optSeqNr) && RequestServerContextChangeActionAsync != null)
            {
                await RequestServerContextChangeActionAsync(optSeqNr, cancellationToken);
            }
        }
    }
}
