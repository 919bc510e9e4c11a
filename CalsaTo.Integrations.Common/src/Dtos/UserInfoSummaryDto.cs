/*
 * Holds a user's organisation id and a user id that may be null.
 */
namespace CalsaTo.Integrations.Common.Dtos
{
    public class UserInfoSummaryDto
    {
        public long? userId { get; set; }
        public long organizationId { get; set; }
    }
}
