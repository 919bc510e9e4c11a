// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    public class DataPropertyCollection : Collection<DataProperty>
    {
        public DataProperty FindPropertyByDisplayName(string displayName) => this.FirstOrDefault(x => x.DisplayName == displayName);
    }
}
