using System;
using Autodesk.Navisworks.Api;

namespace CalsaTo.Integrations.Navisworks.Tests
{
    /// <summary>
    /// Gives each test a fresh host document holding one loaded model.
    /// </summary>
    public abstract class NavisworksDocument
    {
        protected NavisworksDocument()
        {
            Document = new Document();
            Document.Models.Add(new Model { FileName = "Structure.nwc", Guid = Guid.NewGuid() });
            Application.ActiveDocument = Document;
        }

        protected Document Document { get; }
    }
}
