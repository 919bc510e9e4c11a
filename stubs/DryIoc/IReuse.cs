// Stand-in for the DryIoc library, written from the calls the project makes (not the real library).
namespace DryIoc;

/// <summary>How long a registered service lives.</summary>
public interface IReuse
{
}

public static class Reuse
{
    /// <summary>One instance for the container's lifetime.</summary>
    public static readonly IReuse Singleton = new ReuseKind();

    /// <summary>A new instance on every resolve.</summary>
    public static readonly IReuse Transient = new ReuseKind();

    private sealed class ReuseKind : IReuse
    {
    }
}
