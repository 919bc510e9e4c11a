/*
 * Lets a control have its application logging service set or read.
 */
using CalsaTo.Integrations.Common.Logging;

namespace CalsaTo.Integrations.Common.UI.Controls
{
    public interface IWithApplicationLoggingServiceControl
    {
        IApplicationLoggingService ApplicationLoggingService { get; set; }
    }
}
