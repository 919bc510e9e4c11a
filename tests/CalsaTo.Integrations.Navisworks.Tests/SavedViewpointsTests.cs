/*
 * Checks how SavedViewpoints turns the document's saved viewpoint tree into server items,
 * depending on whether the server accepts orthographic views. Two folders are built: one holds a
 * perspective view and an orthographic view, the other only an orthographic view. The tree is read
 * once with orthographic support off and once with it on.
 */
using System;
using System.Linq;
using Autodesk.Navisworks.Api;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints.Enums;
using CalsaTo.Integrations.Common.Services;
using Xunit;
using SavedViewpoints = CalsaTo.Integrations.Navisworks.UI.SavedViewpoints;

namespace CalsaTo.Integrations.Navisworks.Tests
{
    public class SavedViewpointsTests : NavisworksDocument
    {
        /// <summary>
        /// Stub server capabilities where only the orthographic switch varies; the version members
        /// are fixed.
        /// </summary>
        private class Capabilities : IBimServerCapabilities
        {
            public bool IsCompatibleVersion => true;
            public Version MinimalCompatibleVersion => new Version(1, 0);
            public bool Orthographic { get; set; }
            public bool OrthographicEnabled() => Orthographic;
        }

        [Fact]
        public void GetSavedViewpoints_KeepsFoldersWithViewsAndDropsOrthographicViewsTheServerCannotTake()
        {
            var folder = new FolderItem { DisplayName = "Level 1" };
            var perspective = new Autodesk.Navisworks.Api.SavedViewpoint { DisplayName = "Lobby" };
            perspective.Viewpoint.Projection = ViewpointProjection.Perspective;
            var orthographic = new Autodesk.Navisworks.Api.SavedViewpoint { DisplayName = "Plan" };
            orthographic.Viewpoint.Projection = ViewpointProjection.Orthographic;
            folder.Children.Add(perspective);
            folder.Children.Add(orthographic);
            var onlyOrthographic = new FolderItem { DisplayName = "Sections" };
            var section = new Autodesk.Navisworks.Api.SavedViewpoint { DisplayName = "Section A" };
            section.Viewpoint.Projection = ViewpointProjection.Orthographic;
            onlyOrthographic.Children.Add(section);
            Document.SavedViewpoints.Value.Add(folder);
            Document.SavedViewpoints.Value.Add(onlyOrthographic);

            // With orthographic off, both orthographic views are dropped, and the Sections folder,
            // left empty, is dropped too. The lobby view comes out as an Image item whose id is
            // its Guid as a string.
            var result = new SavedViewpoints(new Capabilities { Orthographic = false }).GetSavedViewpoints();

            var group = Assert.Single(result);
            Assert.Equal(SavedViewpointType.Group, group.Type);
            Assert.Equal("Level 1", group.Name);
            var image = Assert.Single(group.Children);
            Assert.Equal(SavedViewpointType.Image, image.Type);
            Assert.Equal(perspective.Guid.ToString(), image.Id);

            var withOrthographic = new SavedViewpoints(new Capabilities { Orthographic = true }).GetSavedViewpoints();

            Assert.Equal(new[] { "Level 1", "Sections" }, withOrthographic.Select(g => g.Name));
            // With orthographic on, both folders stay, and the plan view, second in Level 1, is a
            // View item.
            Assert.Equal(SavedViewpointType.View, withOrthographic[0].Children[1].Type);
        }
    }
}
