/*
 * Carries the project id and code when a project change is announced through the connection-state
 * event.
 */
using System;


namespace CalsaTo.Integrations.Common.UI
{
    public class ProjectChangedEventArgs : EventArgs
    {
        public bool ForceOnProjectChanged { get; set; }
        public string ProjectCode { get; set; }
        public long ProjectId { get; set; }        
    }
}
