/*
 * Checks three host-side conversions: a GUID to the 22-character IFC form, camera placement around
 * a point, and the clash highlight colour read from host options.
 */
using System;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Interop;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Navisworks.UI;
using Xunit;

namespace CalsaTo.Integrations.Navisworks.Tests
{
    public class ViewpointGeometryTests : NavisworksDocument
    {
        [Fact]
        public void IfcGuid_RoundTripsAnInstanceGuidThroughItsTwentyTwoCharacterForm()
        {
            var guid = Guid.Parse("3f2504e0-4f89-11d3-9a0c-0305e82c3301");

            var ifcGuid = IfcGuidConverter.ToIfcGuid(guid);

            Assert.Equal(22, ifcGuid.Length);
            Assert.Equal(guid, IfcGuidConverter.FromIfcGUID(ifcGuid));
            // 22 characters of 6 bits hold 132 bits, 4 more than a GUID's 128, so the first
            // character carries only 2 bits. All ones therefore gives "3" followed by 21 "$", the
            // last of the 64 symbols, and 1 gives 21 zeros followed by "1".
            Assert.Equal("3$$$$$$$$$$$$$$$$$$$$$", IfcGuidConverter.ToIfcGuid(Guid.Parse("ffffffff-ffff-ffff-ffff-ffffffffffff")));
            Assert.Equal("0000000000000000000001", IfcGuidConverter.ToIfcGuid(Guid.Parse("00000000-0000-0000-0000-000000000001")));
        }

        [Fact]
        public void LookAtPoint_BacksAPerspectiveCameraOffSoTheFrustumHeightFillsTheView()
        {
            var viewpoint = new Viewpoint { Projection = ViewpointProjection.Perspective, HeightField = Math.PI / 2 };

            // A frustum of height 10 at a field of π/2 needs a distance of 10 / (2·tan(π/4)) = 5,
            // so Z is the point's 3 plus 5, and X and Y stay at the point's values.
            new NavisworksCameraManager(viewpoint).LookAtPoint(new Common.Geometry.Vector3D(1, 2, 3), 10);

            var position = Document.CurrentViewpoint.Value.Position;
            Assert.Equal(1, position.X, 6);
            Assert.Equal(2, position.Y, 6);
            Assert.Equal(8, position.Z, 6);
        }

        [Fact]
        public void ClashHighlightColours_AreReadFromTheHostOptionsAsRgb()
        {
            LcUOption.Root.Values["tools.clash.custom_highlight_color.object1.red"] = 1.0;
            LcUOption.Root.Values["tools.clash.custom_highlight_color.object1.green"] = 0.5;
            LcUOption.Root.Values["tools.clash.custom_highlight_color.object1.blue"] = 0.0;

            // Red 1.0 becomes the high byte 0xFF, green 0.5 the middle byte 0x80, and blue 0.0 the
            // low byte.
            Assert.Equal(0xFF8000u, RootOptionsProvider.GetClashItem1HighlightingColor());
        }
    }
}
