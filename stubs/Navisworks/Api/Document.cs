// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;
using System.IO;
using Autodesk.Navisworks.Api.DocumentParts;

namespace Autodesk.Navisworks.Api
{
    public class Document
    {
        public DocumentModels Models { get; } = new DocumentModels();
        public DocumentCurrentSelection CurrentSelection { get; } = new DocumentCurrentSelection();
        public DocumentCurrentViewpoint CurrentViewpoint { get; } = new DocumentCurrentViewpoint();
        public DocumentSavedViewpoints SavedViewpoints { get; } = new DocumentSavedViewpoints();
        public DocumentGrids Grids { get; } = new DocumentGrids();
        public View ActiveView { get; } = new View();
        public Units Units { get; set; } = Units.Meters;
        public string SuggestedFileName { get; set; } = "Untitled.nwd";
        public string FileName { get; set; } = "";
        public bool IsModified { get; set; }
        public bool IsClear => Models.Count == 0;

        public event EventHandler FileNameChanged;

        public void SaveFile(string fileName)
        {
            // Writes an empty file where Navisworks would save the model's data; the file name,
            // the modified flag and the event then change as they would after a real save.
            File.WriteAllText(fileName, "");
            FileName = Path.GetFullPath(fileName);
            IsModified = false;
            FileNameChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool TryAppendFile(string fileName)
        {
            if (!File.Exists(fileName))
                return false;
            Models.Add(new Model { FileName = fileName, Guid = Guid.NewGuid() });
            return true;
        }
    }
}
