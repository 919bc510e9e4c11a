/*
 * Result entry for a single clash, adding the metadata built from the grid intersection, the
 * clashing items and the metric distance.
 */
using CalsaTo.Integrations.Common.Dtos.Clashes;
using CalsaTo.Integrations.Common.Dtos.Clashes.Enums;

namespace CalsaTo.Integrations.Navisworks.UI.ClashReporter
{
    public class ClashTestResultData: ClashResultDataBase
    {
        public ClashMetadata Metadata { get; set; }

    }
}
