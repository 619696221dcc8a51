/*
 * Holds the FinanzOnline login data and the result of the last call; the send thread writes strRC,
 * strMsg and strDetail and sets or clears the session ID, and the check methods decide whether a
 * logon dialog is needed.
 */
using System.Text.RegularExpressions;

namespace Kassa
{
    public class FinanzOnlineCredentials
    {
        public string strRC;
        public string strMsg;
        public string strDetail;
        public string strPaketNr = "";
        public string strFaStnr = "";
        public string strSessionID = "";
        public string strTID = "";
        public string strBENID = "";
        public string strPin = "";
        public bool bTest = true;

        public FinanzOnlineCredentials()
        {
            strPaketNr = "";
            strFaStnr = "";
            strSessionID = "";
            strTID = "";
            strBENID = "";
            strPin = "";
            bTest = true;
            strRC = "";
            strMsg = "";
        }

        /// <summary>
        /// Copies every field except strDetail, which stays null here as in the default
        /// constructor.
        /// </summary>
        public FinanzOnlineCredentials(FinanzOnlineCredentials other)
        {
            strPaketNr = other.strPaketNr;
            strFaStnr = other.strFaStnr;
            strSessionID = other.strSessionID;
            strTID = other.strTID;
            strBENID = other.strBENID;
            strPin = other.strPin;
            bTest = other.bTest;
            strRC = other.strRC;
            strMsg = other.strMsg;
        }

        /// <summary>
        /// The patterns are unanchored, so a value passes if it contains such a run anywhere,
        /// including inside a longer string.
        /// </summary>
        public bool chkTID() { return Regex.Match(strTID, "[0-9A-Za-z]{8,12}").Success; }
        public bool chkBENID() { return Regex.Match(strBENID, @"[^\s]{5,12}").Success; }
        public bool chkPin() { return Regex.Match(strPin, @"[^\s]{5,12}").Success; }

        /// <summary>
        /// Example: valid TID and BENID, an empty pin and a session ID give false; the same without
        /// a session ID gives true.
        /// </summary>
        public bool needLogonDlg()
        {
            return !chkTID() || !chkBENID() || (!chkPin() && (strSessionID.Length == 0));
        }
    }
}
