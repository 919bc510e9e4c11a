using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Properties;

#nullable enable

namespace CalsaTo.Integrations.Revit.UI
{
    public class RevitApiUtilities
    {
        public static View3D? FindView3DByTitle(Document doc, string title)
        {
            string titleInternal = Resources.REVIT_VIEW_NAME_API_PREFIX + title;
            return new FilteredElementCollector(doc)
                    .OfClass(typeof(View3D))
                    .Cast<View3D>()
                    .FirstOrDefault(v => v.Title == titleInternal);
        }

        public static UIView? GetUiViewByView(UIDocument uiDocument, View view)
        {
            IList<UIView> uiViews = uiDocument?.GetOpenUIViews();
            if (uiViews == null)
            {
                return null;
            }

            return uiViews.FirstOrDefault(v => Equals(v.ViewId, view?.Id));
        }

        private static IEnumerable<RevitLinkInstance> GetRevitLinks(Document hostDocument)
        {
            var collector = new FilteredElementCollector(hostDocument);
            collector.OfClass(typeof(RevitLinkInstance));

            foreach (RevitLinkInstance link in collector)
            {
                yield return link;
            }
        }

        public static IEnumerable<Document> GetRevitLinkDocuments(Document hostDocument)
        {
            return GetRevitLinks(hostDocument)
                   .Select(link => link.GetLinkDocument())
                   .Where(doc => doc != null);
        }

        public static List<(string linkedFileName, RevitLinkType linkedDocument)> GetRevitLinkFileNames(Document hostDocument)
        {
            var dictionaryLinkType = GetRevitLinks(hostDocument)
                .Select(link => link.GetTypeId())
                .Distinct()
                .Select(id => hostDocument.GetElement(id) as RevitLinkType)
                .ToDictionary(
                              linkType => GetValue(linkType.Id),
                              linkType => linkType);

            string transactionFileName = hostDocument.PathName;
            TransmissionData transData = TransmissionData.ReadTransmissionData(ModelPathUtils.ConvertUserVisiblePathToModelPath(transactionFileName));
            var linkIds = transData.GetAllExternalFileReferenceIds();
            var result = new List<(string linkedFileName, RevitLinkType linkedDocument)>();
            foreach (ElementId linkId in linkIds)
            {
                ExternalFileReference linkReference = transData.GetLastSavedReferenceData(linkId);
                if (linkReference.ExternalFileReferenceType !=
                    ExternalFileReferenceType.RevitLink)
                {
                    continue;
                }

                ModelPath modelPath = linkReference.GetPath();
                string userPath = ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath);
                if (!dictionaryLinkType.TryGetValue(GetValue(linkId), out RevitLinkType linkedDocument))
                {
                    continue;
                }

                string linkedName = linkedDocument.Name;
                string userPathModified = userPath;
                if (!userPathModified.EndsWith(linkedName, StringComparison.InvariantCultureIgnoreCase))
                {
                    string extension = Path.GetExtension(userPath);
                    userPathModified = Path.ChangeExtension(userPathModified, null);
                    if (0 != string.Compare(extension, ".rvt", StringComparison.InvariantCultureIgnoreCase) ||
                        !userPathModified.EndsWith(linkedName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        throw new InvalidOperationException("Can't determine correct file name for modified one: '" + userPath + "'");
                    }
                }

                result.Add((userPathModified, linkedDocument));
            }

            return result;
        }

        private static long GetValue(ElementId elementId)
        {
#if REVIT2024_OR_GREATER
            return elementId.Value;
#else
            return elementId.IntegerValue;
#endif
        }

        public static string GetCloudModelLocalCacheFilePath(Document doc, string revitYearNumber)
        {
            string fileExt = Path.GetExtension(doc.PathName);
            if (!doc.IsModelInCloud)
            {
                throw new ArgumentException("Document with the model from cloud should be specified.\n" +
                                            "Path for the passed document: " + doc.PathName);
            }

            var cloudModelPath = doc.GetCloudModelPath();

            string cacheFilePath = Environment.GetEnvironmentVariable("LOCALAPPDATA")!;
            if (string.IsNullOrEmpty(cacheFilePath))
            {
                throw new Exception("Environment variable %LOCALAPPDATA% is not defined");
            }

            cacheFilePath = Path.Combine(cacheFilePath,
                                         $@"Autodesk\Revit\Autodesk Revit {revitYearNumber}" +
                                         @"\CollaborationCache");

            int folderPathLength = cacheFilePath.Length;
            string fileName = cloudModelPath.GetModelGUID() + fileExt;
            var filePaths = Directory.GetFiles(cacheFilePath, fileName,
                                               SearchOption.AllDirectories)
                                     .Where(filePath => filePath.IndexOf(@"CentralCache",
                                                                         folderPathLength)
                                                        == -1)
                                     .ToArray();
            if (!filePaths.Any())
            {
                throw new Exception($"Unable to find local cache for RVT file: {doc.PathName}");
            }

            string localCacheFilePath = filePaths[0];
            if (!File.Exists(localCacheFilePath))
            {
                throw new Exception($"Local cached file for cloud model missed.\n" +
                                    $"Cloud path: {doc.PathName}\n" +
                                    $"Missed local cache file path: {localCacheFilePath}");
            }

            return localCacheFilePath;
        }

        public static bool IsFileOnDisk(string revitPathName)
        {
            ModelPath modelPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(revitPathName);
            bool isFileOnDisk = modelPath is FilePath && modelPath.IsValidObject;
            if (isFileOnDisk)
            {
                isFileOnDisk = !modelPath.ServerPath && !modelPath.CloudPath;
            }

            return isFileOnDisk;
        }

        public static bool IsFileInCloud(string revitPathName)
        {
            ModelPath modelPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(revitPathName);
            return modelPath.IsValidObject && modelPath.CloudPath;
        }

        public static FilteredElementCollector GetElementsCollectorByDocumentCategories(Document document)
        {
            var categories = document.Settings.Categories;
            var elementFilters = new List<ElementFilter>();
            foreach (Category category in categories)
            {
                elementFilters.AddRange(GetElementFiltersByAvailableCategories(document, category));
            }

            using (FilteredElementCollector collector = new FilteredElementCollector(document))
            {
                FilteredElementCollector elementsToExclude = collector.WhereElementIsNotElementType()
                                                                      .WhereElementIsViewIndependent()
                                                                      .WherePasses(new LogicalOrFilter(
                                                                                       (IList<ElementFilter>)
                                                                                       new List<ElementFilter>
                                                                                       {
                                                                                           new
                                                                                           ElementCategoryFilter(BuiltInCategory.OST_ColorFillSchema),
                                                                                           new
                                                                                           ElementCategoryFilter(BuiltInCategory.OST_Viewers),
                                                                                           new
                                                                                           ElementCategoryFilter(BuiltInCategory.OST_Cameras),
                                                                                           new
                                                                                           ElementCategoryFilter(BuiltInCategory.OST_Views),
                                                                                           new
                                                                                           ElementCategoryFilter(BuiltInCategory.OST_Sheets),
                                                                                           new
                                                                                           ElementCategoryFilter(BuiltInCategory.OST_ColorFillLegends),
                                                                                           new
                                                                                           ElementCategoryFilter(BuiltInCategory.OST_Schedules),
                                                                                           new
                                                                                           ElementClassFilter(typeof(BasePoint)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(Dimension)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(Family)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(GraphicsStyle)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(Level)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(Phase)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(PrintSetting)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ProjectInfo)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ReferencePlane)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(Sketch)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(SketchPlane)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(TextNote)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ViewDrafting)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ViewPlan)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ViewSheet)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(WallType)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(AnalysisDisplayLegend)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(AnalysisDisplayStyle)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ConceptualSurfaceType)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(EnergyDataSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(HVACLoadType)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(DefaultDivideSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(CableTraySettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ConduitSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ConduitSizeSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ElectricalSetting)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ElementType)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ExportDGNSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ExportDWGSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(FabricationConfiguration)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(GraphicsStyle)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(DuctSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(DuctSizeSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(NestedFamilyTypeReference)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(PipeSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(StartingViewSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(AnalyticalLink)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ReinforcementSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(StructuralConnectionSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(StructuralSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(SunAndShadowSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ViewNavigationToolSettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(WorksetDefaultVisibilitySettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(WorksharingDisplaySettings)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(View)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ViewSheet)),
                                                                                           new
                                                                                           ElementClassFilter(typeof(ProjectInfo))
                                                                                       }));
                return new FilteredElementCollector(document)
                       .WhereElementIsNotElementType()
                       .WhereElementIsViewIndependent()
                       .WherePasses(new ExclusionFilter(elementsToExclude.ToElementIds()))
                       .WherePasses(new LogicalOrFilter(elementFilters));
            }
        }

        private static List<ElementFilter> GetElementFiltersByAvailableCategories(Document document, Category category)
        {
            var list = new List<ElementFilter> { new ElementCategoryFilter(category.Id) };
            if (category.SubCategories.IsEmpty)
            {
                return list;
            }

            foreach (Category subCategory in category.SubCategories)
            {
                list.AddRange(GetElementFiltersByAvailableCategories(document, subCategory));
            }

            return list;
        }

        public static FillPatternElement GetSolidFillPatternElement(Document document)
        {
            using (FilteredElementCollector collector = new FilteredElementCollector(document))
            {
                return collector.OfClass(typeof(FillPatternElement))
                                .Cast<FillPatternElement>()
                                .First(a => a.GetFillPattern().IsSolidFill);
            }
        }

        public static void ExecuteTransaction(Document document,
                                              string transactionName,
                                              Action action,
                                              IApplicationLoggingService? logger)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            using (Transaction transaction = new Transaction(document))
            {
                TransactionStatus transactionStartStatus = transaction.Start(transactionName);
                if (transactionStartStatus != TransactionStatus.Started)
                {
                    throw new RevitApiException(
                        $"Error on starting transaction {transactionName}. Transaction status: {transactionStartStatus}");
                }

                try
                {
                    action.Invoke();
                    TransactionStatus transactionCommitStatus = transaction.Commit();
                    if (TransactionStatus.Error == transactionCommitStatus)
                    {
                        throw new RevitApiException($"Error on commit transaction {transactionName}.");
                    }
                    
                    if (TransactionStatus.RolledBack == transactionCommitStatus)
                    {
                        var message = $"Transaction {transactionName} could not be committed";
                        logger?.LogInformation(message);
                    }
                }
                catch (Exception ex)
                {
                    logger?.LogError(ex, null);

                    transaction.RollBack();
                    throw;
                }
            }
        }
    }
}
