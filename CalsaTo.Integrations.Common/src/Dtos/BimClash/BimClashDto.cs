/*
 * Declares a clash data type that, as written, has no members.
 */
namespace CalsaTo.Integrations.Common.Dtos.BimClash
{
    public class BimClashDto
    {
    }
}
