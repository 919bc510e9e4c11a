using System;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// What the connected server supports, as read by IBimServerInfoService.FillVersionInfo.
    /// </summary>
    public interface IBimServerCapabilities
    {
        bool IsCompatibleVersion { get; }
        Version MinimalCompatibleVersion { get; }
        bool OrthographicEnabled();
    }
}
