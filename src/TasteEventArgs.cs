using System;

namespace Kassa
{
    /// <summary>
    /// Event-Argumente einer in einem Dialog (Listenseite) gedrückten Taste
    /// </summary>
    public class TasteEventArgs : EventArgs
    {
        /// <summary>
        /// Die gedrückte Taste
        /// </summary>
        public StammTaste taste { get; set; }
    }
}
