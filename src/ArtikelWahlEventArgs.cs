using System;
using System.Windows.Forms;


namespace Kassa
{ 
    /// <summary>
    /// Bei der Wahl eines Artikels via Artikelfenster übergebene Event-Argumente
    /// </summary>
    public class ArtikelWahlEventArgs : EventArgs
    {
        /// <summary>
        /// Der gewählte Artikel
        /// </summary>
        public IStamm stamm { get; set; }

        /// <summary>
        /// Die Art des gewählten Artikels
        /// </summary>
        public ArtikelArt wahlArt { get; set; }
    }
}
