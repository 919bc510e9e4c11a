/*
 * Checks that an IFC GUID built from an episode GUID plus an element id equals the episode GUID
 * with the id XORed into its last 32 bits.
 */
using System;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Revit.UI;
using Xunit;

namespace CalsaTo.Integrations.Revit.Tests
{
    public class ElementIfcGuidCreatorTests
    {
        [Fact]
        public void TheElementIdIsMixedIntoTheEpisodeGuidsLast32Bits()
        {
            const string episode = "60f91daf-3dd7-4283-a86d-24137b73f3da";

            // The suffix 0x0001e240 is element id 123456.
            var ifcGuid = ElementIfcGuidCreator.CreateIfcGuid(episode + "-0001e240");

            // 0x7b73f3da ^ 0x0001e240 = 0x7b72119a
            Assert.Equal(IfcGuidConverter.ToIfcGuid(new Guid("60f91daf-3dd7-4283-a86d-24137b72119a")), ifcGuid);
            Assert.Equal(22, ifcGuid.Length);
        }
    }
}
