/*
 * Wraps an optional issue priority with a display name and sort order for a filter selector.
 * Instances compare and hash by the priority value alone, so Name and SortOrder never affect
 * equality.
 */
using System;

using CalsaTo.Integrations.Common;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector
{
    public class IssuePriorityViewModel
    {
        public IssuePriority? IssuePriority { get; }

        public string Name { get; set; }

        public Int16 SortOrder { get; }

        public IssuePriorityViewModel(IssuePriority? issuePriority,
            String name,
            Int16 sortOrder)
        {
            IssuePriority = issuePriority;
            Name = name;
            SortOrder = sortOrder;
        }

        protected bool Equals(IssuePriorityViewModel other)
        {
            // Two instances whose priority is null compare equal.
            return IssuePriority == other.IssuePriority;
        }

        public override bool Equals(Object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The types must match exactly, so an instance of a derived type never equals a base
            // instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((IssuePriorityViewModel)obj);
        }

        public override int GetHashCode()
        {
            return IssuePriority.GetHashCode() * 397;
        }
    }
}
