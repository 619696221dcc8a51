/*
 * Carries the inputs of one send to the worker thread, including credentials it writes results
 * back into, and the OK flag and message its events report.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Kassa
{
    public class FinanzOnlineEventArgs : EventArgs
    {
        public string strMeldung;
        public bool bOK;
        public FinanzOnlineEventArgs(bool _bOK, string _strMeldung) { bOK = _bOK; strMeldung = _strMeldung;}
    }

    public class FinanzOnlineStartParam
    {
        public StammSignatur sig;
        public DatenKassaFO KassaFO;
        public FinanzOnline.ART art;
        public string strParam;
        public FinanzOnlineCredentials FO_cred;
    }
}
