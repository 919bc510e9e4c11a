using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.OpenCde.Workflows;
using Prism.Ioc;

namespace CalsaTo.Integrations.Revit.Plugin.OpenCde
{
    /// <summary>
    /// Downloads Revit models chosen in the CDE and opens each in Revit.
    /// </summary>
    internal class RevitDocumentsApiImporter : AbstractDocumentsApiImporter
    {
        private readonly CalsaTo _calsaTo;
        private readonly UIApplication _uiApplication;

        public RevitDocumentsApiImporter(CalsaTo calsaTo, UIApplication uiApplication)
        {
            _calsaTo = calsaTo;
            _uiApplication = uiApplication;
        }

        protected override void DisabledUnrelatedControls()
        {
            _calsaTo.UiConnectionStateController.DisableRibbonButtons(true);
        }

        protected override void EnabledUnrelatedControls()
        {
            _calsaTo.UiConnectionStateController.EnableRibbonButtons(true);
        }

        protected override IContainerProvider GetContainerProvider()
        {
            return _calsaTo.ContainerProvider;
        }

        protected override void HostAppHandleError(Exception ex)
        {
        }

        protected override (string title, string text) HostAppGetErrorStrings(Exception ex)
        {
            return (null, null);
        }

        protected override async Task RequestServerContextChangeAsync(string serverContext, CancellationToken cancellationToken)
        {
            if (long.TryParse(serverContext, out long projectId))
            {
                await _calsaTo.ProjectChangeHandler.OnProjectChangeRequested(projectId, cancellationToken);
            }
        }

        protected override List<string> GetSupportedFileExtensions()
        {
            return new() { ".rvt" };
        }

        /// <summary>
        /// Opens every file in turn; one that fails to open does not stop the others.
        /// </summary>
        protected override bool OpenFilesInHostApplication(List<GeneratedFilePathItem> downloadedFilePaths)
        {
            bool allSuccess = true;
            foreach (var file in downloadedFilePaths)
            {
                try
                {
                    _uiApplication.OpenAndActivateDocument(file.UniqueFullFilePath);
                }
                catch (Exception e)
                {
                    _calsaTo.Logger.LogError(e, $"Opening {file.UniqueFullFilePath} in Revit failed.");
                    allSuccess = false;
                }
            }

            return allSuccess;
        }
    }
}
