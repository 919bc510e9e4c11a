/*
 * Checks that the link file names read from a document's saved transmission data list each placed
 * link type once and leave out types that have no instance.
 */
using Autodesk.Revit.DB;
using CalsaTo.Integrations.Revit.UI;
using Xunit;

namespace CalsaTo.Integrations.Revit.Tests
{
    public class RevitLinksTests
    {
        [Fact]
        public void ALinkPlacedTwiceIsListedOnceAndALinkNotPlacedIsLeftOut()
        {
            const string hostPath = "/models/Riverside Clinic links.rvt";
            var document = new Document("Riverside Clinic", hostPath);
            var structure = document.AddElement(new RevitLinkType { Name = "Riverside Structure.rvt" });
            var services = document.AddElement(new RevitLinkType { Name = "Riverside Services.rvt" });
            document.AddElement(new RevitLinkInstance { TypeId = structure.Id });
            // Two instances of the structure link and none of the services link.
            document.AddElement(new RevitLinkInstance { TypeId = structure.Id });
            var transmission = new TransmissionData();
            transmission.References[structure.Id] = new ExternalFileReference(ExternalFileReferenceType.RevitLink, new ModelPath("/models/Riverside Structure.rvt"));
            transmission.References[services.Id] = new ExternalFileReference(ExternalFileReferenceType.RevitLink, new ModelPath("/models/Riverside Services.rvt"));
            // The transmission data is registered in a static table under the host document's
            // path, so the finally block removes it for other tests.
            TransmissionData.Saved[hostPath] = transmission;
            try
            {
                // The single entry pairs the structure link's path with its link type.
                var (fileName, linkType) = Assert.Single(RevitApiUtilities.GetRevitLinkFileNames(document));

                Assert.Equal("/models/Riverside Structure.rvt", fileName);
                Assert.Same(structure, linkType);
            }
            finally
            {
                TransmissionData.Saved.Remove(hostPath);
            }
        }
    }
}
