using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using CalsaTo.Integrations.OpenCde.Workflows;
using CalsaTo.Integrations.Revit.UI;
using Prism.Ioc;

namespace CalsaTo.Integrations.Revit.Plugin.OpenCde
{
    /// <summary>
    /// Uploads the active Revit model to the CDE, with the models it links: a saved file as it is on disk, a cloud
    /// model through its local cache copy.
    /// </summary>
    internal class RevitDocumentsApiExporter : AbstractDocumentsApiExporter
    {
        private readonly CalsaTo _calsaTo;
        private readonly Document _document;

        public RevitDocumentsApiExporter(CalsaTo calsaTo, Document document)
        {
            _calsaTo = calsaTo;
            _document = document;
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

        /// <summary>
        /// A null return means there is nothing to upload: no project model, or one never saved.
        /// </summary>
        protected override List<FilePathInfo> PrepareAndGetModelFileNames(string tempFolderPath)
        {
            if (_document == null || _document.IsFamilyDocument || string.IsNullOrEmpty(_document.PathName))
            {
                return null;
            }

            if (RevitApiUtilities.IsFileInCloud(_document.PathName))
            {
                var cachedFile = RevitApiUtilities.GetCloudModelLocalCacheFilePath(_document, _calsaTo.RevitHostApplicationService.VersionNumber);
                return new List<FilePathInfo> { new FilePathInfo(cachedFile, _document.Title + Path.GetExtension(cachedFile)) };
            }

            if (!RevitApiUtilities.IsFileOnDisk(_document.PathName))
            {
                throw new InvalidOperationException("File to upload is not available");
            }

            var files = new List<FilePathInfo> { new FilePathInfo(_document.PathName) };
            files.AddRange(RevitApiUtilities.GetRevitLinkFileNames(_document)
                                            .Where(link => File.Exists(link.linkedFileName))
                                            .Select(link => new FilePathInfo(link.linkedFileName)));
            return files;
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
    }
}
