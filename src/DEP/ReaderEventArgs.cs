/*
 * Event payload holding a reader name, card serial and inserted flag.
 */
using System;
using System.Windows.Forms;
using System.Management;

namespace DEP
{
    public class ReaderEventArgs : EventArgs
    {
        public bool Inserted;
        public string Reader;
        public string CardSerial;
    }
}
