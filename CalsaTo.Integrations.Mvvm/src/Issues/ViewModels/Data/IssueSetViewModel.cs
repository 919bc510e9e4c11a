using System;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;

/// <summary>
/// An issue set of an issue. Sets with the same Guid are equal, so a set loaded again still
/// matches the one already chosen.
/// </summary>
public class IssueSetViewModel
{
    public IssueSetViewModel(Guid guid, string name)
    {
        Guid = guid;
        Name = name;
    }

    public Guid Guid { get; }

    public string Name { get; }

    public bool CanBeDeselected { get; set; }

    public override bool Equals(object obj)
    {
        return obj is IssueSetViewModel other && Guid == other.Guid;
    }

    public override int GetHashCode()
    {
        return Guid.GetHashCode();
    }
}
