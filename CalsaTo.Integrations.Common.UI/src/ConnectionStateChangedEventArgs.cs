/*
 * Empty event payload that signals a general connection or ribbon state change.
 */
using System;

namespace CalsaTo.Integrations.Common.UI
{
    public class ConnectionStateChangedEventArgs : EventArgs
    {
    }
}
