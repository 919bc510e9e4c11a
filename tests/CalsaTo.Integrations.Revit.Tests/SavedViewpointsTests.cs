using System.Linq;
using System.Threading;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints.Enums;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.Tests;
using CalsaTo.Integrations.Revit.UI;
using CalsaTo.Integrations.Revit.UI.Services;
using Xunit;

namespace CalsaTo.Integrations.Revit.Tests
{
    public class SavedViewpointsTests
    {
        [Fact]
        public void TheModelsThreeDViewsAreOfferedUnderTheirFamilyFolder()
        {
            using (var session = new CalvarixTestSession())
            {
                session.SignIn(CalvarixTestSession.Anna, clientId: "calsato-integrations").GetAwaiter().GetResult();
                var capabilities = new BimServerInfoService(session.Api);
                capabilities.FillVersionInfo(CancellationToken.None).GetAwaiter().GetResult();
                var document = new Document("Riverside Clinic");
                document.AddElement(new ViewFamilyType { ViewFamily = ViewFamily.ThreeDimensional, FamilyName = "3D View" });
                var overview = document.AddElement(new View3D { Name = "{3D}" });
                var entrance = document.AddElement(new View3D { Name = "Entrance", IsPerspective = true });
                document.AddElement(new View3D { Name = "Template", IsTemplate = true });
                var application = new Application(new ControlledApplication("Autodesk Revit 2024", "2024", "20240101", "2024.2", LanguageType.English_USA)) { ActiveDocument = document };
                var uiService = new RevitApplicationUiService();
                uiService.SetApplication(application);

                var folder = Assert.Single(new SavedViewpoints(capabilities, uiService).GetSavedViewpoints());

                Assert.Equal("3D Views", folder.Name);
                Assert.Equal(SavedViewpointType.Folder, folder.Type);
                Assert.Equal(new[] { overview.UniqueId, entrance.UniqueId }, folder.Children.Select(v => v.Id));
                Assert.Equal(new[] { SavedViewpointType.Orthographic, SavedViewpointType.Perspective }, folder.Children.Select(v => v.Type).ToArray());
            }
        }
    }
}
