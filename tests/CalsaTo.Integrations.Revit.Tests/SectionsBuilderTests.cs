/*
 * Checks how a section box becomes clipping planes: outward normals, feet converted to metres,
 * shared-coordinate offsets applied, and planes that cut none of the model's elements dropped.
 */
using System.Linq;
using Autodesk.Revit.DB;
using CalsaTo.Integrations.Revit.UI.Sectioning;
using Xunit;

namespace CalsaTo.Integrations.Revit.Tests
{
    public class SectionsBuilderTests
    {
        /// <summary>
        /// Metres per foot.
        /// </summary>
        private const double Feet = 0.3048;

        [Fact]
        public void ASectionBoxBecomesOutwardPlanesInMetresAndPlanesThatCutNothingAreDropped()
        {
            var document = new Document("Clinic");
            // The project sits 100 ft east and 10 ft up, so shared positions add 100 to x and 10
            // to z.
            document.ActiveProjectLocation.Position = new ProjectPosition(100, 0, 10, 0);
            // The model reaches from (0,0,0) to (20,20,20) feet; the box cuts it at x = 10 only.
            var walls = new Category { Id = new ElementId(-2000011), Name = "Walls" };
            document.Settings.Categories.Add(walls);
            document.AddElement(new FamilyInstance { Category = walls, BoundingBox = new BoundingBoxXYZ { Min = new XYZ(0, 0, 0), Max = new XYZ(20, 20, 20) } });
            var box = new BoundingBoxXYZ { Min = new XYZ(-5, -5, -5), Max = new XYZ(10, 30, 30) };

            var planes = new RevitToCalvarixSectionsBuilder().BuildClippingPlanes(document, box);

            var plane = Assert.Single(planes);
            Assert.Equal(1, plane.Normal.X.Value, 9);
            Assert.Equal(0, plane.Normal.Y.Value, 9);
            // (10 + 100) × 0.3048 = 33.528 m, the box's maximum x in shared coordinates.
            Assert.Equal((10 + 100) * Feet, plane.Position.X.Value, 9);
            Assert.Equal((30 + 10) * Feet, plane.Position.Z.Value, 9);

            var all = new RevitToCalvarixSectionsBuilder { FilterRedundantPlanes = false, SkipSharedCoordinatesHandling = true }.BuildClippingPlanes(document, box);
            Assert.Equal(6, all.Count);
            // Unfiltered planes come as the three maximum faces with outward normals, then the
            // three minimum ones; all[3] is the minimum x face at -5 ft, with no offset.
            Assert.Equal(new[] { 1d, 0, 0, -1, 0, 0 }, all.Select(p => p.Normal.X.Value));
            Assert.Equal(-5 * Feet, all[3].Position.X.Value, 9);
        }
    }
}
