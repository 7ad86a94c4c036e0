/*
 * Builds and splits uid strings made of a code, a two-character separator, then a serie. Encode
 * and Decode work as a pair: code "Dni" and serie "123" encode to "Dni::123", which decodes back
 * to the same two parts.
 */
using System;
using System.Linq;

namespace VallaLio.Business.Membership.Helper
{
    public static class UidHelper
    {
        private const char SeparatorChar = ':';

        public static string Encode(string code, string serie)
        {
            return string.Format(
                    "{0}{1}{2}",
                    code,
                    Separator(),
                    serie);
        }

        /// <summary>
        /// Separa el uid en code y serie.
        /// </summary>
        public static void Decode(string uid, out string code, out string serie)
        {
            // The limit of 2 splits only at the first "::", so a serie that itself contains "::"
            // stays whole. A uid with no separator, such as "Dni123", gives one piece, so both
            // outputs become null.
            var split = uid.Split(new[] { Separator() }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length == 2)
            {
                code = split[0];
                serie = split[1];
            }
            else
            {
                code = null;
                serie = null;
            }
        }

        private static string Separator()
        {
            return string.Concat(SeparatorChar, SeparatorChar);
        }
    }
}
