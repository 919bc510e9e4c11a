namespace CalsaTo.Integrations.Common.Dtos.Clashes
{
    public class ClashMetadata
    {
    }
}
