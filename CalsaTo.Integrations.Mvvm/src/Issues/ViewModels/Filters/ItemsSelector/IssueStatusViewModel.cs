/*
 * Pairs an optional issue status with a display name and sort order for a filter selector, and
 * equality and hashing use only the status value.
 */
using System;

using CalsaTo.Integrations.Common;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector
{
    public class IssueStatusViewModel
    {
        public IssueStatus? IssueStatus { get; }

        /// <summary>
        /// This is the only mutable member, and renaming leaves equality and hash unchanged.
        /// </summary>
        public string Name { get; set; }

        public Int16 SortOrder { get; }

        public IssueStatusViewModel(IssueStatus? issueStatus,
            String name,
            Int16 sortOrder)
        {
            IssueStatus = issueStatus;
            Name = name;
            SortOrder = sortOrder;
        }

        protected bool Equals(IssueStatusViewModel other)
        {
            return IssueStatus == other.IssueStatus;
        }

        public override bool Equals(Object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((IssueStatusViewModel)obj);
        }

        public override int GetHashCode()
        {
            // A null status hashes to zero, which fits the rule that two null statuses compare
            // equal.
            return IssueStatus.GetHashCode() * 397;
        }
    }
}
