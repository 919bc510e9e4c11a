using System;

namespace CalsaTo.Integrations.Mvvm.Issues.Data;

/// <summary>
/// An issue set as the filter lists it; sets sort by name. Models of the same type and id are
/// equal.
/// </summary>
public class IssueSetModel : IComparable<IssueSetModel>
{
    public IssueSetModel(Guid? id, string name)
    {
        Id = id;
        Name = name;
    }

    public Guid? Id { get; }

    public string Name { get; }

    public virtual int CompareTo(IssueSetModel other)
    {
        return other == null ? 1 : string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
    }

    public override bool Equals(object obj)
    {
        return obj != null && obj.GetType() == GetType() && Id == ((IssueSetModel)obj).Id;
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }
}
