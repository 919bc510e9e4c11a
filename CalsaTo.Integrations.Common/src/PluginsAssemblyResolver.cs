using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CalsaTo.Integrations.Common.Logging;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// Resolves the plug-in's own assemblies from the folder the plug-in was loaded from, for hosts
    /// that do not probe that folder.
    /// </summary>
    public static class PluginsAssemblyResolver
    {
        public static Assembly TryResolveAssembly(string assemblyFullName, IApplicationLoggingService logger)
        {
            var requestedName = new AssemblyName(assemblyFullName);

            // An assembly already loaded under the same simple name is reused, so one copy serves
            // every plug-in part.
            var loadedAssembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Equals(a.GetName().Name, requestedName.Name, StringComparison.OrdinalIgnoreCase));
            if (loadedAssembly != null)
            {
                return loadedAssembly;
            }

            var pluginFolder = Path.GetDirectoryName(typeof(PluginsAssemblyResolver).Assembly.Location);
            var assemblyPath = Path.Combine(pluginFolder ?? string.Empty, requestedName.Name + ".dll");
            if (!File.Exists(assemblyPath))
            {
                logger?.LogVerbose($"Assembly '{assemblyFullName}' is not found in '{pluginFolder}'");
                return null;
            }

            logger?.LogDebug($"Loading assembly '{assemblyFullName}' from '{assemblyPath}'");
            return Assembly.LoadFrom(assemblyPath);
        }
    }
}
