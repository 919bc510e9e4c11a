/*
 * Converts a Guid to and from 22 base-64 characters. It reads the Guid's 32-digit hex text as one
 * 128-bit number, held in two 64-bit halves, hi and lo. Encoding takes six bits per character,
 * starting from the top. Decoding shifts each digit in from the bottom.
 */
using System;
using System.Globalization;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// Converts between a Guid and its 22-character IFC form: the 128-bit number written in
    /// base 64 with the IFC alphabet, most significant digit first.
    /// </summary>
    public static class IfcGuidConverter
    {
        private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        public static string ToIfcGuid(Guid guid)
        {
            var hex = guid.ToString("N");
            var hi = ulong.Parse(hex.Substring(0, 16), NumberStyles.HexNumber);
            var lo = ulong.Parse(hex.Substring(16), NumberStyles.HexNumber);
            var chars = new char[22];
            for (var k = 0; k < 22; k++)
            {
                // Character k holds bits shift to shift+5. For k 0 to 10 these lie wholly in hi,
                // and the first character gets only bits 126 and 127.
                var shift = 6 * (21 - k);
                ulong digit;
                // Character 11 (shift 60) spans the halves: its low four bits come from the top of
                // lo and its high two bits from the bottom of hi.
                if (shift >= 64)
                    digit = hi >> (shift - 64);
                else if (shift == 60)
                    digit = (lo >> 60) | (hi << 4);
                else
                    digit = lo >> shift;
                chars[k] = Alphabet[(int)(digit & 63)];
            }
            return new string(chars);
        }

        public static Guid FromIfcGUID(string ifcGuid)
        {
            if (ifcGuid == null || ifcGuid.Length != 22)
                throw new FormatException($"'{ifcGuid}' is not an IFC GUID.");

            ulong hi = 0, lo = 0;
            foreach (var c in ifcGuid)
            {
                var digit = Alphabet.IndexOf(c);
                if (digit < 0)
                    throw new FormatException($"'{ifcGuid}' is not an IFC GUID.");
                // The top six bits of lo move into hi before lo takes the new digit.
                hi = (hi << 6) | (lo >> 58);
                lo = (lo << 6) | (uint)digit;
            }
            // x16 keeps leading zeros, so the two halves give the 32 digits the N format needs.
            return Guid.ParseExact(hi.ToString("x16") + lo.ToString("x16"), "N");
        }
    }
}
