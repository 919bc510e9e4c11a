// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;
using Autodesk.Navisworks.Api.ApplicationParts;

namespace Autodesk.Navisworks.Api
{
    public static class Application
    {
        private static Document _document;

        /// <summary>The one open document; a host example or test may replace it.</summary>
        public static Document ActiveDocument { get => _document ??= new Document(); set => _document = value; }
        public static Document MainDocument => ActiveDocument;
        public static ApplicationGui Gui { get; } = new ApplicationGui();
        public static ApplicationPlugins Plugins { get; } = new ApplicationPlugins();
        public static ApplicationVersion Version { get; } = new ApplicationVersion();

        public static event EventHandler GuiDestroying;

        public static Progress BeginProgress(string title, string message) => new Progress();

        public static void EndProgress()
        {
        }

        /// <summary>Called by a host example when its main window closes.</summary>
        public static void OnGuiDestroying() => GuiDestroying?.Invoke(null, EventArgs.Empty);
    }
}
