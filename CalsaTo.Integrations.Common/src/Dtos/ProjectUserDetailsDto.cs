namespace CalsaTo.Integrations.Common.Dtos
{
    /// <summary>
    /// The signed-in user as a member of the current project.
    /// </summary>
    public class ProjectUserDetailsDto
    {
        public UserInfoSummaryDto userDetails { get; set; }
        public AccessLevel? accessLevel { get; set; }
    }
}
