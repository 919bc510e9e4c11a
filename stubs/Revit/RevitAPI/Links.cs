// Stand-in for the Autodesk.Revit.DB links, model paths and transmission data (RevitAPI.dll): plain data filled by
// a test or host example. Not the real API; only the members the code calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ModelPath
    {
        public ModelPath(string userVisiblePath) { UserVisiblePath = userVisiblePath ?? string.Empty; }

        public string UserVisiblePath { get; }
        public Guid ModelGuid { get; set; }
        /// <summary>
        /// Here only an empty path is invalid; in Revit IsValidObject tells whether the object is
        /// still usable.
        /// </summary>
        public bool IsValidObject => UserVisiblePath.Length > 0;
        public bool ServerPath { get; set; }
        public bool CloudPath { get; set; }

        public Guid GetModelGUID() => ModelGuid;
    }

    public class FilePath : ModelPath { public FilePath(string path) : base(path) { } }

    public static class ModelPathUtils
    {
        public static ModelPath ConvertUserVisiblePathToModelPath(string userVisiblePath)
        {
            if (userVisiblePath != null && (userVisiblePath.StartsWith("BIM 360://") || userVisiblePath.StartsWith("Autodesk Docs://")))
            {
                return new ModelPath(userVisiblePath) { CloudPath = true };
            }
            if (userVisiblePath != null && userVisiblePath.StartsWith("RSN://"))
            {
                return new ModelPath(userVisiblePath) { ServerPath = true };
            }
            // A null path gives a FilePath with an empty path here, unlike Revit, which throws
            // ArgumentNullException.
            return new FilePath(userVisiblePath);
        }

        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.UserVisiblePath;
    }

    public enum ExternalFileReferenceType { CADLink, RevitLink }

    public class ExternalFileReference
    {
        public ExternalFileReference(ExternalFileReferenceType type, ModelPath path) { ExternalFileReferenceType = type; this.path = path; }
        private readonly ModelPath path;
        public ExternalFileReferenceType ExternalFileReferenceType { get; }
        public ModelPath GetPath() => path;
    }

    public class TransmissionData
    {
        /// <summary>Host side: the transmission data of each saved model, by user-visible path.</summary>
        public static IDictionary<string, TransmissionData> Saved { get; } = new Dictionary<string, TransmissionData>();

        public IDictionary<ElementId, ExternalFileReference> References { get; } = new Dictionary<ElementId, ExternalFileReference>();

        public static TransmissionData ReadTransmissionData(ModelPath path) =>
            Saved.TryGetValue(path.UserVisiblePath, out var data) ? data : throw new ArgumentException("The model has no transmission data.", nameof(path));

        public ICollection<ElementId> GetAllExternalFileReferenceIds() => References.Keys.ToList();
        public ExternalFileReference GetLastSavedReferenceData(ElementId elementId) => References[elementId];
    }

    public class RevitLinkType : ElementType { }

    public class RevitLinkInstance : Element
    {
        public Document LinkDocument { get; set; }
        public Document GetLinkDocument() => LinkDocument;
    }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        public Schema(Guid guid) { GUID = guid; }
        public Guid GUID { get; }
    }

    public class Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }

        public Schema Schema { get; }
        public bool IsValid() => Schema != null;
        public void Set<FieldType>(string fieldName, FieldType value) => values[fieldName] = value;
        /// <summary>
        /// A field never set gives default, and Set takes any name; Revit checks both against the
        /// schema and throws for an unknown field.
        /// </summary>
        public FieldType Get<FieldType>(string fieldName) => values.TryGetValue(fieldName, out var v) ? (FieldType)v : default;
    }
}
