using System;
using System.IO;
using System.Reflection;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// Loads the plug-in assembly from its own folder and reaches its objects by name. On .NET
    /// Framework there is one load context per AppDomain, so the plug-in shares the host's.
    /// </summary>
    public class PluginAssemblyLoadContext
    {
        private static string _pluginDirectory;
        private readonly Assembly _pluginAssembly;

        public PluginAssemblyLoadContext(string assemblyPath)
        {
            _pluginAssembly = Assembly.LoadFrom(assemblyPath);
            _pluginDirectory = Path.GetDirectoryName(_pluginAssembly.Location);
        }

        /// <summary>
        /// Creates the type of the same full name from the plug-in assembly.
        /// </summary>
        public object CreateInstance(Type type)
        {
            return Activator.CreateInstance(_pluginAssembly.GetType(type.FullName, true));
        }

        public T Invoke<T>(object instance, string methodName, params object[] args)
        {
            return (T)instance.GetType().GetMethod(methodName).Invoke(instance, args);
        }

        /// <summary>
        /// Once a plug-in context exists, the object's assembly must come from the plug-in folder.
        /// </summary>
        public static void CheckAssemblyLoadContext(object instance)
        {
            var assemblyDirectory = Path.GetDirectoryName(instance.GetType().Assembly.Location);
            if (_pluginDirectory != null && !string.Equals(assemblyDirectory, _pluginDirectory, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException($"{instance.GetType().FullName} is loaded from '{assemblyDirectory}', not from the plug-in folder '{_pluginDirectory}'.");
            }
        }
    }
}
