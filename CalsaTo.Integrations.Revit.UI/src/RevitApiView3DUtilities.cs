using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Revit.UI.Extensions;

#nullable enable

namespace CalsaTo.Integrations.Revit.UI
{
    internal class RevitApiView3DUtilities
    {
        public static View3D CreateView3D(ProjectionMethod projectionMethod, string view3dName, Document document)
        {
            ElementId? view3DFamilyTypeId = document.Get3DViewFamilyType().First().Id;
            View3D view3D = projectionMethod == ProjectionMethod.Orthographic
                ? View3D.CreateIsometric(document, view3DFamilyTypeId)
                : View3D.CreatePerspective(document, view3DFamilyTypeId);

            view3D.Name = view3dName;

            //// Apply defaults to the view
            ApplyViewDefaults(view3D);
            return view3D;
        }

        private static void ApplyViewDefaults(View view)
        {
            view.CropBoxActive = false;
            view.CropBoxVisible = false;
            view.DisplayStyle = DisplayStyle.Shading;
#if REVIT2023_OR_GREATER
            if (view.get_Parameter(BuiltInParameter.VIEW_SNAP_POINT).HasValue)
            {
                view.get_Parameter(BuiltInParameter.VIEW_SNAP_POINT).Set(0);
            }
#endif
        }

        public static void CloseView3D(ElementId view3DId, UIDocument activeUIDocument)
        {
            UIView? foundUIView = activeUIDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == view3DId);
            foundUIView?.Close();
        }

        public static void DeleteView3D(ElementId view3DId, UIDocument activeUIDocument)
        {
            activeUIDocument.Document.Delete(view3DId);
        }

        public static bool IsView3DOpened(ElementId view3DId, UIDocument activeUIDocument)
        {
            return view3DId == null
                       ? throw new System.ArgumentNullException("view3DId must be not null.")
                       : activeUIDocument.GetOpenUIViews().Any(x => x.ViewId == view3DId);
        }

        public static bool TryGetView3DByTitle(string view3dName, Document document, out View3D? view3D)
        {
            view3D = RevitApiUtilities.FindView3DByTitle(document, view3dName);
            return view3D != null;
        }
    }
}
