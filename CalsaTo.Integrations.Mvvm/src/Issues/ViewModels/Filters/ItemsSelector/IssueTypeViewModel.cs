/*
 * Wraps an optional IssueType with a display name and sort order, and bases equality and hashing
 * on the type alone, so collection lookups such as Contains and Remove treat entries of the same
 * type as one.
 */
using System;

using CalsaTo.Integrations.Common;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector
{
    public class IssueTypeViewModel
    {
        public IssueType? IssueType { get; }

        public string Name { get; set; }

        public Int16 SortOrder { get; }

        public IssueTypeViewModel(IssueType? issueType,
            String name,
            Int16 sortOrder)
        {
            IssueType = issueType;
            Name = name;
            SortOrder = sortOrder;
        }

        /// <summary>
        /// Equality rests on the type alone, so entries that differ only in Name or SortOrder
        /// count as duplicates.
        /// </summary>
        protected bool Equals(IssueTypeViewModel other)
        {
            return IssueType == other.IssueType;
        }

        public override bool Equals(Object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact runtime type match is required, so an instance of a derived class never
            // equals a base instance, even with the same IssueType.
            if (obj.GetType() != GetType()) return false;
            return Equals((IssueTypeViewModel)obj);
        }

        public override int GetHashCode()
        {
            // The hash uses only IssueType so it agrees with Equals; a null IssueType hashes to 0,
            // as a Nullable with no value does.
            return IssueType.GetHashCode() * 397;
        }
    }
}
