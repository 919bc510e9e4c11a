/*
 * Lets a control have its Analytics instance set or read.
 */
using CalsaTo.Integrations.Common.HeapAnalytics;

namespace CalsaTo.Integrations.Common.UI.Controls
{
    public interface IAnalyticsControl
    {
        Analytics Analytics { get; set; }
    }
}
