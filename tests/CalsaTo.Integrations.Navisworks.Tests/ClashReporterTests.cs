/*
 * Checks that ClashReporter summarizes each clash test in the active document by counting its
 * top-level results by status.
 */
using System.Linq;
using Autodesk.Navisworks.Api.Clash;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using Serilog;
using Xunit;

namespace CalsaTo.Integrations.Navisworks.Tests
{
    public class ClashReporterTests : NavisworksDocument
    {
        [Fact]
        public void GetClashTests_CountsTheResultsOfEachTestByStatus()
        {
            var test = new ClashTest { DisplayName = "Walls vs Ducts", Status = ClashTestStatus.Ready };
            test.Children.Add(new ClashResult { Status = ClashResultStatus.New });
            test.Children.Add(new ClashResult { Status = ClashResultStatus.New });
            test.Children.Add(new ClashResult { Status = ClashResultStatus.Approved });
            // The group counts as one clash under its own Active status, and the Resolved result
            // inside it is not counted. The totals are therefore 4 clashes: 2 new, 1 active, 1
            // approved and 0 resolved.
            var group = new ClashResultGroup { Status = ClashResultStatus.Active };
            group.Children.Add(new ClashResult { Status = ClashResultStatus.Resolved });
            test.Children.Add(group);
            // NavisworksDocument made this document active, and GetClashTests returns the test
            // added here.
            Document.GetClash().TestsData.Tests.Add(test);
            var reporter = new ClashReporter(null, new ApplicationLoggingService(HostApplication.Navisworks, new LoggerConfiguration().CreateLogger()));

            var data = reporter.GetClashTests().Single();

            Assert.Equal(test.Guid, data.Id);
            Assert.Equal("Walls vs Ducts", data.Name);
            Assert.Equal(4, data.ClashesCount);
            Assert.Equal(2, data.NewClashesCount);
            Assert.Equal(1, data.ActiveClashesCount);
            Assert.Equal(1, data.ApprovedClashesCount);
            Assert.Equal(0, data.ResolvedClashesCount);
        }
    }
}
