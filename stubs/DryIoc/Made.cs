// Stand-in for the DryIoc library, written from the calls the project makes (not the real library).
using System;
using System.Linq.Expressions;

namespace DryIoc;

/// <summary>Says how a service is made: here, by a factory expression.</summary>
public class Made
{
    public static TypedMade<T> Of<T>(Expression<Func<T>> factoryExpression) => new(factoryExpression.Compile());

    public sealed class TypedMade<T> : Made
    {
        internal TypedMade(Func<T> factory) => Factory = factory;

        internal Func<T> Factory { get; }
    }
}
