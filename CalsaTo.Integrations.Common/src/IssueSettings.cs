/*
 * Holds constant maximum lengths for issue titles and descriptions.
 */
namespace CalsaTo.Integrations.Common
{
    public class IssueSettings
    {        
        public const int TitleMaxLength = 255;
        public const int DescriptionMaxLength = 1000;        
    }
}
