/*
 * Checks that a TempFilesManager can be disposed after its temp subfolder has already been
 * deleted.
 */
using System;
using System.IO;
using CalsaTo.Integrations.Revit.Plugin.OpenCdeProto;
using Xunit;

namespace CalsaTo.Integrations.Revit.Tests
{
    public class TempFilesManagerTests
    {
        [Fact]
        public void ATempFolderRemovedBeforeTheCleanupIsPassedOver()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var manager = new TempFilesManager { TempSubFolder = "tmp" };
            var tempFile = manager.GetTempFileName(Path.Combine(folder, "Clinic.rvt"), ".ifc");

            // "Clinic.rvt" in folder with ".ifc" gives folder/tmp/Clinic.ifc.
            Assert.Equal(Path.Combine(folder, "tmp", "Clinic.ifc"), tempFile);
            Directory.Delete(Path.GetDirectoryName(tempFile));
            // The test passes if Dispose does not throw.
            manager.Dispose();
            Directory.Delete(folder);
        }
    }
}
