/*
 * Navisworks side of the documents API import workflow. It declares which file extensions it
 * accepts, appends downloaded files into the active document, disables and re-enables the ribbon
 * buttons around the work, and forwards numeric server contexts to a delegate set by the caller.
 */
using Autodesk.Navisworks.Api;
using System;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.OpenCde.Workflows;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Common.Logging;
using Prism.Ioc;
using CalsaTo.Integrations.Common.UI;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace CalsaTo.Integrations.Navisworks.Plugin.OpenCde
{
    internal class NavisworksDocumentsApiImporter : AbstractDocumentsApiImporter
    {
        public Func<long, CancellationToken, Task> RequestServerContextChangeActionAsync;

        private readonly CalsaToRibbonCommandHandler _navisworksCommandHandler;
        private readonly UIConnectionStateController _uiConnectionStateController;
        private readonly IApplicationLoggingService _loggingService;

        public NavisworksDocumentsApiImporter(CalsaToRibbonCommandHandler navisworksCommandHandler)
        {
            _navisworksCommandHandler = navisworksCommandHandler;
            _uiConnectionStateController = _navisworksCommandHandler.ContainerProvider.Resolve<UIConnectionStateController>();
            _loggingService = _navisworksCommandHandler.ContainerProvider.Resolve<IApplicationLoggingService>();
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

        protected override void HostAppHandleError(Exception ex)
        {
        }

        /// <summary>
        /// A DocumentFileException yields a pair of empty strings, while any other exception yields
        /// a pair of nulls.
        /// </summary>
        protected override (string, string) HostAppGetErrorStrings(Exception ex)
        {
            if(ex is DocumentFileException)
            {
                return ("", "");
            }
            return (null, null);
        }

        protected override async Task RequestServerContextChangeAsync(string serverContext, CancellationToken cancellationToken)
        {
            if (long.TryParse(serverContext, out long optSeqNr) && RequestServerContextChangeActionAsync != null)
            {
                await RequestServerContextChangeActionAsync(optSeqNr, cancellationToken);
            }
        }

        protected override List<string> GetSupportedFileExtensions()
        {
            // Extensions are lower case and include the leading dot.
            return new() { ".nwd", ".nwc", ".rvt", ".ifc", ".dwg"};
        }

        /// <summary>
        /// Appends each file to the active document instead of opening it separately, and keeps
        /// going after a failure. The result is true only if every append succeeds: three files
        /// with one failure return false, and an empty list returns true.
        /// </summary>
        protected override bool OpenFilesInHostApplication(List<GeneratedFilePathItem> downloadedFilePaths)
        {
            var doc = Application.ActiveDocument;
            var allFiles = downloadedFilePaths.Select(paths => paths.UniqueFullFilePath);

            Stopwatch stopwatch = new Stopwatch();

            bool allSuccess = true;
            foreach (var file in allFiles)
            {
                // Restarted for each file so that every log entry reports only that file's append
                // time.
                stopwatch.Restart();
                bool success = doc.TryAppendFile(file);
                stopwatch.Stop();

                allSuccess &= success;

                // The null-conditional call means a null logging service just skips the log entry.
                _loggingService?.LogDebug($"File opened (Success: {success}) in Navisworks " +
                    $"in {stopwatch.Elapsed.TotalSeconds:0.0000} seconds: {file}");
            }
            return allSuccess;
        }
    }
}
