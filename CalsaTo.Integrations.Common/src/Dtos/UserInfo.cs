/*
 * Describes a user: user and organisation ids, organisation name, first and last name, title and
 * an isAssignable flag.
 */
namespace CalsaTo.Integrations.Common.Dtos
{
    public class UserInfo
    {
        public long userId { get; set; }
        public long organizationId { get; set; }
        public string organizationName { get; set; }
        public string userFirstName { get; set; }
        public string userLastName { get; set; }
        public string title { get; set; }
        public bool isAssignable { get; set; }
    }
}
