/*
 * Queries a Revit document for 3D views and 3D view family types through FilteredElementCollector,
 * then filters the results with LINQ. The queries are deferred, so each enumeration reruns the
 * collector against the document as it is at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CalsaTo.Integrations.Revit.UI.Extensions;

internal static class DocumentExtension
{
	internal static IEnumerable<View3D> Get3DViews(this Document document)
	{
		return new FilteredElementCollector(document)
			.OfClass(typeof(View3D))
			.Select(e =>
			{
				var view3D = e as View3D;
				return new { Element = e, View3D = view3D };
			})
			.Where(v => !v.View3D.IsTemplate)
			.Select(v => v.View3D);
	}

	internal static IEnumerable<View3D> Get3DPerspectiveViews(this Document document)
	{
		return document.Get3DViews().Where(v => v.IsPerspective);
	}

	internal static IEnumerable<ViewFamilyType> Get3DViewFamilyType(this Document document)
	{
		return new FilteredElementCollector(document)
			.OfClass(typeof(ViewFamilyType))
			.Select(e =>
			{
				var viewType = e as ViewFamilyType;
				return new { Element = e, type = viewType };
			})
			.Where(v => v.type.ViewFamily == ViewFamily.ThreeDimensional)
			.Select(v => v.type);
	}

	/// <summary>
	/// A View3D is never a FamilyInstance, so the cast gives null and the name is read from
	/// the view element itself.
	/// </summary>
	internal static IEnumerable<string> GetFamilyNameViews(this Document document)
	{
		return document
			.Get3DViews()
			.Select(e =>
			{
				var family = (Element)e as FamilyInstance;
				return new { Element = e, type = family };
			})
			.Select(f => f.Element.Name);
	}
}
