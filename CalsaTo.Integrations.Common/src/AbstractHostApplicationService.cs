/*
 * Base class for host application services. It stores the host application and version given to
 * the constructor, and leaves the short name, the technical name and the open-models check to
 * subclasses. Subclasses may replace Version later.
 */
using CalsaTo.Integrations.Common.Enums;

namespace CalsaTo.Integrations.Common
{
    public abstract class AbstractHostApplicationService : IHostApplicationService

    {
        protected AbstractHostApplicationService(HostApplication hostApplication, string version)
        {
            HostApplication = hostApplication;
            Version = version;
        }



        public HostApplication HostApplication { get; }
        public string Version { get; protected set; }

        public abstract string HostApplicationShortName { get; }
        public abstract string HostApplicationTechnicalName { get; }
        
        
        public abstract bool HasOpenModels();


    }
}
