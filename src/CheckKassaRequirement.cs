using System;

namespace Kassa
{
    /// <summary>
    /// What a signed RKSV receipt needs from the register data.
    /// </summary>
    public static class CheckKassaRequirement
    {
        /// <summary>
        /// Returns the reason a receipt cannot be signed, or an empty string when everything is set.
        /// </summary>
        public static string Check(DatenKassaFO fo)
        {
            if (!fo.RKSV_Mode) return "RKSV ist nicht eingeschaltet";
            if (String.IsNullOrEmpty(fo.KassenID)) return "Keine Kassen ID eingetragen";
            if (String.IsNullOrEmpty(Bon.AES_KEY)) return "Kein AES Schlüssel vorhanden";
            return "";
        }
    }
}
