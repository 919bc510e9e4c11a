/*
 * Wraps a user and an optional access level. Equality and the hash code use only userInfo.userId,
 * so two entries for the same user with different access levels count as equal. In a HashSet or
 * Distinct, only one of them is kept.
 */
using System;
using CalsaTo.Integrations.Common.Dtos;

namespace CalsaTo.Integrations.Common
{
    public class SharedUser : IEquatable<SharedUser>
    {
        public SharedUser()
        {
        }

        public SharedUser(UserInfo userInfo)
        {
            this.userInfo = userInfo;
        }

        /// <summary>
        /// Copies both the user and the access level. The UserInfo-only constructor leaves
        /// accessLevel null.
        /// </summary>
        public SharedUser(AccessControlEntry accessControlEntry)
        {
            userInfo = accessControlEntry.userInfo;
            accessLevel = accessControlEntry.accessLevel;
        }

        public UserInfo userInfo { get; set; }
        public AccessLevel? accessLevel { get; set; }

        public bool Equals(SharedUser that)
        {
            // Both instances need a non-null userInfo, because its userId is read on each side.
            return that != null && that.userInfo.userId == userInfo.userId;
        }
            

        public override bool Equals(object obj)
        {
            return Equals(obj as SharedUser);
        }

        public override int GetHashCode()
        {
            return userInfo.userId.GetHashCode();
        }
    }
}
