// Stand-in for Autodesk.Revit.ApplicationServices (RevitAPI.dll): the host's application objects, filled by a host example.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { English_USA }

    public class ControlledApplication
    {
        public ControlledApplication(string versionName, string versionNumber, string versionBuild, string subVersionNumber, LanguageType language)
        {
            VersionName = versionName; VersionNumber = versionNumber; VersionBuild = versionBuild; SubVersionNumber = subVersionNumber; Language = language;
        }

        public string VersionName { get; }
        public string VersionNumber { get; }
        public string VersionBuild { get; }
        public string SubVersionNumber { get; }
        public LanguageType Language { get; }

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        /// <summary>Host side: raised once when the host is ready; the sender is the <see cref="Application"/>.</summary>
        public void RaiseApplicationInitialized(Application application) => ApplicationInitialized?.Invoke(application, new ApplicationInitializedEventArgs());
    }

    public class Application
    {
        public Application(ControlledApplication controlledApplication) { ControlledApplication = controlledApplication; }

        public ControlledApplication ControlledApplication { get; }

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        private Document activeDocument;

        /// <summary>Host side: the document the user works in (null when none is open); it is one of the open documents.</summary>
        public Document ActiveDocument
        {
            get => activeDocument;
            set
            {
                if (value != null && !Documents.Contains(value))
                {
                    Documents.Add(value);
                }
                activeDocument = value;
            }
        }

        /// <summary>The documents open in the session.</summary>
        public DocumentSet Documents { get; } = new DocumentSet();
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : EventArgs { }
}
