using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.UI.Properties;

namespace CalsaTo.Integrations.Revit.UI.Services
{
    /// <summary>
    /// The Revit host; the version is known only when Revit starts the plug-in (SetVersion).
    /// </summary>
    public class RevitHostApplicationService : AbstractHostApplicationService
    {
        private readonly RevitApplicationUiService _applicationUiService;

        public RevitHostApplicationService(RevitApplicationUiService applicationUiService) : base(HostApplication.Revit, string.Empty)
        {
            _applicationUiService = applicationUiService;
        }

        public override string HostApplicationShortName => Resources.HOST_APP_SHORT_NAME_REVIT;
        public override string HostApplicationTechnicalName => "Revit";

        /// <summary>
        /// The year-based version number of the running Revit, e.g. "2024".
        /// </summary>
        public string VersionNumber { get; private set; }

        public void SetVersion(string version, string versionNumber)
        {
            Version = version;
            VersionNumber = versionNumber;
        }

        public override bool HasOpenModels()
        {
            return _applicationUiService.UiApplication?.ActiveUIDocument != null;
        }
    }
}
