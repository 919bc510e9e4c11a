/*
 * Asks Revit whether it is currently in API mode by calling two non-public static methods of the
 * loaded APIUIAPI assembly through reflection. One instance is created lazily on the first read of
 * Instance. Its constructor finds the assembly and both methods once and throws if any is missing.
 * Each IsInRevitContext call invokes the factory method and passes its result to the mode check.
 */
using System.Reflection;

namespace CalsaTo.Integrations.Revit.UI;

internal class RevitContextChecker
{
    /// <summary>
    /// GetMethods with these flags returns only static, non-public methods.
    /// </summary>
    private const BindingFlags StaticFlags = BindingFlags.Static | BindingFlags.NonPublic;
    
    private readonly MethodInfo _apiCallDepthManagerMethod;
    private readonly MethodInfo _isRevitInApiModeMethod;

    /// <summary>
    /// The default Lazy constructor is thread-safe, and an exception thrown by the constructor is
    /// cached and rethrown on later reads.
    /// </summary>
    public static RevitContextChecker Instance => Lazy.Value;

    private RevitContextChecker()
    {
        // Searches only assemblies already loaded into the current AppDomain and takes the first
        // one with this simple name.
        var uiApiAssembly = AppDomain.CurrentDomain.GetAssemblies()
            .FirstOrDefault(assembly => assembly.GetName().Name == "APIUIAPI");

        if (uiApiAssembly is null)
        {
            throw new Exception("Can not find assembly by name. Name = APIUIAPI");
        }

        // Module-level methods of the manifest module, matched below by exact name.
        var methods = uiApiAssembly.ManifestModule.GetMethods(StaticFlags);

        var isRevitInApiModeMethod =
            methods.FirstOrDefault(info => info.Name == "APICallDepthManager.isRevitInAPIMode");

        if (isRevitInApiModeMethod is null)
        {
            throw new Exception(
                "Can not find assembly method by name. Name = APICallDepthManager.isRevitInAPIMode");
        }

        var apiCallDepthManagerMethod =
            methods.FirstOrDefault(info => info.Name == "APICallDepthManager.singletonfactory");

        if (apiCallDepthManagerMethod is null)
        {
            throw new Exception(
                "Can not find assembly method by name. Name = APICallDepthManager.singletonfactory");
        }

        _apiCallDepthManagerMethod = apiCallDepthManagerMethod;
        _isRevitInApiModeMethod = isRevitInApiModeMethod;
    }

    internal bool IsInRevitContext()
    {
        var apiCallDepthManager = _apiCallDepthManagerMethod.Invoke(null, null);
        // The factory's result is the only argument, and the returned object is unboxed to bool.
        var isRevitInApiMode = (bool)_isRevitInApiModeMethod.Invoke(null, new[] { apiCallDepthManager });

        return isRevitInApiMode;
    }

    private static readonly Lazy<RevitContextChecker> Lazy = new(() => new RevitContextChecker());
}
