using System;

namespace Kassa
{
    /// <summary>
    /// Event-Argumente beim Stornieren eines gebuchten Belegs (Abrechnung, Einzelbon)
    /// </summary>
    public class StornoEventArgs : EventArgs
    {
        /// <summary>
        /// Die Zeilen des zu stornierenden Belegs
        /// </summary>
        public BonListe bonListe { get; set; }
    }
}
