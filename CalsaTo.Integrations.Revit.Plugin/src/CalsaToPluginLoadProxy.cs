using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Revit.UI.Extensions;
using CalsaTo.Integrations.Revit.UI.Properties;

namespace CalsaTo.Integrations.Revit.Plugin
{
    /// <summary>
    /// Entry point Revit loads; forwards startup and shutdown to a CalsaTo instance created in
    /// the plugin's own load context.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class CalsaToPluginLoadProxy : IExternalApplication
    {
        private readonly object _calsaToInstance;
        /// <summary>
        /// Static so other code can reach the same load context that created the instance.
        /// </summary>
        public static PluginAssemblyLoadContext PluginAssemblyLoadContext { get; private set; }

        public CalsaToPluginLoadProxy()
        {
            // The context is built from this assembly's location, so dependencies resolve beside
            // the plugin.
            PluginAssemblyLoadContext = new(GetType().Assembly.Location);
            _calsaToInstance = PluginAssemblyLoadContext.CreateInstance(typeof(CalsaTo));
        }

        public Result OnStartup(UIControlledApplication application)
        {
            // Invoked by method name, so CalsaTo must keep an "OnStartup" taking the
            // application and returning Result.
            return PluginAssemblyLoadContext.Invoke<Result>(_calsaToInstance!, "OnStartup", application);
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return PluginAssemblyLoadContext.Invoke<Result>(_calsaToInstance!, "OnShutdown", application);
        }
    }
}
