// Stand-in for Autodesk.Revit.DB's FilteredElementCollector and element filters (RevitAPI.dll): LINQ over the
// in-memory elements of the stand-in Document. Not the real API; only the members the code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;
        public ElementClassFilter(Type type) { this.type = type; }
        public override bool PassesFilter(Element element) => type.IsInstanceOfType(element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly Func<Category, bool> matches;
        public ElementCategoryFilter(BuiltInCategory category) { matches = c => c.BuiltInCategory == category; }
        public ElementCategoryFilter(ElementId categoryId) { matches = c => c.Id == categoryId; }
        public override bool PassesFilter(Element element) => element.Category != null && matches(element.Category);
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly IList<ElementFilter> filters;
        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = filters; }
        public override bool PassesFilter(Element element) => filters.Any(f => f.PassesFilter(element));
    }

    public class ExclusionFilter : ElementFilter
    {
        private readonly ICollection<ElementId> ids;
        /// <summary>
        /// Revit throws ArgumentException for an empty id collection here and in
        /// ElementIdSetFilter; these stubs accept it.
        /// </summary>
        public ExclusionFilter(ICollection<ElementId> ids) { this.ids = ids; }
        public override bool PassesFilter(Element element) => !ids.Contains(element.Id);
    }

    public class ElementIdSetFilter : ElementFilter
    {
        private readonly ICollection<ElementId> ids;
        public ElementIdSetFilter(ICollection<ElementId> ids) { this.ids = ids; }
        public override bool PassesFilter(Element element) => ids.Contains(element.Id);
    }

    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document) { elements = document.Elements.ToList(); }

        /// <summary>Elements visible in the given view: not hidden in it and not specific to another view.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            var view = document.GetElement(viewId) as View ?? throw new ArgumentException("Not a view.", nameof(viewId));
            elements = document.Elements.Where(e => !e.IsElementType && !(e is View) && !e.IsHidden(view)).ToList();
        }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !e.IsElementType);
        public FilteredElementCollector WhereElementIsElementType() => Where(e => e.IsElementType);
        public FilteredElementCollector WhereElementIsViewIndependent() => Where(e => !e.ViewSpecific);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesFilter);

        /// <summary>
        /// Revit throws InvalidOperationException when elements are taken from a collector with no
        /// filter applied; this stub returns every element instead.
        /// </summary>
        public ICollection<ElementId> ToElementIds() => elements.Select(e => e.Id).ToList();
        public IList<Element> ToElements() => elements.ToList();
        public int GetElementCount() => elements.Count();
        public Element FirstElement() => elements.FirstOrDefault();

        private FilteredElementCollector Where(Func<Element, bool> predicate)
        {
            elements = elements.Where(predicate).ToList();
            return this;
        }

        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// Empty here; Revit's collector frees native resources when disposed.
        /// </summary>
        public void Dispose() { }
    }
}
