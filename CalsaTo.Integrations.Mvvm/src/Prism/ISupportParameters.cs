/*
 * Contravariant in T, so an implementer accepting a base parameter type also serves derived ones.
 */
namespace CalsaTo.Integrations.Mvvm.Prism;

public interface ISupportParameters<in T>
{
    void SetParameters(T parameters);
}
