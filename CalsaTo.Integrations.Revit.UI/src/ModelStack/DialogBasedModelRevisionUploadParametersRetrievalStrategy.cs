/*
 * Gets the parameters for uploading a model revision by asking the user through a model stack
 * form. Each call builds a new form state service and form from the stored BIM client, logger and
 * settings. It then shows the form owned by the application's main window and returns whatever the
 * form yields.
 */
using CalsaTo.Integrations.Revit.UI.Forms;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Interfaces;

namespace CalsaTo.Integrations.Revit.UI.ModelStack
{
    public class DialogBasedModelRevisionUploadParametersRetrievalStrategy : ModelRevisionUploadParametersRetrievalStrategy
    {
        private readonly IBimApiService calvarixBimClient;
        private readonly IApplicationLoggingService applicationLoggingService;
        private readonly IAppSettings _appSettings;
        private readonly AbstractApplicationUiService _applicationUiService;

        public DialogBasedModelRevisionUploadParametersRetrievalStrategy(IBimApiService bimApiService, IApplicationLoggingService logger, IAppSettings appSettings, AbstractApplicationUiService applicationUiService)
        {
            this.calvarixBimClient = bimApiService;
            this.applicationLoggingService = logger;
            this._appSettings = appSettings;
            this._applicationUiService = applicationUiService;
        }

        public ModelRevisionUploadParameters RetrieveUploadParameters()
        {
            // A new state service is made on each call, so no form state carries over between
            // retrievals.
            var modelStackFormStateService = new ModelStackFormStateServiceImpl(calvarixBimClient);
            var modelStackForm = new ModelStackForm(calvarixBimClient, modelStackFormStateService, applicationLoggingService, _appSettings);
            
            return modelStackForm.GetUploadParameters(_applicationUiService.MainWindow);
        }
    }
}
