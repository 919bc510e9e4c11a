// Stand-in for the Autodesk.Revit.DB element classes the code names only in class filters (RevitAPI.dll): empty element kinds.

namespace Autodesk.Revit.DB
{
    public class BasePoint : Element { }
    public class Dimension : Element { }
    public class Family : Element { }
    public class GraphicsStyle : Element { }
    public class Level : Element { }
    public class Phase : Element { }
    public class PrintSetting : Element { }
    public class ReferencePlane : Element { }
    public class Sketch : Element { }
    public class SketchPlane : Element { }
    public class TextNote : Element { }
    public class ViewDrafting : View { }
    public class ViewPlan : View { }
    public class ViewSheet : View { }
    /// <summary>
    /// Revit's WallType derives from ElementType; here it derives from Element, so IsElementType
    /// stays false and WhereElementIsElementType drops it.
    /// </summary>
    public class WallType : Element { }
    public class DefaultDivideSettings : Element { }
    public class ExportDGNSettings : Element { }
    public class ExportDWGSettings : Element { }
    public class FabricationConfiguration : Element { }
    public class NestedFamilyTypeReference : Element { }
    public class StartingViewSettings : Element { }
    public class SunAndShadowSettings : Element { }
    public class ViewNavigationToolSettings : Element { }
    public class WorksetDefaultVisibilitySettings : Element { }
    public class WorksharingDisplaySettings : Element { }
}

namespace Autodesk.Revit.DB.Analysis
{
    public class AnalysisDisplayLegend : Autodesk.Revit.DB.Element { }
    public class AnalysisDisplayStyle : Autodesk.Revit.DB.Element { }
    public class ConceptualSurfaceType : Autodesk.Revit.DB.Element { }
    public class EnergyDataSettings : Autodesk.Revit.DB.Element { }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTraySettings : Autodesk.Revit.DB.Element { }
    public class ConduitSettings : Autodesk.Revit.DB.Element { }
    public class ConduitSizeSettings : Autodesk.Revit.DB.Element { }
    public class ElectricalSetting : Autodesk.Revit.DB.Element { }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctSettings : Autodesk.Revit.DB.Element { }
    public class DuctSizeSettings : Autodesk.Revit.DB.Element { }
    public class HVACLoadType : Autodesk.Revit.DB.Element { }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeSettings : Autodesk.Revit.DB.Element { }
}

namespace Autodesk.Revit.DB.Structure
{
    public class AnalyticalLink : Autodesk.Revit.DB.Element { }
    public class ReinforcementSettings : Autodesk.Revit.DB.Element { }
    public class StructuralConnectionSettings : Autodesk.Revit.DB.Element { }
    public class StructuralSettings : Autodesk.Revit.DB.Element { }
}
