/*
 * Reads clash tests and their results from the main Navisworks document, turns them into DTOs, and
 * drives the Clash Detective pane to show a chosen result. Every test query starts in
 * GetNavisworksClashTests, which throws when no model is loaded or no clash data exists.
 * GetClashTests summarises each test with per-status counters. GetClashTestResults walks one
 * test's children in batches on the UI thread and builds metadata from the nearest grid
 * intersection, the clashing items and a metric distance. Status values are translated both ways
 * between the Navisworks enum and the DTO enum by two switches that are exact inverses of each
 * other.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Api.Plugins;

using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.Clashes;
using CalsaTo.Integrations.Common.Dtos.Clashes.Enums;
using CalsaTo.Integrations.Common.Extensions;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Common.UI.Properties;
using CalsaTo.Integrations.Navisworks.UI.Clashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Model = CalsaTo.Integrations.Navisworks.UI.Clashes.Model;


namespace CalsaTo.Integrations.Navisworks.UI.ClashReporter
{
    public class ClashReporter : IClashReporter
    {
        /// <summary>
        /// Supplies the UI-thread dispatcher that GetClashTestResults uses for the test lookup and
        /// for each batch of results.
        /// </summary>
        private readonly AbstractApplicationUiService _applicationUiService;
        private readonly IApplicationLoggingService _applicationLoggingService;

        public ClashReporter(
            AbstractApplicationUiService applicationUiService,
            IApplicationLoggingService applicationLoggingService)
        {
            _applicationUiService = applicationUiService;
            _applicationLoggingService = applicationLoggingService;
        }

        /// <summary>
        /// Builds one ClashTestData per test, in the order of the Tests collection; a test whose
        /// Children is null keeps every count at zero.
        /// </summary>
        public List<ClashTestData> GetClashTests()
        {
            var testsDataToReturn = new List<ClashTestData>();

            var tests = GetNavisworksClashTests();
            foreach (SavedItem test in tests)
            {
                _applicationLoggingService.LogDebug("Get data for test: " + test.DisplayName);

                // Each saved item in Tests is cast straight to ClashTest, so an item of any other
                // type throws InvalidCastException here.
                var t = (ClashTest) test;
                var testDataToReturn = new ClashTestData
                {
                    Id = t.Guid,
                    Name = t.DisplayName,
                    Status = ConvertClashTestStatus(t.Status)
                };

                if (t.Children != null)
                {
                    // ClashesCount counts every child, while the counters below use raw Navisworks
                    // statuses, not converted DTO ones: children New, New, Approved give
                    // ClashesCount 3, NewClashesCount 2 and ApprovedClashesCount 1, although
                    // ConvertClashResultStatus would call them Void, Void and Closed.
                    testDataToReturn.ClashesCount = t.Children.Count;

                    foreach (SavedItem item in t.Children)
                    {
                        switch (((IClashResult) item).Status)
                        {
                            case Autodesk.Navisworks.Api.Clash.ClashResultStatus.New:
                                testDataToReturn.NewClashesCount++;
                                break;
                            case Autodesk.Navisworks.Api.Clash.ClashResultStatus.Active:
                                testDataToReturn.ActiveClashesCount++;
                                break;
                            case Autodesk.Navisworks.Api.Clash.ClashResultStatus.Reviewed:
                                testDataToReturn.ReviewedClashesCount++;
                                break;
                            case Autodesk.Navisworks.Api.Clash.ClashResultStatus.Approved:
                                testDataToReturn.ApprovedClashesCount++;
                                break;
                            case Autodesk.Navisworks.Api.Clash.ClashResultStatus.Resolved:
                                testDataToReturn.ResolvedClashesCount++;
                                break;
                        }
                    }
                }

                testsDataToReturn.Add(testDataToReturn);
            }

            return testsDataToReturn;
        }

        /// <summary>
        /// Returns an empty list when the test is missing or has no children. Otherwise ClashResult
        /// children become ClashTestResultData with metadata, ClashResultGroup children become
        /// ClashTestGroupResultData with their unconverted distance, and a child of any other type
        /// is skipped.
        /// </summary>
        public List<ClashResultDataBase> GetClashTestResults(Guid testGuid)
        {
            var results = new List<ClashResultDataBase>();

            ClashTest clashTest = null;
            try
            {
                _applicationUiService.UiThreadDispatcher.Invoke(() =>
                {
                    // The lookup runs on the UI thread and assigns the captured local, which is
                    // then read back on the calling thread.
                    clashTest = (ClashTest) GetNavisworksClashTests().FirstOrDefault(i => i.Guid == testGuid);
                });

                if (clashTest == null || clashTest.Children.Count == 0)
                {
                    return results;
                }

                // Children are copied to a list and passed to SplitToChunks with a size of 200,
                // which bounds how much work each blocking dispatcher call does.
                var batches = clashTest.Children
                    .ToList()
                    .SplitToChunks(200);

                foreach (var batch in batches)
                {
                    // Add the results to the list in a single thread as per Navisworks API documentation recommendation
                    // Add a delay in-between batches to give some time to UI to responds and give up control
                    _applicationUiService.UiThreadDispatcher.Invoke(() =>
                    {
                        foreach (var item in batch)
                        {
                            _applicationLoggingService.LogDebug("Get data for test result: " + item.DisplayName);

                            // Each child is disposed once its values are read, so the DTOs keep
                            // only those values and never the SavedItem itself.
                            using (item)
                            {
                                if (item is ClashResult result)
                                {
                                    results.Add(new ClashTestResultData
                                    {

                                        TestId = testGuid,
                                        Id = result.Guid,
                                        AssignedTo = result.AssignedTo,
                                        Description = result.Description,
                                        DisplayName = result.DisplayName,
                                        Status = ConvertClashResultStatus(result.Status),
                                        Metadata = CreateClashTestResultMetadata(clashTest, result),
                                    });
                                }
                                else if (item is ClashResultGroup group)
                                {
                                    results.Add(new ClashTestGroupResultData
                                    {
                                        TestId = testGuid,
                                        Id = group.Guid,
                                        AssignedTo = group.AssignedTo,
                                        Description = group.Description,
                                        DisplayName = group.DisplayName,
                                        Distance = group.Distance,
                                        Status = ConvertClashResultStatus(group.Status)
                                    });
                                }
                            }
                        }
                    });

                    // The pause happens on the calling thread, outside the dispatcher call, after
                    // every batch including the last.
                    Thread.Sleep(10);
                }

                return results;
            }
            finally
            {
                // Disposes the test on every exit path, including the early empty return and an
                // exception thrown inside a batch.
                clashTest?.Dispose();
            }
        }

        public List<Model> GetSelectionAModels(Guid testGuid)
        {
            // A null result of the cast is allowed in a using statement; Dispose is then skipped
            // and null is returned, so callers can tell a missing test (null) from a selection
            // with no models (empty list).
            using (var test =
                   (ClashTest) GetNavisworksClashTests().FirstOrDefault(i => i.Guid == testGuid))
            {
                if (test == null)
                {
                    return null;
                }

                _applicationLoggingService.LogDebug("Start getting SelectionA items");
                var result = GetSelectionModels(test.SelectionA);
                _applicationLoggingService.LogDebug("Finish getting SelectionA items");

                return result;
            }
        }

        /// <summary>
        /// Same as GetSelectionAModels but for SelectionB, with the same null rules.
        /// </summary>
        public List<Model> GetSelectionBModels(Guid testGuid)
        {
            using (var test =
                   (ClashTest) GetNavisworksClashTests().FirstOrDefault(i => i.Guid == testGuid))
            {
                if (test == null)
                {
                    return null;
                }

                _applicationLoggingService.LogDebug("Start getting SelectionB items");
                var result = GetSelectionModels(test.SelectionB);
                _applicationLoggingService.LogDebug("Finish getting SelectionB items");

                return result;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException before touching any clash state if the Clash Detective
        /// pane cannot be found or loaded. The current test is set first, then the current issue,
        /// and the result view is loaded last from that issue.
        /// </summary>
        public void SetClashResult(SavedItem clashTest, SavedItem clashResult)
        {
            TryActivateClashDockPanel();

            // The three interop handles are disposed when the block ends, in reverse order of
            // creation.
            using (var activeInstance = LcOpState.GetActiveInstance())
            using (var clashResultHighlighter = LcClClashResultHighlighter.GetInstance(activeInstance))
            using (var currentIssue = LcClCurrentIssue.GetInstance(activeInstance))
            {
                currentIssue.SetCurrentTest(clashTest as ClashTest);
                currentIssue.SetCurrentIssueFromSavedItem(clashResult, 0, false);
                clashResultHighlighter.LoadCurrentResultView();
            }
        }

        /// <summary>
        /// Resolves both GUIDs in the active document's clash data and disposes both resolved items
        /// after the view has been loaded.
        /// </summary>
        public void SetClashResult(Guid clashTestGuid, Guid clashResultGuid)
        {
            var doc = Application.ActiveDocument;
            using (var clashTest = doc.GetClash().TestsData.ResolveGuid(clashTestGuid))
            using (var clashResult = doc.GetClash().TestsData.ResolveGuid(clashResultGuid))
            {
                SetClashResult(clashTest, clashResult);
            }
        }

        /// <summary>
        /// Exact inverse of ConvertClashResultStatus: DTO New goes to Active, Closed to Approved,
        /// Void to New, Void_Closed to Resolved and Open to Reviewed, so a round trip returns the
        /// starting value. Any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public Autodesk.Navisworks.Api.Clash.ClashResultStatus ConvertToNavisworksClashResultStatus(Common.Dtos.Clashes.Enums.ClashResultStatus status)
        {
            switch (status)
            {
                case Common.Dtos.Clashes.Enums.ClashResultStatus.New:
                    return Autodesk.Navisworks.Api.Clash.ClashResultStatus.Active;
                case Common.Dtos.Clashes.Enums.ClashResultStatus.Closed:
                    return Autodesk.Navisworks.Api.Clash.ClashResultStatus.Approved;
                case Common.Dtos.Clashes.Enums.ClashResultStatus.Void:
                    return Autodesk.Navisworks.Api.Clash.ClashResultStatus.New;
                case Common.Dtos.Clashes.Enums.ClashResultStatus.Void_Closed:
                    return Autodesk.Navisworks.Api.Clash.ClashResultStatus.Resolved;
                case Common.Dtos.Clashes.Enums.ClashResultStatus.Open:
                    return Autodesk.Navisworks.Api.Clash.ClashResultStatus.Reviewed;
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }

        /// <summary>
        /// Gathers everything ClashTestResultData.Metadata holds for one ClashResult. The grid
        /// intersection nearest the clash centre feeds both the level part and the grid part, and
        /// both are null when the document has no grids or no active grid system.
        /// </summary>
        private Common.Dtos.Clashes.ClashMetadata CreateClashTestResultMetadata(
            ClashTest nwTest,
            ClashResult nwResult)
        {
            _applicationLoggingService.LogDebug("Creating clash test result metadata for " + nwResult.DisplayName);

            var aTest = new TestResultId
            {
                Id = nwTest.Guid,
                Name = nwTest.DisplayName
            };

            var gridIntersection = GetGridIntersection(nwResult.Center);

            var levelClashResult = GetLevelClashResult(gridIntersection);
            var gridIntersectionClashResult = GetGridIntersectionClashResult(gridIntersection);
            var itemsClashResult = GetItemsClashResult(nwResult);
            // Distance is scaled from document units to meters: in a millimeter document 25
            // becomes 25 × 0.001 = 0.025.
            var distanceMetric = nwResult.Distance * UnitConversion.ScaleFactor(Application.ActiveDocument.Units, Units.Meters);

            var clashPoint = GetMetricClashPoint(nwResult.Center);

            // CreatedTime is read through .Value and converted to UTC before it is stored.
            return new Common.Dtos.Clashes.ClashMetadata
            (
                aTest,
                nwResult.CreatedTime.Value.ToUniversalTime(),
                distanceMetric,
                levelClashResult,
                itemsClashResult,
                gridIntersectionClashResult,
                clashPoint
            );
        }

        /// <summary>
        /// Finds the Clash Detective pane by plugin id and loads it, falling back to an already
        /// loaded instance when TryLoadPlugin returns null. It activates the pane only when hidden,
        /// and throws InvalidOperationException when Plugins is null, the record is missing or no
        /// loaded instance exists.
        /// </summary>
        private void TryActivateClashDockPanel()
        {
            if (!(Application.Plugins?.FindPlugin("ClashDockPane.Navisworks") is DockPanePluginRecord pane))
            {
                throw new InvalidOperationException("Cannot find the Clash Detective plugin");
            }

            var loadedPane = pane.TryLoadPlugin() ?? pane.LoadedPlugin;
            if (loadedPane == null)
            {
                throw new InvalidOperationException("Cannot load the Clash Detective plugin");
            }

            if (!loadedPane.Visible)
            {
                loadedPane.ActivatePane();
            }
        }

        /// <summary>
        /// Returns null for a null selection. Only selected items that have a model are expanded,
        /// and each node found is copied into a new Model carrying just Guid and FileName.
        /// </summary>
        private List<Model> GetSelectionModels(ClashSelection selection)
        {
            if (selection == null)
            {
                return null;
            }

            return selection.Selection
                .GetSelectedItems()
                .Where(selectedItem => selectedItem.HasModel)
                .SelectMany(GetModelsForClash)
                .Select(i => new Model
                {
                    Guid = i.Guid,
                    FileName = i.FileName
                })
                .ToList();
        }


        /// <summary>
        /// Returns null when there is no intersection, so the metadata then has no level.
        /// </summary>
        private IfcElement GetLevelClashResult(Autodesk.Navisworks.Api.GridIntersection gridIntersection)
        {
            if (gridIntersection == null)
            {
                return null;
            }

            return new IfcElement
            {
                Name = gridIntersection?.Level.DisplayName,
            };
        }

        /// <summary>
        /// Each side is filled only when the result has that item. An empty InstanceGuid leaves
        /// IfcGuid null; any other GUID is converted to IFC form by IfcGuidConverter.
        /// </summary>
        private Items GetItemsClashResult(ClashResult clashResult)
        {
            var items = new Items();

            if (clashResult.Item1 != null)
            {
                items.Item1 = new Item
                {
                    IfcGuid = clashResult.Item1.InstanceGuid == Guid.Empty ? null : IfcGuidConverter.ToIfcGuid(clashResult.Item1.InstanceGuid),
                    Name = clashResult.Item1?.DisplayName,

                };
            }

            if (clashResult.Item2 != null)
            {
                items.Item2 = new Item
                {
                    IfcGuid = clashResult.Item2.InstanceGuid == Guid.Empty ? null : IfcGuidConverter.ToIfcGuid(clashResult.Item2.InstanceGuid),
                    Name = clashResult.Item2?.DisplayName,
                };
            }

            return items;
        }

        /// <summary>
        /// Names the two grid lines that cross at the intersection; a null intersection gives null.
        /// </summary>
        private Common.Dtos.Clashes.GridIntersection GetGridIntersectionClashResult(Autodesk.Navisworks.Api.GridIntersection gridIntersection)
        {
            if (gridIntersection == null)
            {
                return null;
            }

            return new Common.Dtos.Clashes.GridIntersection
            {
                Line1 = new IfcElement(gridIntersection?.Line1.DisplayName),
                Line2 = new IfcElement(gridIntersection?.Line2.DisplayName),
            };
        }

        /// <summary>
        /// Reads MainDocument and throws when no model is loaded; returns null when Grids or
        /// ActiveSystem is null.
        /// </summary>
        private static Autodesk.Navisworks.Api.GridIntersection GetGridIntersection(Point3D centerPoint)
        {
            Document doc = Autodesk.Navisworks.Api.Application.MainDocument;
            if (doc == null || doc.IsClear)
            {
                throw new InvalidOperationException(Resources.ERROR_NO_MODEL_LOADED);
            }

            return doc.Grids?.ActiveSystem?.ClosestIntersection(centerPoint);
        }

        /// <summary>
        /// Passes the raw document-unit coordinates together with the meter scale factor, so
        /// ClashPoint receives the factor rather than converted coordinates.
        /// </summary>
        private ClashPoint GetMetricClashPoint(Point3D clashPoint)
        {
            return new ClashPoint(
                clashPoint.X,
                clashPoint.Y,
                clashPoint.Z,
                UnitConversion.ScaleFactor(Application.ActiveDocument.Units, Units.Meters));
        }

        /// <summary>
        /// Navisworks New maps to Void and Active maps to New, so the names do not line up one to
        /// one. A status outside these five throws InvalidOperationException with a formatted
        /// message.
        /// </summary>
        private static Common.Dtos.Clashes.Enums.ClashResultStatus ConvertClashResultStatus(Autodesk.Navisworks.Api.Clash.ClashResultStatus nwResultStatus)
        {
            switch (nwResultStatus)
            {
                case Autodesk.Navisworks.Api.Clash.ClashResultStatus.Active:
                    return Common.Dtos.Clashes.Enums.ClashResultStatus.New;
                case Autodesk.Navisworks.Api.Clash.ClashResultStatus.Approved:
                    return Common.Dtos.Clashes.Enums.ClashResultStatus.Closed;
                case Autodesk.Navisworks.Api.Clash.ClashResultStatus.New:
                    return Common.Dtos.Clashes.Enums.ClashResultStatus.Void;
                case Autodesk.Navisworks.Api.Clash.ClashResultStatus.Resolved:
                    return Common.Dtos.Clashes.Enums.ClashResultStatus.Void_Closed;
                case Autodesk.Navisworks.Api.Clash.ClashResultStatus.Reviewed:
                    return Common.Dtos.Clashes.Enums.ClashResultStatus.Open;
                default:
                    throw new InvalidOperationException(
                        string.Format(Resources.ERROR_UNRECOGNISED_STATUS, nwResultStatus.ToString()));
            }
        }

        /// <summary>
        /// Maps four test statuses by the same name; any other value throws
        /// InvalidOperationException.
        /// </summary>
        private static Common.Dtos.Clashes.Enums.ClashTestStatus ConvertClashTestStatus(Autodesk.Navisworks.Api.Clash.ClashTestStatus status)
        {
            switch (status)
            {
                case Autodesk.Navisworks.Api.Clash.ClashTestStatus.Compacted:
                    return Common.Dtos.Clashes.Enums.ClashTestStatus.Compacted;
                case Autodesk.Navisworks.Api.Clash.ClashTestStatus.Compacting:
                    return Common.Dtos.Clashes.Enums.ClashTestStatus.Compacting;
                case Autodesk.Navisworks.Api.Clash.ClashTestStatus.Ready:
                    return Common.Dtos.Clashes.Enums.ClashTestStatus.Ready;
                case Autodesk.Navisworks.Api.Clash.ClashTestStatus.Running:
                    return Common.Dtos.Clashes.Enums.ClashTestStatus.Running;
                default:
                    throw new InvalidOperationException(
                        string.Format(Resources.ERROR_UNRECOGNISED_STATUS, status.ToString()));
            }
        }

        /// <summary>
        /// Throws with separate messages when no model is loaded and when clash data is missing; it
        /// then calls GetClash a second time to return Tests.
        /// </summary>
        private static SavedItemCollection GetNavisworksClashTests()
        {
            Document doc = Autodesk.Navisworks.Api.Application.MainDocument;
            if (doc == null || doc.IsClear)
            {
                throw new InvalidOperationException(Resources.ERROR_NO_MODEL_LOADED);
            }

            if (doc.GetClash()?.TestsData == null)
            {
                throw new InvalidOperationException(Resources.ERROR_NO_CLASH_TEST_EXECUTED);
            }

            return doc.GetClash().TestsData.Tests;
        }

        /// <summary>
        /// Recursively finds the nodes that stand for models. An item that has a model and at least
        /// one child without a model is reported itself: a root item uses its Model's file name and
        /// GUID, and a nested item uses its DisplayName and InstanceGuid. Otherwise the search
        /// descends into the children that have a model. An item whose children all have models is
        /// therefore replaced by them, and a childless item adds nothing.
        /// </summary>
        private static List<Model> GetModelsForClash(ModelItem item)
        {
            var list = new List<Model>();

            if (item.HasModel)
            {
                if (item.Children.Any(i => !i.HasModel))
                {
                    list.Add(new Model
                    {
                        FileName = item.Parent == null ? item.Model.FileName : item.DisplayName,
                        Guid = item.Parent == null ? item.Model.Guid : item.InstanceGuid
                    });
                    return list;
                }
            }

            var children = item.Children.Where(i => i.HasModel);

            foreach (var child in children)
            {
                list.AddRange(GetModelsForClash(child));
            }

            return list;
        }
    }
}
