/*
 * Connects the register's ECR interface to a SIX payment terminal through the TimApi library, with
 * every amount sent in EUR. The synchronous methods build a terminal with Init(false), run the
 * whole exchange while blocking, print receipts and close the terminal again. The asynchronous
 * methods call Init(true), which attaches TimApi event handlers, start a TimApi async call and
 * return; the handlers then print receipts through PrintReceipt, report through onFertig and clear
 * the in-progress flag. The terminal field is the shared session state: Init reuses it if present,
 * TerminalClose disposes it and sets it to null, and IsRunning and Abort test it. The receipt
 * number and transaction reference of a purchase or pre-authorization are kept in base properties,
 * so a later reversal or pre-authorization follow-up can use them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Windows.Forms;
using SIX.TimApi;

namespace Kassa
{
    class ECR_Six : ECR_Base, IECR
    {
        /// <summary>
        /// Built again each time Init creates a terminal; its AutoCommit value is read back in
        /// terminal_TransactionCompleted to choose between printing at once and committing
        /// asynchronously.
        /// </summary>
        private TerminalSettings settings;
        /// <summary>
        /// Null whenever no session is open; TerminalClose sets it back to null, and IsRunning,
        /// Abort and Stop decide what to do from that null check.
        /// </summary>
        private SIX.TimApi.Terminal terminal;
        /// <summary>
        /// Returned through strMeldung or onDisplay when Init returns false.
        /// </summary>
        private const string strInitFehler = "SIX Init - Fehler";
        /// <summary>
        /// Returned or displayed when ExistDll finds no TimApi.dll beside the executable.
        /// </summary>
        public const string strNotExist = "TimApi.dll fehlt";
        /// <summary>
        /// Receipts of a completed transaction, held only when AutoCommit is off, until
        /// terminal_CommitCompleted prints them and clears the list.
        /// </summary>
        List<Receipt> receipts;

        /// <summary>
        /// Disconnects and disposes the terminal, then sets the field to null. TimApiDispose runs
        /// even when the terminal is already null, so calling this twice in a row is allowed.
        /// Exceptions from these calls are not caught here, which is why Exit and BalanceSync wrap
        /// it in their own handlers.
        /// </summary>
        private void TerminalClose()
        {
            if (terminal != null)
            {
                terminal.Disconnect();
                terminal.Dispose();
                terminal = null;
            }

            SIX.TimApi.Terminal.TimApiDispose();
        }

        /// <summary>
        /// True once terminal_TransactionCompleted has stored a TransSeq from a purchase or
        /// pre-authorization; any other completed transaction type stores "" and makes this false
        /// again.
        /// </summary>
        public bool canReverse { get { return !string.IsNullOrEmpty(strReceiptNo); } }
        public string getReverse { get { return strReceiptNo; } }
        /// <summary>
        /// Hides the base member but only forwards to it, so this class and the base class read and
        /// write one shared value.
        /// </summary>
        public new string strReceiptNo
        {
            set
            {
                base.strReceiptNo = value;
            }
            get { return base.strReceiptNo; }
        }

        public new string strTransactionID
        {
            set
            {
                base.strTransactionID = value;
            }
            get { return base.strTransactionID; }
        }
        public long getTip { get { return 0; } }

        /// <summary>
        /// Looks for TimApi.dll in the application base directory; the sync methods and some async
        /// methods call this first so that a missing library is reported with strNotExist before
        /// any terminal work starts.
        /// </summary>
        public static bool ExistDll()
        {
            return System.IO.File.Exists(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TimApi.dll"));
        }

        /// <summary>
        /// Gives German texts for the card, PIN, currency, network, timeout and cancel codes listed
        /// here; any other code falls through to ErrorMessages.GetErrorMessage with an empty second
        /// argument. If the result is empty, doException chooses the exception's own text instead.
        /// </summary>
        private string strFromErrorCode(Constants.ResultCode e)
        {
            if (e == Constants.ResultCode.DECLINED_CARD) return "Karte abgelehnt";
            if (e == Constants.ResultCode.ERROR_CARD) return "Karte Lesefehler";
            if (e == Constants.ResultCode.CARD_LOCKED) return "Karte gesperrt";
            if (e == Constants.ResultCode.CARD_FAILURE) return "Karte Fehler";
            if (e == Constants.ResultCode.CARD_EXPIRED) return "Karte abgelaufen";
            if (e == Constants.ResultCode.CARD_DATE_FAILURE) return "Karte Datumfehler";
            if (e == Constants.ResultCode.CARD_NUMBER_INVALID) return "Karte Nummer ungültig";
            if (e == Constants.ResultCode.CURRENCY_INVALID) return "ungültige Währung";
            if (e == Constants.ResultCode.INVALID_PIN) return "ungültiger PIN";
            if (e == Constants.ResultCode.NET_ERROR) return "Netzwerk Fehler";
            if (e == Constants.ResultCode.TIMEOUT) return "Zeit abgelaufen";
            if (e == Constants.ResultCode.OPERATION_CANCELED) return "Zahlung Abgebrochen";
            if (e == Constants.ResultCode.NO_CONNECTION) return "Keine Verbindung";
            if (e == Constants.ResultCode.CONNECTION_TIMEOUT) return "Verbindung Timeout";
            if (e == Constants.ResultCode.CARD_UNKNOWN) return "Karte unbekannt";

            return ErrorMessages.GetErrorMessage(e, "");
        }

        /// <summary>
        /// Looks up the ECR master data by nProgIndex and returns without output if there is none.
        /// Merchant receipts print unless DR_MERCHANT_KEIN_DRUCK is set, but bSig overrides that
        /// setting, and they are always written to the protocol with false. Cardholder receipts
        /// print unless DR_CARD_KEIN_DRUCK is set, and are always sent to onBeleg and written to
        /// the protocol with true. Receipts for any other recipient are ignored.
        /// </summary>
        private void PrintReceipt(SIX.TimApi.Receipt rec, bool bSig)
        {
            StammECR ecr = Globals.StammDaten.getStammECR(nProgIndex, false);
            if (ecr == null) return;

            if (rec.Recipient == Constants.Recipient.MERCHANT)
            {
                if (!ecr.DR_MERCHANT_KEIN_DRUCK || bSig)
                    PrintStr(ecr.DruMerchand, rec.Value, ecr.DR_MERCHANT_KOPIE, ecr.DR_MERCHANT_ANPASSEN);

                WriteProt(false, rec.Value);
            }
            if (rec.Recipient == Constants.Recipient.CARDHOLDER)
            {
                if (!ecr.DR_CARD_KEIN_DRUCK)
                    PrintStr(ecr.DruCardHolder, rec.Value, ecr.DR_CARD_KOPIE, ecr.DR_CARD_ANPASSEN);
                onBeleg(ZvtResultCode.CardHolder, true, rec.Value);
                WriteProt(true, rec.Value);
            }
        }

        /// <summary>
        /// Only stores the index and subscribes the given handlers; no terminal exists until one of
        /// the operations calls Init.
        /// </summary>
        public ECR_Six(int nInd, EventHandler<ECR_EventArgs> _evDisplay = null,
                                 EventHandler<ECR_EventArgs> _evProgress = null,
                                 EventHandler<ECR_EventArgs> _evFertig = null,
                                 EventHandler<ECR_EventArgs> _evBeleg = null)
        {
            this.nProgIndex = nInd;

            if (_evDisplay != null) this.evDisplay += _evDisplay;
            if (_evProgress != null) this.evProgress += _evProgress;
            if (_evFertig != null) this.evFertig += _evFertig;
            if (_evBeleg != null) this.evBeleg += _evBeleg;
        }

        /// <summary>
        /// Returns true when a terminal is ready. The bAsync argument only decides whether the
        /// completion events are wired, so the sync methods get their results as return values. It
        /// returns false, with a log entry, when master data is missing or the ECR type is not SIX.
        /// </summary>
        private bool Init(bool bAsync)
        {
            // An existing terminal is reused. Its TransactionData is cleared so that a TransSeq
            // from an earlier reversal or pre-authorization is not sent again. If clearing it
            // throws, execution falls through and a new terminal replaces the old one.
            if (this.terminal != null)
            {
                try
                {
                    terminal.TransactionData = null;
                    return true;
                }
                catch (Exception ) { }
            }
            StammECR ecr = Globals.StammDaten.getStammECR(nProgIndex, false);
            if (ecr == null)
            {
                Globals.KassaLog.Error("ECR-SIX: Keine Stammdaten vorhanden");
                return false;
            }
            if (ecr.ecrTyp != StammECR.ECRTyp.SIX)
            {
                Globals.KassaLog.Error(string.Format("ECR-SIX {0}: Ungültiger ECR Typ ({1})", ecr.Display, ecr.ecrTyp));
                return false;
            }

            this.settings = new SIX.TimApi.TerminalSettings();
            // With AutoCommit true, terminal_TransactionCompleted prints the receipts and reports
            // success at once instead of calling CommitAsync.
            settings.AutoCommit = true;
            settings.IntegratorId = "YOUR-INTEGRATOR-ID";
            // The TimApi log folder lies beside the executable.
            string s = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", "TimLOG");
            settings.LogDir = s;
            // The log folder is created if it does not exist yet, so the TimApi logger has a
            // folder to write to.
            if (!Directory.Exists(s)) Directory.CreateDirectory(s);

            // Settings with an empty TID, an empty IP or a port of zero or less are skipped, and
            // TimApi keeps its own value for them.
            if (!string.IsNullOrEmpty(ecr.strTID))
                settings.TerminalId = ecr.strTID;
            if (!string.IsNullOrEmpty(ecr.strIP))
                settings.ConnectionIPString = ecr.strIP;
            if (ecr.nPort > 0)
                settings.ConnectionIPPort = ecr.nPort;

            settings.ConnectionMode = Constants.ConnectionMode.INTERNET;
            settings.ProtocolType = Constants.ProtocolType.PaymentServer;

            terminal = new Terminal(this.settings);
            // Cardholder receipts always request the SIGNATURE flag. The STATEMENT flag is added
            // only when DR_CARD_HEADER is false. Merchant receipts follow the same header rule
            // with DR_MERCHANT_HEADER, but never get the signature flag.
            List<Constants.PrintFlag> listHolder = new List<Constants.PrintFlag>();
            listHolder.Add(Constants.PrintFlag.SIGNATURE);
            if (!ecr.DR_CARD_HEADER)
                listHolder.Add(Constants.PrintFlag.STATEMENT);
            terminal.PrintOptions.Cardholder.PrintFlags = listHolder;
            terminal.PrintOptions.Cardholder.PrintWidth = ecr.DruCWidth;
            List< Constants.PrintFlag> listMerch = new List<Constants.PrintFlag>();
            if (!ecr.DR_MERCHANT_HEADER)
                listMerch.Add(Constants.PrintFlag.STATEMENT);
            terminal.PrintOptions.Merchant.PrintFlags = listMerch;
            terminal.PrintOptions.Merchant.PrintWidth = ecr.DruMWidth;

            if (bAsync)
            {
                // These subscriptions are made only when Init creates a new terminal; a reused
                // terminal keeps the handlers it got when it was first built.
                this.terminal.TerminalStatusChanged += new Terminal.TerminalStatusChangedHandler(terminal_TerminalStatusChanged);
                this.terminal.CommitCompleted += new Terminal.CommitCompletedEventHandler(terminal_CommitCompleted);
                this.terminal.TransactionCompleted += new Terminal.TransactionCompletedEventHandler(terminal_TransactionCompleted);
                this.terminal.BalanceCompleted += new Terminal.BalanceCompletedEventHandler(terminal_BalanceCompleted);
            }

            return true;
        }

        /// <summary>
        /// Picks the message in this order: the mapped text; if that is empty, Message when
        /// ErrorMessage is empty, otherwise LocalizedMessage. It then logs a fatal entry with the
        /// type, code, texts and stack trace, reports Error through onFertig and closes the
        /// terminal.
        /// </summary>
        private void doException(TimException e)
        {
            string err = strFromErrorCode(e.ResultCode);

            if (string.IsNullOrEmpty(err))
            {
                if (string.IsNullOrEmpty(e.ErrorMessage))
                    err = e.Message;
                else
                    err = e.LocalizedMessage;
            }
            string s1 = string.Format("{0} Exception:\nResultCode: {1} {2}\n{3}",
                                this.GetType(), e.ResultCode, err, e.LocalizedMessage);
            if (!string.IsNullOrEmpty(e.StackTrace)) s1 = s1 + "\n" + e.StackTrace;
            Globals.KassaLog.Fatal(s1);

            onFertig(ZvtResultCode.Error, err);
            this.TerminalClose();
        }

        public bool DllExists() { return ExistDll(); }

        /// <summary>
        /// Runs Activate, Transaction(PURCHASE), Commit and Deactivate in that order. Receipts from
        /// Activate and Deactivate are iterated but not printed. Transaction receipts are printed
        /// with bSig false, so the merchant copy follows DR_MERCHANT_KEIN_DRUCK. On a TimException,
        /// doException has already closed the terminal, and the caller gets LocalizedMessage.
        /// </summary>
        public bool PurchaseSync(long nBetrag, out string strMeldung)
        {
            if (!ExistDll())
            {
                strMeldung = strNotExist;
                return false;
            }
            Terminal.ActivateResponse activateResponse;
            Terminal.TransactionResponse balanceResponse;
            Terminal.DeactivateResponse deactivateResponse;
            // The currency is fixed, and nBetrag is passed to Amount unchanged.
            Amount amount = new Amount(nBetrag, "EUR");
            try
            {
                if (!Init(false))
                {
                    strMeldung = strInitFehler;
                    return false;
                }
                activateResponse = terminal.Activate();
                foreach (Receipt r in activateResponse.PrintData.Receipts)
                {
                }
                balanceResponse = terminal.Transaction(SIX.TimApi.Constants.TransactionType.PURCHASE, amount);
                foreach (Receipt r in balanceResponse.PrintData.Receipts)
                {
                    PrintReceipt(r, false);
                }
                terminal.Commit();
                deactivateResponse = terminal.Deactivate();
                foreach (Receipt r in deactivateResponse.PrintData.Receipts)
                {
                }

            }
            catch (TimException e)
            {
                doException(e);
                strMeldung = e.LocalizedMessage;
                return false;
            }
            strMeldung = "Zahlung OK";
            TerminalClose();
            return true;
        }

        /// <summary>
        /// Returns true as soon as the request is started; the outcome arrives later through
        /// terminal_TransactionCompleted and onFertig. A call made while another request is in
        /// progress is refused with szBusy.
        /// </summary>
        public bool PurchaseAsync(long nBetrag)
        {
            if (!ExistDll())
            {
                onDisplay(strNotExist);
                return false;
            }
            if (isInProgress)
            {
                onDisplay(szBusy);
                return false;
            }
            Amount amount = new Amount(nBetrag, "EUR");
            try
            {
                if (!Init(true))
                {
                    onDisplay(strInitFehler);
                    return false;
                }
                // The flag is set only after Init succeeds and before TransactionAsync starts, so
                // a second call made during the transaction is refused by the isInProgress check.
                setRequestInProgress(true);

                // Cleared so the purchase carries no reference left over from an earlier reversal
                // or pre-authorization on a reused terminal.
                terminal.TransactionData = null;
                terminal.TransactionAsync(SIX.TimApi.Constants.TransactionType.PURCHASE, amount);
            }
            catch (TimException e)
            {
                doException(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Follows the same Activate, Transaction, Commit, Deactivate sequence as PurchaseSync,
        /// with the CASH_REFUND transaction type and the message "Refundierung OK".
        /// </summary>
        public bool RefundSync(long nBetrag, out string strMeldung)
        {
            if (!ExistDll())
            {
                strMeldung = strNotExist;
                return false;
            }
            Terminal.ActivateResponse activateResponse;
            Terminal.TransactionResponse balanceResponse;
            Terminal.DeactivateResponse deactivateResponse;
            Amount amount = new Amount(nBetrag, "EUR");
            try
            {
                if (!Init(false))
                {
                    strMeldung = strInitFehler;
                    return false;
                }
                activateResponse = terminal.Activate();
                foreach (Receipt r in activateResponse.PrintData.Receipts)
                {
                }
                balanceResponse = terminal.Transaction(SIX.TimApi.Constants.TransactionType.CASH_REFUND, amount);
                foreach (Receipt r in balanceResponse.PrintData.Receipts)
                {
                    PrintReceipt(r,false);
                }
                terminal.Commit();
                deactivateResponse = terminal.Deactivate();
                foreach (Receipt r in deactivateResponse.PrintData.Receipts)
                {
                }

            }
            catch (TimException e)
            {
                doException(e);
                strMeldung = e.LocalizedMessage;
                return false;
            }
            strMeldung = "Refundierung OK";
            TerminalClose();
            return true;
        }

        /// <summary>
        /// Has no terminal exchange: it reports an error through onFertig at once and returns
        /// false.
        /// </summary>
        public bool RefundAsync(long nBetrag)
        {
            onFertig(ZvtResultCode.Error, "Nicht implementiert");
            return false;
        }

        /// <summary>
        /// Reverses the last stored purchase or pre-authorization by passing its TransSeq; the call
        /// is refused while a request is running or when nothing is stored.
        /// </summary>
        public bool ReversalAsync(long nBetrag)
        {
            if (isInProgress || !canReverse)
            {
                onDisplay("nicht möglich");
                return false;
            }
            return ReversalAsync(strReceiptNo, nBetrag);
        }

        /// <summary>
        /// An empty receipt number or "0" is rejected. Otherwise the receipt number is sent as
        /// TransSeq to identify the transaction to reverse, and the result arrives in
        /// terminal_TransactionCompleted, which then clears the stored receipt number.
        /// </summary>
        public bool ReversalAsync(string strReceipt, long nBetrag)
        {
            if (string.IsNullOrEmpty(strReceipt))
            {
                onDisplay("nicht möglich");
                return false;
            }
            if (strReceipt == "0")
            {
                onDisplay("nicht möglich");
                return false;
            }

            Amount amount = new Amount(nBetrag, "EUR");
            try
            {
                if (!Init(true))
                {
                    onDisplay(strInitFehler);
                    return false;
                }
                SIX.TimApi.TransactionData t = new SIX.TimApi.TransactionData();
                t.TransSeq = strReceipt;
                terminal.TransactionData = t;
                terminal.TransactionAsync(SIX.TimApi.Constants.TransactionType.REVERSAL, amount);
            }
            catch (TimException e)
            {
                doException(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requests a balance without Activate. Each receipt is written to the protocol and split
        /// by makeStringList into listBeleg instead of being printed. On success, Exit closes the
        /// terminal and clears the in-progress flag.
        /// </summary>
        public bool BalanceSync(out string strMeldung, out List<string> listBeleg)
        {
            listBeleg = new List<string>();
            strMeldung = "";

            if (!ExistDll())
            {
                strMeldung = strNotExist;
                return false;
            }
            Terminal.TransactionResponse balanceResponse;
            try
            {
                if (!Init(false))
                {
                    strMeldung = strInitFehler;
                    return false;
                }
                balanceResponse = terminal.Balance();
                foreach (Receipt r in balanceResponse.PrintData.Receipts)
                {
                    WriteProt(false, r.Value);
                    string[] strL = makeStringList(r.Value, true);
                    for(int i= 0; i < strL.Length; i++)
                        listBeleg.Add(strL[i]);
                }

                strMeldung = "Balance OK";
                Exit("Balance OK");
                return true;
            }
            catch (TimException e)
            {
                doException(e);
                strMeldung = e.LocalizedMessage;
            }
            // Reached only after a TimException. doException has already closed the terminal, so
            // this call only repeats TimApiDispose, and a failure here is logged rather than
            // thrown.
            try
            {
                TerminalClose();
            }
            catch (TimException ee)
            {
                Globals.KassaLog.Fatal("ECR_Six:BalanceSync()", ee);
            }
            return false;
        }

        /// <summary>
        /// The result arrives in terminal_BalanceCompleted. This method does not check ExistDll,
        /// and it does not set the in-progress flag.
        /// </summary>
        public bool BalanceAsync()
        {
            if (isInProgress)
            {
                onDisplay("nicht möglich");
                return false;
            }
            try
            {
                if (!Init(true))
                {
                    onDisplay(strInitFehler);
                    return false;
                }
                terminal.BalanceAsync();
            }
            catch (TimException e)
            {
                doException(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Follows the same steps as PurchaseAsync with PRE_AUTHORIZATION.
        /// terminal_TransactionCompleted stores the returned TransSeq, which the partial, capture
        /// and cancel calls then expect as strTxId.
        /// </summary>
        public bool PreAuthAsync(long nBetrag, string strTxId)
        {
            if (!ExistDll())
            {
                onDisplay(strNotExist);
                return false;
            }
            if (isInProgress)
            {
                onDisplay(szBusy);
                return false;
            }
            Amount amount = new Amount(nBetrag, "EUR");
            try
            {
                if (!Init(true))
                {
                    onDisplay(strInitFehler);
                    return false;
                }
                setRequestInProgress(true);

                terminal.TransactionData = null;
                terminal.TransactionAsync(SIX.TimApi.Constants.TransactionType.PRE_AUTHORIZATION, amount);
            }
            catch (TimException e)
            {
                doException(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends strTxId as TransSeq to refer to an earlier pre-authorization. An empty value or
        /// "0" is rejected with a display message only.
        /// </summary>
        public bool PreAuthPartialAsync(long nBetrag, string strTxId)
        {
            if (string.IsNullOrEmpty(strTxId))
            {
                onDisplay("nicht möglich");
                return false;
            }
            if (strTxId == "0")
            {
                onDisplay("nicht möglich");
                return false;
            }

            Amount amount = new Amount(nBetrag, "EUR");
            try
            {
                if (!Init(true))
                {
                    onDisplay(strInitFehler);
                    return false;
                }
                SIX.TimApi.TransactionData t = new SIX.TimApi.TransactionData();
                t.TransSeq = strTxId;
                terminal.TransactionData = t;
                terminal.TransactionAsync(SIX.TimApi.Constants.TransactionType.PRE_AUTHORIZATION_PARTIAL, amount);
            }
            catch (TimException e)
            {
                doException(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike PreAuthPartialAsync, every rejection and an Init failure also fire onFertig, so a
        /// caller waiting for completion is told the request ended.
        /// </summary>
        public bool PreAuthCaptureAsync(long nBetrag, string strTxId)
        {
            if (string.IsNullOrEmpty(strTxId))
            {
                onDisplay("nicht möglich");
                onFertig(ZvtResultCode.Error, "nicht möglich");
                return false;
            }
            if (strTxId == "0")
            {
                onDisplay("nicht möglich");
                onFertig(ZvtResultCode.Error, "nicht möglich");
                return false;
            }

            Amount amount = new Amount(nBetrag, "EUR");
            try
            {
                if (!Init(true))
                {
                    onDisplay(strInitFehler);
                    onFertig(ZvtResultCode.Error, "nicht möglich");
                    return false;
                }
                SIX.TimApi.TransactionData t = new SIX.TimApi.TransactionData();
                t.TransSeq = strTxId;
                terminal.TransactionData = t;
                terminal.TransactionAsync(SIX.TimApi.Constants.TransactionType.PRE_AUTHORIZATION_COMPLETION, amount);
            }
            catch (TimException e)
            {
                doException(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rejections of strTxId fire onFertig as well, but an Init failure is shown only through
        /// onDisplay.
        /// </summary>
        public bool PreAuthCancleAsync(long nBetrag, string strTxId)
        {
            if (string.IsNullOrEmpty(strTxId))
            {
                onDisplay("nicht möglich");
                onFertig(ZvtResultCode.Error, "nicht möglich");
                return false;
            }
            if (strTxId == "0")
            {
                onDisplay("nicht möglich");
                onFertig(ZvtResultCode.Error, "nicht möglich");
                return false;
            }

            Amount amount = new Amount(nBetrag, "EUR");
            try
            {
                if (!Init(true))
                {
                    onDisplay(strInitFehler);
                    return false;
                }
                SIX.TimApi.TransactionData t = new SIX.TimApi.TransactionData();
                t.TransSeq = strTxId;
                terminal.TransactionData = t;
                terminal.TransactionAsync(SIX.TimApi.Constants.TransactionType.PRE_AUTHORIZATION_CANCELLED, amount);
            }
            catch (TimException e)
            {
                doException(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// True from the moment Init creates a terminal until TerminalClose sets the field back to
        /// null.
        /// </summary>
        public bool IsRunning()
        {
            if (terminal == null) return false;
            return true;
        }

        /// <summary>
        /// Returns false when no terminal exists. Otherwise it ends the session through Exit, which
        /// clears the in-progress flag and closes the terminal.
        /// </summary>
        public bool Abort(out string strMessage)
        {
            strMessage = "Abort...";
            if (terminal == null)
            {
                strMessage = "nicht aktiv";
                return false;
            }
            Exit("SIX-Abort");
            strMessage = "Beendet";
            return true;
        }

        /// <summary>
        /// Logs to the TimApi logger before closing, because TerminalClose sets the terminal to
        /// null. If closing throws, the error goes to doException, which reports it through
        /// onFertig and calls TerminalClose again.
        /// </summary>
        public void Exit(string reason)
        {
            if (terminal != null)
                terminal.logger.log(SIX.TimApi.Utility.Logger.Level.INFO, "ECR_Six.Exit(" + reason + ")");
            setRequestInProgress(false);
            try
            {
                this.TerminalClose();
            }
            catch (TimException e)
            {
                if (terminal != null)
                    terminal.logger.log(SIX.TimApi.Utility.Logger.Level.INFO, "ECR_Six.Exit(" + reason + ") Exception: " + e.Message);
                doException(e);
            }
        }

        /// <summary>
        /// Joins the non-empty display lines with CRLF. The second onDisplay argument is false only
        /// while the reader status is WAIT_FOR_CARD_INC_PIN_INPUT.
        /// </summary>
        private void terminal_TerminalStatusChanged(object sender, SIX.TimApi.TerminalStatus status)
        {
            string mesg = "";
            foreach (string s in status.DisplayContent)
            {
                if (!string.IsNullOrEmpty(s))
                    mesg += s + "\r\n";
            }
            onDisplay(mesg, (status.CardReaderStatus != Constants.CardReaderStatus.WAIT_FOR_CARD_INC_PIN_INPUT));
        }

        /// <summary>
        /// On success, the TransSeq and TransRef are stored for purchase and pre-authorization and
        /// cleared for every other type. With AutoCommit off, CommitAsync is started and the
        /// receipts are held for terminal_CommitCompleted. With AutoCommit on, as Init sets it, the
        /// receipts print at once, OK is reported and the flag is cleared. On error, the terminal
        /// is closed before the failure is reported.
        /// </summary>
        private void terminal_TransactionCompleted(object sender, Terminal.TransactionCompletedEventArgs e)
        {
            if (e.TimError == null)
            {
                if (e.TransactionResponse.TransactionType == Constants.TransactionType.PURCHASE)
                {
                    strReceiptNo = e.TransactionResponse.TransactionInformation.TransSeq;
                    strTransactionID = e.TransactionResponse.TransactionInformation.TransRef;
                }
                else if (e.TransactionResponse.TransactionType == Constants.TransactionType.PRE_AUTHORIZATION)
                {
                    strReceiptNo = e.TransactionResponse.TransactionInformation.TransSeq;
                    strTransactionID = e.TransactionResponse.TransactionInformation.TransRef;
                }
                else
                {
                    strReceiptNo = "";
                    strTransactionID = "";
                }
                try
                {
                    if (!terminal.Settings.AutoCommit)
                    {
                        terminal.CommitAsync();
                        receipts = e.TransactionResponse.PrintData.Receipts;
                    }
                    else
                    {
                        // bSig is true when the cardholder verification was a signature, which
                        // forces the merchant copy to print even if it is normally suppressed.
                        bool bSig = (e.TransactionResponse?.TransactionInformation.Cvm == Constants.Cvm.SIGNATURE);
                        e.TransactionResponse?.PrintData.Receipts.ForEach(r => PrintReceipt(r, bSig));
                        onFertig(ZvtResultCode.OK, "Transaktion OK");
                        setRequestInProgress(false);
                    }
                }
                catch (TimException te)
                {
                    doException(te);
                }
            }
            else
            {
                this.TerminalClose();
                onFertig(ZvtResultCode.Error, e.TimError.LocalizedMessage);
                setRequestInProgress(false);
            }
        }

        /// <summary>
        /// A cancelled commit is reported as Abbruch. Otherwise OK is reported, and the receipts
        /// held from the transaction are printed and then cleared. Receipts delivered with the
        /// commit itself are printed in both cases. An error goes to doException.
        /// </summary>
        private void terminal_CommitCompleted(object sender, Terminal.CommitCompletedEventArgs e)
        {
            if (e.TimError == null)
            {
                if (e.Cancelled)
                {
                    onFertig(ZvtResultCode.Abbruch, "Transaktion abgebrochen");
                }
                else
                {
                    onFertig(ZvtResultCode.OK, "Transaktion OK");
                    receipts?.ForEach(r => PrintReceipt(r, false));
                    receipts?.Clear();
                }
                e.PrintData?.Receipts?.ForEach(r => PrintReceipt(r, false));
            }
            else
                doException(e.TimError);
        }

        /// <summary>
        /// On success, every receipt is printed with bSig true, so the merchant balance receipt
        /// prints even when DR_MERCHANT_KEIN_DRUCK is set.
        /// </summary>
        private void terminal_BalanceCompleted(object sender, Terminal.BalanceCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                onFertig(ZvtResultCode.Error, e.TimError.LocalizedMessage);
            }
            else
            {
                e.BalanceResponse.PrintData.Receipts.ForEach(r => PrintReceipt(r, true));
                onFertig(ZvtResultCode.OK, "Transaktion OK");
            }
        }

        /// <summary>
        /// With no terminal, Abbruch is reported directly; otherwise Cancel is sent, and a
        /// TimException from it is only displayed. In every case the in-progress flag is cleared
        /// and the terminal is closed afterwards.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (terminal == null)
                    onFertig(ZvtResultCode.Abbruch, "Abbruch !");
                else
                    terminal.Cancel();
            }
            catch (TimException e)
            {
                onDisplay(e.LocalizedMessage);
            }
            setRequestInProgress(false);
            this.TerminalClose();
        }
    }
}
