// Stand-in for the DryIoc library, written from the calls the project makes (not the real library).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DryIoc;

public static class Registrator
{
    /// <summary>
    /// Registers the made type under itself, its base classes and its interfaces. With
    /// Reuse.Singleton all of them share one instance, made on the first resolve.
    /// </summary>
    public static void RegisterMany<TMadeResult>(this IRegistrator registrator, Made.TypedMade<TMadeResult> made, IReuse reuse = null)
    {
        var instance = new Lazy<object>(() => made.Factory());
        Func<object> factory = reuse == Reuse.Singleton ? () => instance.Value : () => made.Factory();
        foreach (var serviceType in ServiceTypes(typeof(TMadeResult)))
        {
            registrator.RegisterDelegate(serviceType, factory);
        }
    }

    private static IEnumerable<Type> ServiceTypes(Type type)
    {
        for (var t = type; t != null && t != typeof(object); t = t.BaseType)
        {
            yield return t;
        }
        foreach (var i in type.GetInterfaces().Where(i => i != typeof(IDisposable)))
        {
            yield return i;
        }
    }
}
