using System;
using System.Globalization;
using CalsaTo.Integrations.Common;

namespace CalsaTo.Integrations.Revit.UI
{
    /// <summary>
    /// Gives an element the IFC GUID the IFC export gives it: a Revit UniqueId is the episode GUID, a dash and the
    /// element id in 8 hex digits; the id is XOR-ed into the GUID's last 32 bits, and the GUID is written in the
    /// 22-character IFC form.
    /// </summary>
    public static class ElementIfcGuidCreator
    {
        public static string CreateIfcGuid(string uniqueId)
        {
            string episodeId = uniqueId.Substring(0, 36);
            uint elementId = uint.Parse(uniqueId.Substring(37, 8), NumberStyles.HexNumber);
            uint last32Bits = uint.Parse(episodeId.Substring(28, 8), NumberStyles.HexNumber);
            var guid = new Guid(episodeId.Substring(0, 28) + (last32Bits ^ elementId).ToString("x8"));
            return IfcGuidConverter.ToIfcGuid(guid);
        }
    }
}
