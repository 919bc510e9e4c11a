/*
 * Result entry for a clash group, adding its distance in document units, unconverted.
 */
using CalsaTo.Integrations.Common.Dtos.Clashes;

namespace CalsaTo.Integrations.Navisworks.UI.ClashReporter
{
    public class ClashTestGroupResultData: ClashResultDataBase
    {
        public double Distance { get; set; }

    }
}
