using System;
using System.Collections.Generic;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.Clashes;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Navisworks.UI.Clashes;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using CalsaTo.Integrations.Navisworks.UI.Controls;
using CalsaTo.Integrations.Navisworks.UI.Extensions;
using CalsaTo.Integrations.Navisworks.UI.Services;
using Xunit;
using ClashResultStatus = CalsaTo.Integrations.Common.Dtos.Clashes.Enums.ClashResultStatus;

namespace CalsaTo.Integrations.Navisworks.Tests
{
    public class ClashGridTests
    {
        [Fact]
        public void ANewClashGoesIntoTheGridAndComesBackAsAnOpenClashIssueToCreate()
        {
            var clash = new ClashTestResultData
            {
                TestId = Guid.NewGuid(),
                Id = Guid.NewGuid(),
                DisplayName = "Clash1",
                Status = ClashResultStatus.New,
                Metadata = new ClashMetadata(new TestResultId(), new DateTime(2026, 3, 1), 0.25, new IfcElement("Level 2"), new Items(),
                    new GridIntersection { Line1 = new IfcElement("A"), Line2 = new IfcElement("3") }, new ClashPoint(1, 2, 3, 1))
            };
            var models = new List<ModelStack> { new ModelStack { Id = "stack-1", DisplayName = "Structure" } };
            // The user and issue-set lookups are empty, so the sync built below is expected to be
            // a new issue (InCalvarix is false).
            var row = new ClashTestToClashTestRowDataConverter(null)
                .Convert(clash, models, "Walls vs Ducts", null, new Dictionary<long, UserNameDto>(), new List<IssueSetDto>());
            var dataSet = new TestsAndClashesDataSet();

            new TestAndClashDataSetLoaderService().PopulateTestResultsDataSet(dataSet, new List<ClashTestRowData> { row });
            // The clash's row is the second row of the Clashes table, so the loader writes one
            // other row ahead of it.
            var clashRow = dataSet.Tables["Clashes"].Rows[1];
            var sync = clashRow.ToClashSync(null, clash, null);

            Assert.Equal("Level 2", clashRow["Level"]);
            // The two grid lines are joined with a hyphen: "A" and "3" give "A-3".
            Assert.Equal("A-3", clashRow["GridIntersection"]);
            // A missing due date is stored in the data row as DBNull, not null.
            Assert.Equal(DBNull.Value, clashRow["CalvarixDueDate"]);
            Assert.False(sync.InCalvarix);
            Assert.Equal(IssueStatus.Open, sync.Status);
            Assert.Equal(IssueType.Clash, sync.Type);
            Assert.Equal(IssuePriority.LOW, sync.Priority);
            Assert.Null(sync.DueDate);
            Assert.Equal(ClashResultStatus.New, sync.NavisworksStatusNew);
            // The models list is handed on by reference and is not copied.
            Assert.Same(models, sync.Models);
            Assert.Equal("Clash1", sync.CalvarixTitle);
        }
    }
}
