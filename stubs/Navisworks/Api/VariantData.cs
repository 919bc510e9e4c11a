// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

namespace Autodesk.Navisworks.Api
{
    public class VariantData
    {
        private readonly string _text;

        private VariantData(string text) => _text = text;

        public static VariantData FromDisplayString(string value) => new VariantData(value);

        public static VariantData FromBoolean(bool value) => new VariantData(value ? "Yes" : "No");

        public string ToDisplayString() => _text;

        public override bool Equals(object obj) => obj is VariantData other && other._text == _text;

        public override int GetHashCode() => _text?.GetHashCode() ?? 0;
    }
}
