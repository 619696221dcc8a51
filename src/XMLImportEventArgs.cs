/*
 * Carries two progress message strings and a finished flag for XML import events.
 */
using System;

namespace Kassa
{
    public class XMLImportEventArgs : EventArgs
    {
        public string strMeldung;
        public string strMeldung2;
        public bool bFertig;
        public XMLImportEventArgs()
        {
            strMeldung = "...";
            strMeldung2 = "...";
            bFertig = false;
        }
    }
}
