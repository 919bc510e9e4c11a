/*
 * Pairs a code with the text shown for it, which ToString returns.
 */
namespace CalsaTo.Integrations.Common.Dtos
{
    public class GenericEnumDto
    {
        public string DisplayName { get; set; }
        public string Code { get; set; }

        public override string ToString() => DisplayName;
    }
}
