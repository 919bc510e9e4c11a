// Stand-in for the Autodesk.Revit.DB element model (RevitAPI.dll): elements, views, parameters and the document,
// kept in memory and filled by a test or host example. Not the real API; only the members the code calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(long value) { Value = value; }

        public static ElementId InvalidElementId => new ElementId(-1);

        public long Value { get; }
        public int IntegerValue => (int)Value;

        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public override string ToString() => Value.ToString();
    }

    public enum BuiltInParameter { INVALID = -1, VIEW_SNAP_POINT }

    public enum BuiltInCategory { INVALID = -1, OST_ColorFillSchema, OST_Viewers, OST_Cameras, OST_Views, OST_Sheets, OST_ColorFillLegends, OST_Schedules }

    public class Parameter
    {
        public bool HasValue { get; private set; }
        public int IntValue { get; private set; }
        /// <summary>
        /// Revit needs an open transaction to set a parameter and rejects read-only or wrongly
        /// typed ones; this stub always stores the value and returns true.
        /// </summary>
        public bool Set(int value) { IntValue = value; HasValue = true; return true; }
    }

    public class Element
    {
        private readonly Dictionary<BuiltInParameter, Parameter> parameters = new Dictionary<BuiltInParameter, Parameter>();
        private readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId { get; set; } = Guid.NewGuid().ToString() + "-00000000";
        public virtual string Name { get; set; } = string.Empty;
        public Category Category { get; set; }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public bool IsElementType { get; set; }
        public bool ViewSpecific { get; set; }

        /// <summary>Host side: the views in which the element is hidden.</summary>
        public ISet<ElementId> HiddenInViews { get; } = new HashSet<ElementId>();

        /// <summary>Host side: the element's model extents (null for elements without geometry).</summary>
        public BoundingBoxXYZ BoundingBox { get; set; }

        public bool IsHidden(View view) => HiddenInViews.Contains(view.Id);
        /// <summary>
        /// The view is ignored here; in Revit the box returned depends on the view given.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;
        public ElementId GetTypeId() => TypeId;

        /// <summary>
        /// Revit returns null when the element has no such parameter; this stub makes an empty
        /// Parameter on first request, so it never gives null and HasValue stays false until Set.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            if (!parameters.TryGetValue(parameterId, out var p))
            {
                parameters[parameterId] = p = new Parameter();
            }
            return p;
        }

        public Entity GetEntity(Schema schema) => entities.TryGetValue(schema.GUID, out var e) ? e : new Entity();
        public void SetEntity(Entity entity) => entities[entity.Schema.GUID] = entity;
    }

    public class ElementType : Element { public ElementType() { IsElementType = true; } }
    public class FamilyInstance : Element { }
    public class ProjectInfo : Element { }

    public enum ViewFamily { Invalid, ThreeDimensional }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; set; }
        public string FamilyName { get; set; } = string.Empty;
    }

    public enum DisplayStyle { Undefined, Shading }

    public class View : Element
    {
        public bool IsTemplate { get; set; }
        public virtual string Title => Name;
        public bool CropBoxActive { get; set; }
        public bool CropBoxVisible { get; set; }
        public DisplayStyle DisplayStyle { get; set; }
    }

    public class View3D : View
    {
        private ViewOrientation3D orientation = new ViewOrientation3D(new XYZ(0, 0, 10), XYZ.BasisY, -XYZ.BasisZ);
        private BoundingBoxXYZ sectionBox = new BoundingBoxXYZ();

        public bool IsPerspective { get; set; }
        public bool IsSectionBoxActive { get; set; }
        public XYZ UpDirection => orientation.UpDirection;
        public XYZ RightDirection => orientation.ForwardDirection.CrossProduct(orientation.UpDirection);

        /// <summary>
        /// Revit needs an open transaction to create a view; this stub adds it without checking
        /// OpenTransactions.
        /// </summary>
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId) => document.AddElement(new View3D { TypeId = viewFamilyTypeId, Name = "{3D}" });
        public static View3D CreatePerspective(Document document, ElementId viewFamilyTypeId) => document.AddElement(new View3D { TypeId = viewFamilyTypeId, Name = "{3D}", IsPerspective = true });

        public ViewOrientation3D GetOrientation() => orientation;
        public void SetOrientation(ViewOrientation3D newViewOrientation3D) => orientation = newViewOrientation3D;
        public BoundingBoxXYZ GetSectionBox() => sectionBox;
        public void SetSectionBox(BoundingBoxXYZ boundingBox) => sectionBox = boundingBox;
    }

    public class Category
    {
        public ElementId Id { get; set; } = ElementId.InvalidElementId;
        public BuiltInCategory BuiltInCategory { get; set; } = BuiltInCategory.INVALID;
        public string Name { get; set; } = string.Empty;
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();
    }

    public class CategoryNameMap : List<Category>
    {
        public bool IsEmpty => Count == 0;
    }

    public class Categories : List<Category> { }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class FillPattern
    {
        public bool IsSolidFill { get; set; }
    }

    public class FillPatternElement : Element
    {
        public FillPattern FillPattern { get; set; } = new FillPattern();
        public FillPattern GetFillPattern() => FillPattern;
    }

    public class ProjectLocation : Element
    {
        public ProjectPosition Position { get; set; } = new ProjectPosition(0, 0, 0, 0);
        /// <summary>
        /// The point is ignored; Revit computes the position at the point given.
        /// </summary>
        public ProjectPosition GetProjectPosition(XYZ point) => Position;
    }

    public class IFCExportOptions
    {
        public IDictionary<string, string> Options { get; } = new Dictionary<string, string>();
        public void AddOption(string name, string value) => Options[name] = value;
    }

    public class Document
    {
        private readonly List<Element> elements = new List<Element>();
        private long nextId = 1;

        public Document(string title, string pathName = "")
        {
            Title = title;
            PathName = pathName;
            ProjectInformation = AddElement(new ProjectInfo { Name = "Project Information" });
        }

        public string Title { get; set; }
        public string PathName { get; set; }
        public Guid CreationGUID { get; } = Guid.NewGuid();
        public bool IsFamilyDocument { get; set; }
        public bool IsModelInCloud { get; set; }
        public Guid CloudModelGuid { get; set; }
        public ProjectInfo ProjectInformation { get; }
        public View ActiveView { get; set; }
        public ProjectLocation ActiveProjectLocation { get; set; } = new ProjectLocation();
        public Settings Settings { get; } = new Settings();

        /// <summary>Number of transactions that are started and not yet committed or rolled back.</summary>
        public int OpenTransactions { get; internal set; }

        internal IEnumerable<Element> Elements => elements;

        /// <summary>Host side: adds an element to the document and gives it an id.</summary>
        public T AddElement<T>(T element) where T : Element
        {
            element.Id = new ElementId(nextId++);
            element.Document = this;
            elements.Add(element);
            return element;
        }

        public Element GetElement(ElementId id) => elements.FirstOrDefault(e => e.Id == id);

        /// <summary>
        /// Revit also deletes dependent elements, returns all their ids and needs an open
        /// transaction; this stub removes only elements with this id, with no transaction check.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            var removed = elements.RemoveAll(e => e.Id == elementId);
            return removed > 0 ? new List<ElementId> { elementId } : new List<ElementId>();
        }

        public ModelPath GetCloudModelPath() => new ModelPath(PathName) { ModelGuid = CloudModelGuid, CloudPath = true };

        /// <summary>Writes a plain IFC text file describing the document's elements (a CAD system is not rebuilt).</summary>
        public bool Export(string folder, string name, IFCExportOptions options)
        {
            if (OpenTransactions == 0)
            {
                throw new InvalidOperationException("Export needs an open transaction.");
            }
            var lines = new List<string> { "ISO-10303-21;", $"/* {Title} {string.Join(";", options.Options.Select(o => o.Key + "=" + o.Value))} */" };
            lines.AddRange(elements.Select(e => $"#{e.Id}= {e.GetType().Name.ToUpperInvariant()}('{e.UniqueId}','{e.Name}');"));
            lines.Add("END-ISO-10303-21;");
            File.WriteAllLines(Path.Combine(folder, name + ".ifc"), lines);
            return true;
        }
    }

    public class DocumentSet : List<Document> { }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Error }

    public class Transaction : IDisposable
    {
        private readonly Document document;

        public Transaction(Document document) : this(document, null) { }
        public Transaction(Document document, string name) { this.document = document; Name = name; }

        public string Name { get; private set; }
        public TransactionStatus Status { get; private set; } = TransactionStatus.Uninitialized;

        public TransactionStatus Start() => Start(Name);

        public TransactionStatus Start(string name)
        {
            // Revit throws for an empty name or a transaction already started, and allows only one
            // open transaction per document; this stub returns Error for the first two and lets
            // OpenTransactions count above one.
            if (Status == TransactionStatus.Started || string.IsNullOrEmpty(name))
            {
                return TransactionStatus.Error;
            }
            Name = name;
            document.OpenTransactions++;
            return Status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() => End(TransactionStatus.Committed);
        public TransactionStatus RollBack() => End(TransactionStatus.RolledBack);

        private TransactionStatus End(TransactionStatus status)
        {
            if (Status != TransactionStatus.Started)
            {
                throw new InvalidOperationException("The transaction has not been started.");
            }
            document.OpenTransactions--;
            return Status = status;
        }

        public void Dispose()
        {
            if (Status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }
}
