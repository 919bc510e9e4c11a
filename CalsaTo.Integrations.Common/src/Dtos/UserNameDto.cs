/*
 * Holds a user's ids, an isAssignable flag and the name to show, which ToString returns.
 */
namespace CalsaTo.Integrations.Common.Dtos
{
    public class UserNameDto
    {
        public long userId { get; set; }
        public long organizationId { get; set; }
        public bool isAssignable { get; set; }
        public string DisplayName { get; set; }

        public override string ToString() => DisplayName;
    }
}
