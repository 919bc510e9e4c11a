// Stand-in for the Navisworks Clash Detective API (Autodesk.Navisworks.Clash.dll), written from the plug-in's calls:
// plain in-memory clash tests and results that a test or host example puts in; no clash detection.

using System.Runtime.CompilerServices;

namespace Autodesk.Navisworks.Api.Clash
{
    public static class DocumentExtensions
    {
        private static readonly ConditionalWeakTable<Document, DocumentClash> Clashes = new ConditionalWeakTable<Document, DocumentClash>();

        public static DocumentClash GetClash(this Document document) => Clashes.GetValue(document, d => new DocumentClash());
    }
}
