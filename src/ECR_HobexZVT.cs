/*
 * Runs card payments, refunds, reversals, pre-authorisations, log-on/log-off, status, diagnosis
 * and day-end closing on a payment terminal through the Hobex ZVT client library. Each request
 * follows the same order: log the call, check that a request may start, run Init to build a fresh
 * ZVTClient from the master record for nProgIndex, mark the request in progress, fill tParam with
 * the operation and amount, and start the inherited worker thread. The Sync variants then pump the
 * UI message loop until the worker ends and read its results from SyncEvent. The Async variants
 * return at once after starting the worker. Init must succeed before StartThread, since it creates
 * the terminal object and attaches TerminalCallback to it.
 */
using System;
using Hobex.ECR;
using System.Windows.Forms;
using System.Collections.Generic;
using Hobex.ECR.Config;
using Hobex.ECR.Terminal;
using Hobex.ECR.Terminal.ZVT;
using System.Threading;
using Hobex.ECR.Terminal.Logger;

namespace Kassa
{
    /// <summary>
    /// Relies on inherited members for thread control, the shared tParam and SyncEvent, the
    /// in-progress flag and display output; this class only chooses the operation and its
    /// parameters.
    /// </summary>
    class ECR_HobexZVT : ECR_HobexBase
    {
        /// <summary>
        /// The index selects the master record that Init reads later; the four optional handlers
        /// for display, progress, completion and receipt are handed unchanged to the base class.
        /// </summary>
        public ECR_HobexZVT(int nInd, EventHandler<ECR_EventArgs> _evDisplay = null, EventHandler<ECR_EventArgs> _evProgress = null, EventHandler<ECR_EventArgs> _evFertig = null, EventHandler<ECR_EventArgs> _evBeleg = null)
            : base(nInd, _evDisplay, _evProgress, _evFertig, _evBeleg)
        {
        }

        /// <summary>
        /// Returns false without touching the terminal when the master record is missing or not of
        /// the HOBEX_ZVT type, logging the reason to both the register log and the instance log;
        /// otherwise it replaces the terminal with a new client on every call.
        /// </summary>
        private bool Init(bool bAsync)
        {
            // The second argument is passed as false; a null result is handled just below.
            StammECR ecr = Globals.StammDaten.getStammECR(nProgIndex, false);

            if (ecr == null)
            {
                String str = String.Format("ECR-HOBEX ZVT Init ({0}): Keine Stammdaten vorhanden", nProgIndex);
                Globals.KassaLog.Error(str);
                Log(str);
                return false;
            }
            // A record of another terminal type would carry settings for a different protocol, so
            // it is refused here rather than used to open a ZVT connection.
            if (ecr.ecrTyp != StammECR.ECRTyp.HOBEX_ZVT)
            {
                String str = String.Format("ECR-HOBEX ZVT Init ({0}) - {1}: Ungültiger ECR Typ ({2})", nProgIndex, ecr.Display, ecr.ecrTyp);
                Globals.KassaLog.Error(str);
                Log(str);
                return false;
            }

            LogManager.SetLogger(new Logger());

            // The ORed bits give 2+4+8+16+32+128 = 190, so bits 0 and 6 stay clear; the same byte
            // is set library-wide and also passed to the client below.
            byte bConfigByte = 0;
            bConfigByte |= 2;
            bConfigByte |= 4;
            bConfigByte |= 8;
            bConfigByte |= 16;
            bConfigByte |= 32;
            bConfigByte |= 128;

            ConfigByte.SetConfigByte(bConfigByte);

            int nPacketSize = 180000;

            // Connection address and port come from the master record; the client is created anew
            // for each request, so changes to the record take effect on the next call.
            terminal = new ZVTClient(ecr.strIP, ecr.nPort, 5000, nPacketSize, bConfigByte, true);

            terminal.Password = ecr.strPW;

            terminal.Language = "DE";
            // Terminal events reach this instance only through this subscription on the newly
            // created client.
            terminal.TerminalCallback += new ECRBase.CallbackHandler(TerminalCallback);

            return true;
        }

        

        //************************************************************************
        public override bool PurchaseSync(long nBetrag, out string strMeldung)
        {
            Log("-----------------  Hobex ZVT PurchaseSync " + helper.Ziff2Komm(nBetrag, ',') + "  -----------------");
            strMeldung = "";
    
            // The sync path checks the library and a running worker directly and reports the
            // reason in strMeldung instead of on the display.
            if (!ExistDll())
            {
                strMeldung = strNotExist;
                return false;
            }

            if (IsRunning())
            {
                strMeldung = szBusy;
                   return false;
            }

            // A missing or wrongly typed master record makes Init fail, and the request is then
            // refused before any thread starts.
            if (!Init(false))
            {
                strMeldung = "nicht möglich";
                return false;
            }
            // This event is local and never signalled, so each WaitOne below simply times out
            // after about 10 ms and acts as a short sleep.
            AutoResetEvent are = new AutoResetEvent(false);

            setRequestInProgress(true);

            // bIsSync and the fresh SyncEvent are set before the thread starts, so the worker can
            // place its result in SyncEvent for the caller.
            bIsSync = true;
            SyncEvent = new ECR_EventArgs();
            tParam = new ThreadParam(nProgIndex);
            tParam.fkt = ThreadFKT.Purchase;
            tParam.nAmount = nBetrag;

            StartThread();
            while (IsRunning())
            {
                // Processing window messages while waiting keeps the form responsive; the loop
                // ends only when IsRunning reports the worker as finished.
                Application.DoEvents();
                are.WaitOne(10, true);
            }
            
            // Clears the in-progress flag here because the sync caller, not an event handler, sees
            // the end of the request.
            setRequestInProgress(false);
            
            bIsSync = false;
            // Returns true once the worker has ended, whatever the terminal answered; the outcome
            // stays in SyncEvent, and strMeldung remains empty on this path.
            return true;
        }

        public override bool PurchaseAsync(long nBetrag)
        {
            Log("-----------------  Hobex ZVT PurchaseAsync " + helper.Ziff2Komm(nBetrag, ',') + "  -----------------");
            if (!Test())
            {
                return false;
            }

            // An Init failure is shown on the display, since the async path has no message
            // out-parameter.
            if (!Init(false)) { onDisplay("nicht möglich", false); return false; }
    
            setRequestInProgress(true);

            tParam = new ThreadParam(nProgIndex);
            tParam.fkt = ThreadFKT.Purchase;
            tParam.nAmount = nBetrag;

            StartThread();
            return true;
        }
        //************************************************************************
        public override bool RefundSync(long nBetrag, out string strMeldung)
        {
            Log("-----------------  Hobex ZVT RefundSync " + helper.Ziff2Komm(nBetrag, ',') + "  -----------------");
            strMeldung = "";

            if (!ExistDll())
            {
                strMeldung = strNotExist;
                return false;
            }

            if (IsRunning())
            {
                strMeldung = szBusy;
                return false;
            }
            // Same order as PurchaseSync: library present, no worker running, then Init, before
            // any state is changed.
            if (!Init(false))
            {
                strMeldung = "nicht möglich";
                return false;
            }

            AutoResetEvent are = new AutoResetEvent(false);

            setRequestInProgress(true);

            bIsSync = true;
            SyncEvent = new ECR_EventArgs();

            tParam = new ThreadParam(nProgIndex);
            tParam.fkt = ThreadFKT.Refund;
            tParam.nAmount = nBetrag;

            StartThread();
            while (IsRunning())
            {
                Application.DoEvents();
                are.WaitOne(10, true);
            }

            setRequestInProgress(false);

            bIsSync = false;
            // As with purchase, true only means the worker finished; the terminal result is not
            // examined here.
            return true;
        }

        public override bool RefundAsync(long nBetrag)
        {
            Log("-----------------  Hobex ZVT RefundAsync " + helper.Ziff2Komm(nBetrag, ',') + "  -----------------");
            if (!Test())
            {
                return false;
            }

            if (!Init(false)) { onDisplay("nicht möglich", false); return false; }

            setRequestInProgress(true);
    
            tParam = new ThreadParam(nProgIndex);
            tParam.fkt = ThreadFKT.Refund;
            tParam.nAmount = nBetrag;

            StartThread();

            return true;

        }

        // Registration/Abmeldung
        //************************************************************************
        public bool Registration()
        {
            // Log-on runs without an amount; tParam carries only the LogOn operation.
            Log("-----------------  Hobex ZVT Registration (LogOn)   -----------------");
            if (!Test())
            {
                return false;
            }

            if (!Init(false)) { onDisplay("nicht möglich", false); return false; }

            setRequestInProgress(true);
           
            tParam = new ThreadParam(nProgIndex);
            tParam.fkt = ThreadFKT.LogOn;

            StartThread();
            return true;
        }

        /// <summary>
        /// Mirrors Registration with the LogOff operation.
        /// </summary>
        public bool Abmeldung()
        {
            Log("-----------------  Hobex ZVT Abmeldung (LogOff)   -----------------");
            if (!Test())
            {
                return false;
            }

            if (!Init(false)) { onDisplay("nicht möglich", false); return false; }

            setRequestInProgress(true);
            

            tParam = new ThreadParam(nProgIndex);
            tParam.fkt = ThreadFKT.LogOff;

            StartThread();
            return true;
        }

        //************************************************************************
        public bool Status()
        {
            // Status request; like log-on, it starts the worker with no amount.
            Log("-----------------  Hobex ZVT Status   -----------------");
            if (!Test())
            {
                return false;
            }
            if (!Init(false)) { onDisplay("nicht möglich", false); return false; }

            setRequestInProgress(true);

            tParam = new ThreadParam(nProgIndex);
            tParam.fkt = ThreadFKT.Status;

            StartThread();

            return true;
        }

        public bool Diagnose()
        {
            Log("-----------------  Hobex ZVT Diagnose  -----------------");
            if (!Test())
            {
                return false;
            }

            // The argument to Init is true here, but Init builds the client the same way for both
            // values.
            if (!Init(true)) { onDisplay("nicht möglich", false); return false; }

            setRequestInProgress(true);
           

            tParam = new ThreadParam(nProgIndex);
            tParam.fkt = ThreadFKT.Diagnose;

            StartThread();
            return true;
        }

        //************************************************************************

        public override bool ReversalAsync(long nBetrag)
        {
            // Refused while a request is flagged in progress or when reversal is not allowed;
            // otherwise the receipt number from getReceiptNo is used for the reversal.
            if (isInProgress || !canReverse)
            {
                onDisplay("nicht möglich", false);
                return false;
            }
            return ReversalAsync(getReceiptNo, nBetrag);
        }

        public override bool ReversalAsync(string strReceipt, long nBetrag)
        {
            Log("-----------------  Hobex ZVT Reversal " + strReceipt + " - " + helper.Ziff2Komm(nBetrag, ',') + " -----------------");
            // A null, empty or "0" receipt number gives the terminal nothing to reverse, so each
            // is refused with the same display message before Init runs.
            if (String.IsNullOrEmpty(strReceipt))
            {
                onDisplay("nicht möglich", false);
                return false;
            }
            if (strReceipt == "0")
            {
                onDisplay("nicht möglich", false);
                return false;
            }
            if (!Test())
            {
                return false;
            }

            if (!Init(true)) { onDisplay("nicht möglich", false); return false; }

            setRequestInProgress(true);

            // The receipt number travels to the worker in strID together with the amount.
            tParam = new ThreadParam(nProgIndex);
            tParam.fkt = ThreadFKT.Reversal;
            tParam.nAmount = nBetrag;
            tParam.strID = strReceipt;

            StartThread();
            return true;

        }

        //************************************************************************

        public override bool PreAuthAsync(long nBetrag, String strTxId)
        {
            // The transaction id is handed to the worker in tParam; unlike the partial, capture
            // and cancel variants, strTransactionID on the instance is not set here.
            Log("-----------------  Hobex ZVT PreAuthAsync(" + helper.Ziff2Komm(nBetrag, '.') + ", TxId = " + strTxId + ")  -----------------");
            if (!Test())
            {
                return false;
            }

            if (!Init(false)) { onDisplay("nicht möglich", false); return false; }

            setRequestInProgress(true);

            tParam = new ThreadParam(nProgIndex);
            tParam.strTxId = strTxId;
            tParam.fkt = ThreadFKT.PreAuth;
            tParam.nAmount = nBetrag;

            StartThread();

            return true;
        }

        public override bool PreAuthPartialAsync(long nBetrag, String strTxId)
        {
            Log("-----------------  Hobex ZVT PreAuthPartialAsync(" + helper.Ziff2Komm(nBetrag, '.') + ", TxId = " + strTxId + ")  -----------------");
            if (!Test())
            {
                return false;
            }

            if (!Init(false)) { onDisplay("nicht möglich", false); return false; }

            // Stores the id on the instance before the worker starts, in addition to passing it in
            // tParam.
            strTransactionID = strTxId;
            setRequestInProgress(true);
    
            tParam = new ThreadParam(nProgIndex);
            tParam.strTxId = strTxId;
            tParam.fkt = ThreadFKT.PrePartial;
            tParam.nAmount = nBetrag;

            StartThread();

            return true;
        }

        //************************************************************************

        public override bool PreAuthCaptureAsync(long nBetrag, String strTxId)
        {
            Log("-----------------  Hobex ZVT PreAuthCaptureAsync(" + helper.Ziff2Komm(nBetrag, '.') + ", TxId = " + strTxId + ")  -----------------");
            if (!Test())
            {
                return false;
            }

            if (!Init(false)) { onDisplay("nicht möglich", false); return false; }

            // Same storing of the transaction id as in the partial pre-authorisation.
            strTransactionID = strTxId;
            setRequestInProgress(true);
    
            tParam = new ThreadParam(nProgIndex);
            tParam.strTxId = strTxId;
            tParam.fkt = ThreadFKT.PreCapture;
            tParam.nAmount = nBetrag;

            StartThread();

            return true;
        }

        public override bool PreAuthCancleAsync(long nBetrag, String strTxId)
        {
            Log("-----------------  Hobex ZVT PreAuthCancleAsync(" + helper.Ziff2Komm(nBetrag, '.') + ", TxId = " + strTxId + ")  -----------------");
            if (!Test())
            {
                return false;
            }

            if (!Init(false)) { onDisplay("nicht möglich", false); return false; }
                // Stored only after Init succeeded, so a failed Init leaves the previous id in
                // place.
                strTransactionID = strTxId;
            setRequestInProgress(true);
    
            tParam = new ThreadParam(nProgIndex);
            tParam.strTxId = strTxId;
            tParam.fkt = ThreadFKT.PreCancel;
            tParam.nAmount = nBetrag;

            StartThread();

            return true;
        }

        public override bool BalanceSync(out String strMeldung, out List<string> listBeleg)
        {
            Log("-----------------  Hobex ZVT BalanceSync (Tagesabschluss)  -----------------");
            // listBeleg and strMeldung are assigned first, so the caller gets an empty list and
            // text even on the early returns.
            listBeleg = new List<string>();
            strMeldung = "";

            if (!ExistDll())
            {
                strMeldung = strNotExist;
                return false;
            }

            if (IsRunning())
            {
                strMeldung = szBusy;
                return false;
            }

            if (!Init(false))
            {
                strMeldung = "nicht möglich";
                return false;
            }

            AutoResetEvent are = new AutoResetEvent(false);

            setRequestInProgress(true);

            bIsSync = true;
            SyncEvent = new ECR_EventArgs();

            tParam = new ThreadParam(nProgIndex);
            tParam.fkt = ThreadFKT.EndOfDay;

            StartThread();
            while (IsRunning())
            {
                Application.DoEvents();
                are.WaitOne(10, true);
            }

            setRequestInProgress(false);
            // The worker filled SyncEvent: the terminal's result and text, and the cardholder
            // receipt, whose lines go into listBeleg.
            listBeleg.AddRange(makeStringList(SyncEvent.strBeleg, true));
            strMeldung = SyncEvent.strText;
            bIsSync = false;
            // Unlike the sync purchase and refund, success here depends on the terminal result
            // code being OK.
            return SyncEvent.Result == ZvtResultCode.OK;
        }

        public override bool BalanceAsync()
        {
            Log("-----------------  Hobex ZVT BalanceAsync (Tagesabschluss)  -----------------");
            if (isInProgress) //Es läuft schon eine Transaktion
            {
                onDisplay("nicht möglich", false);
                return false;
            }
            // Only the in-progress flag is checked before Init; the Test call used by the other
            // async methods is not made here.
            if (!Init(true)) { onDisplay("nicht möglich", false); return false; }

            setRequestInProgress(true);

            tParam = new ThreadParam(nProgIndex);
            tParam.fkt = ThreadFKT.EndOfDay;

            StartThread();
            return true;
        }
    }
}
