// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;

namespace Autodesk.Navisworks.Api.Plugins
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute(string id) => Id = id;

        public string Id { get; }
        public CallCanExecute CallCanExecute { get; set; }
        public bool LoadForCanExecute { get; set; }
        public bool CanToggle { get; set; }
    }
}
