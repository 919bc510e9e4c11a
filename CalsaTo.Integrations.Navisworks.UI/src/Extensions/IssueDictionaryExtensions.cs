using System;
using System.Collections.Generic;
using CalsaTo.Integrations.Common;

namespace CalsaTo.Integrations.Navisworks.UI.Extensions
{
    public static class IssueDictionaryExtensions
    {
        /// <summary>
        /// A value read from the issue with the id, or the type's default when there is none.
        /// </summary>
        public static T GetIssueDetails<T>(this Dictionary<Guid, IssueDto> issues, Guid id, Func<IssueDto, T> select)
        {
            return issues.TryGetValue(id, out var issue) ? select(issue) : default;
        }
    }
}
