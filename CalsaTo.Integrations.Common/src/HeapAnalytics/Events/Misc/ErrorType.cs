using System.ComponentModel;

namespace CalsaTo.Integrations.Common.HeapAnalytics.Events.Misc
{
    public enum ErrorType
    {
        [Description("Unsupported client")]
        UnsupportedClient,
        [Description("Unhandled exception")]
        UnhandledException,
        [Description("Invalid current culture")]
        InvalidCurrentCulture,
        [Description("User interface")]
        UserInterface
    }
}
