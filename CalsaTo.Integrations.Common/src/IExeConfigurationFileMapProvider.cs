using System.Configuration;

namespace CalsaTo.Integrations.Common
{
    public interface IExeConfigurationFileMapProvider
    {
        ExeConfigurationFileMap GetExeConfigurationFileMap();
    }
}
