using System.Collections.Generic;

namespace CalsaTo.Integrations.Mvvm.Issues.Data;

/// <summary>
/// An item of a grouped list: groups are ordered by key and titled by header. Two entries are equal
/// when their keys and items are equal, so an entry rebuilt on refresh still matches a selection.
/// </summary>
public class GroupEntry<T>
{
    public GroupEntry(int groupKey, string header = null, T item = default)
    {
        GroupKey = groupKey;
        Header = header;
        Item = item;
    }

    public int GroupKey { get; }

    public string Header { get; }

    public T Item { get; }

    public override bool Equals(object obj)
    {
        return obj is GroupEntry<T> other && GroupKey == other.GroupKey && EqualityComparer<T>.Default.Equals(Item, other.Item);
    }

    public override int GetHashCode()
    {
        return GroupKey * 397 ^ EqualityComparer<T>.Default.GetHashCode(Item);
    }
}
