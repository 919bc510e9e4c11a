using CalsaTo.Integrations.Common.Enums;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// Describes the host application (Navisworks, Revit, the login proxy) the integration runs in.
    /// </summary>
    public interface IHostApplicationService
    {
        HostApplication HostApplication { get; }
        string Version { get; }
        string HostApplicationShortName { get; }
        string HostApplicationTechnicalName { get; }
        bool HasOpenModels();
    }
}
