/*
 * Runs one FinanzOnline request on a background thread and reports through two events: Progress
 * once when sending starts, and Fertig once at the end with an OK flag and a message. Callers fill
 * SendParam, subscribe and then call Start. DoWork logs in when no session ID is present,
 * dispatches on the request kind to the matching FinanzOnlineSoap call, and writes the return
 * code, message and session state back into SendParam.FO_cred, which the caller shares. Both
 * events are raised on the worker thread, so handlers that touch a UI must marshal themselves.
 */
using System;
using System.Threading;

namespace Kassa
{
    public class FinanzOnlineThread
    {
      /// <summary>
      /// Optional; when it is null, Log drops messages. It is also handed to FinanzOnlineSoap, so
      /// the client logs through the same delegate.
      /// </summary>
      public LogFormat logDelegate = null;

      /// <summary>
      /// The worker receives this same object, not a copy, when Start runs. Its FO_cred must be set
      /// beforehand because DoWork uses it before the try block.
      /// </summary>
      public FinanzOnlineStartParam SendParam;

      private void Log(string strFormat, params object[] args)
      {
          if (logDelegate != null)
          {
              logDelegate(strFormat, args);
          }
      }
        public event EventHandler<FinanzOnlineEventArgs> Progress;
        public event EventHandler<FinanzOnlineEventArgs> Fertig;

        public FinanzOnlineThread()
        {
            SendParam = new FinanzOnlineStartParam();
        }

        protected void SendProgress(string strMeldung)
        {
            // Copying the delegate first stops a handler that unsubscribes between the check and
            // the call from causing a null invocation.
            var handler = Progress;
            if (handler != null)
                handler(this, new FinanzOnlineEventArgs(true, strMeldung));
        }

        protected void SendFertig(bool bOK, string strMeldung)
        {
            var handler = Fertig;
            if (handler != null)
                handler(this, new FinanzOnlineEventArgs(bOK, strMeldung));
        }

        private Thread SendeThread;

        /// <summary>
        /// A new thread is made only when none exists or the last one has ended. If one is still
        /// running, the state check returns false and nothing is sent, so only one request runs at
        /// a time per instance.
        /// </summary>
        public bool Start()
        {
            if (SendeThread == null || !SendeThread.IsAlive)
            {
                SendeThread = new Thread(new ParameterizedThreadStart(DoWork));
            }
            if (SendeThread.ThreadState != System.Threading.ThreadState.Unstarted) return false;

            SendeThread.Start(SendParam);
            return true;
        }

        private void DoWork(Object po)
        {
            FinanzOnlineStartParam s = po as FinanzOnlineStartParam;

            // Clearing the previous result first means a failure before any response, such as an
            // exception, leaves these fields empty rather than stale.
            s.FO_cred.strRC = "";
            s.FO_cred.strMsg = "";
            s.FO_cred.strDetail = "";

            FinanzOnlineSoap fo = new FinanzOnlineSoap(logDelegate);
            if (s.KassaFO != null) fo.strURL = s.KassaFO.FO_URL;
            FinanzOnlineSoap.Result res = null;

            SendProgress("Sende " + FinanzOnline.strArt(s.art));

            try
            {
                // Without a session the thread logs in first; a refused login ends the send.
                if (String.IsNullOrEmpty(s.FO_cred.strSessionID))
                {
                    res = fo.Login(s.FO_cred);
                    if (res.rc != "0" || res.id.Length == 0)
                    {
                        s.FO_cred.strRC = res.rc;
                        s.FO_cred.strMsg = res.msg;
                        SendFertig(false, "FinanzOnline Login: " + res.msg);
                        return;
                    }
                    s.FO_cred.strSessionID = res.id;
                    // Resetting res keeps the login response from being taken as the answer to a
                    // request kind that no branch handles; such a kind then ends as unsupported
                    // below.
                    res = null;
                }

                if (s.art == FinanzOnline.ART.STATUS)
                {
                    res = fo.Status_SE(s.FO_cred, s.sig.strSerial);
                }
                else if (s.art == FinanzOnline.ART.KAS_STATUS)
                {
                    res = fo.Status_Kasse(s.FO_cred, s.KassaFO.KassenID);
                }
                else if (FinanzOnline.IsBeleg(s.art))
                {
                    res = fo.BelegCheck(s.FO_cred, s.KassaFO.KundenInfo, s.strParam);
                }
                else if (s.art == FinanzOnline.ART.REGISTRIEREN)
                {
                    res = fo.Registrierung_SE(s.FO_cred,
                        s.sig.strAnbieter,
                        s.sig.strAnbieter != "AT9" ? s.sig.strSerial : "", // Serial nicht bei Test Anbieter uebergeben
                        s.sig.strAnbieter == "AT9" ? System.Convert.ToBase64String(s.sig.Cert.GetRawCertData()) : "", // nur bei Test Anbieter Zertifikat uebergeben
                        s.sig.Display);
                }
                else if (s.art == FinanzOnline.ART.AUSFALL)
                {
                    // Dates are sent in the form yyyy-MM-ddTHH:mm:ss, without time zone or
                    // fractional seconds.
                    res = fo.Ausfall_SE(s.FO_cred,
                        s.sig.strSerial,
                        s.sig.Display,
                        s.sig.Ausfall_begin(true, true).ToString("yyyy-MM-ddTHH:mm:ss"),
                        s.strParam);
                }
                else if (s.art == FinanzOnline.ART.WIEDERINBETRIEB)
                {
                    res = fo.Wiederinbetriebnahme_SE(s.FO_cred,
                        s.sig.strSerial,
                        s.sig.Display,
                        s.sig.Ausfall_ende(true).ToString("yyyy-MM-ddTHH:mm:ss"));
                }
                else if (s.art == FinanzOnline.ART.AUSSERBETRIEB)
                {
                    res = fo.Ausserbetriebnahme_SE(s.FO_cred,
                        s.sig.strSerial,
                        s.sig.Display,
                        s.strParam);
                }
                else if (s.art == FinanzOnline.ART.KAS_REGISTRIEREN)
                {
                    res = fo.Registrierung_Kasse(s.FO_cred, s.KassaFO.KassenID, helper.Base64Encode(Globals.AES_KEY), s.KassaFO.KundenInfo);
                }
                else if (s.art == FinanzOnline.ART.KAS_AUSFALL)
                {
                    res = fo.Ausfall_Kasse(s.FO_cred,
                         s.KassaFO.KassenID,
                         s.KassaFO.KundenInfo,
                         s.KassaFO.Ausfall_begin(true).ToString("yyyy-MM-ddTHH:mm:ss"),
                         s.strParam);
                }
                else if (s.art == FinanzOnline.ART.KAS_WIEDERINBETRIEB)
                {
                    res = fo.Wiederinbetriebnahme_Kasse(s.FO_cred, s.KassaFO.KassenID, s.KassaFO.KundenInfo, s.KassaFO.Ausfall_ende(true).ToString("yyyy-MM-ddTHH:mm:ss"));
                }
                else if (s.art == FinanzOnline.ART.KAS_AUSSERBETRIEB)
                {
                    res = fo.Ausserbetriebnahme_Kasse(s.FO_cred, s.KassaFO.KassenID, s.KassaFO.KundenInfo, s.strParam);
                }

            }
            catch (Exception ex)
            {
                // Any exception from the login or the call ends the send as failed with its
                // message, and the result fields in FO_cred stay cleared.
                String errstr = "FinanzOnline: Fehler\n" + ex.Message;
                Log(errstr);
                SendFertig(false, errstr);
                return;
            }

            // Reached when the request kind matches no branch, e.g. undefined.
            if (res == null)
            {
                String errstr = "FinanzOnline: Anforderung nicht unterstuetzt: " + FinanzOnline.strArt(s.art);
                Log(errstr);
                SendFertig(false, errstr);
                return;
            }

            s.FO_cred.strRC = res.rc;
            s.FO_cred.strMsg = res.msg;

            // RC "-1" drops the session ID, so the next send starts with a fresh login.
            if (s.FO_cred.strRC == "-1")
            {
                s.FO_cred.strSessionID = "";
            }
            // Only RC "0" counts as success; its message is replaced by a fixed text, and the log
            // below still shows the service's own message. A status query keeps its result.
            if (s.FO_cred.strRC == "0" && s.art != FinanzOnline.ART.STATUS && s.art != FinanzOnline.ART.KAS_STATUS)
            {
                s.FO_cred.strMsg = "Übertragung OK";
            }
            Log("FinanzOnline: {0} RC = {1} - {2}", FinanzOnline.strArt(s.art), res.rc, res.msg);

            // Success is reported only for RC "0"; the message is either the service's text or the
            // fixed OK text set above.
            SendFertig(s.FO_cred.strRC == "0", s.FO_cred.strMsg);
        }

    }
}
