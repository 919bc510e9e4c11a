// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Drawing;

namespace Autodesk.Navisworks.Api
{
    public class View
    {
        /// <summary>A blank picture of the requested size; nothing is rendered.</summary>
        public Bitmap GenerateImage(ImageGenerationStyle style, int width, int height) => new Bitmap(width, height);
    }
}
