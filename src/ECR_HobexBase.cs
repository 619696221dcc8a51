/*
 * Drives a payment terminal through the Hobex.ECR.Terminal library on a background worker thread,
 * and reports results to the till through the display, finished and receipt events inherited from
 * ECR_Base. A subclass creates the terminal client, fills tParam with the operation, the amount in
 * cents and any IDs, then calls StartThread. DoThread dispatches on tParam.fkt, converts cents to
 * currency units, prints receipts, stores the receipt number, transaction ID and tip for later
 * reversals, raises onFertig and clears terminal. The virtual Sync/Async methods return false
 * unless a subclass overrides them. Abort, Exit and Stop cancel through the same terminal field
 * the worker uses.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Hobex.ECR.Terminal;
using Hobex.ECR.Terminal.Tecs;
using Hobex.ECR.Terminal.Logger;


using System.Collections.Generic;
using System.Windows.Forms;
using static Kassa.ECR_HobexTECS;



namespace Kassa
{
	internal class ECR_HobexBase : ECR_Base, Kassa.IECR
	{
		#region HOBEX-common
		/// <summary>
		/// Does nothing while logDelegate is null; the constructor assigns it.
		/// </summary>
		public void Log(string strFormat, params Object[] args)
		{
			logDelegate?.Invoke(strFormat, args);
		}
		/// <summary>
		/// ECR_HobexZVT instances key a reversal on the receipt number and every other type on the
		/// transaction ID. It is true once a successful Purchase, Refund or PreAuth has stored that
		/// key, or once a caller has set it.
		/// </summary>
		public bool canReverse
		{
			get { return (!String.IsNullOrEmpty(GetType() == typeof(ECR_HobexZVT) ? strReceiptNo : strTransactionID)); }
		}
		/// <summary>
		/// Uses the same key selection as canReverse but returns the value itself, which may be
		/// null.
		/// </summary>
		public string getReverse
		{
			get { return (GetType() == typeof(ECR_HobexZVT) ? strReceiptNo : strTransactionID); }
		}
		public string getReceiptNo
		{
			get { return strReceiptNo; }
		}
		public string getTransactionID
		{
			get { return strTransactionID; }
		}
		/// <summary>
		/// Holds the tip in cents from the last successful Purchase, Refund, PreAuth, Capture or
		/// PreAuth cancel, and is zero after construction.
		/// </summary>
		public long getTip
		{
			get { return nTip; }
		}
		/// <summary>
		/// Runs before asynchronous requests start. It fails, with a log entry and an on-screen
		/// message, when the SDK assembly is missing or the isInProgress flag is set; the worker
		/// thread itself is checked by IsRunning.
		/// </summary>
		public bool Test()
		{
			if (!ExistDll())
			{
				Log(ECR_HobexBase.strNotExist);
				onDisplay(ECR_HobexBase.strNotExist, false);
				return false;
			}

			if (isInProgress)
			{
				Log(szBusy);
				onDisplay(szBusy, false);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Subscribes only the handlers that are non-null. The initial tParam carries fkt none, so
		/// a worker started without a new tParam finishes without raising any event.
		/// </summary>
		public ECR_HobexBase(int nInd, EventHandler<ECR_EventArgs> _evDisplay, EventHandler<ECR_EventArgs> _evProgress, EventHandler<ECR_EventArgs> _evFertig, EventHandler<ECR_EventArgs> _evBeleg) : base()
		{
			nProgIndex = nInd;

			if (_evDisplay != null)
				evDisplay += _evDisplay;
			if (_evProgress != null)
				evProgress += _evProgress;
			if (_evFertig != null)
				evFertig += _evFertig;
			if (_evBeleg != null)
				evBeleg += _evBeleg;

			// Each instance writes to its own monthly log file for terminal index nInd.
			if (logDelegate == null)
				logDelegate = getECR_Log(nInd);


			tParam = new ThreadParam(nProgIndex);
			tParam.nIndex = nProgIndex;

			nTip = 0;
		}

		/// <summary>
		/// Runs on the finalizer thread when the object is collected and aborts any terminal still
		/// assigned.
		/// </summary>
		~ECR_HobexBase()
		{
			Exit("~ECR_HobesBase");
		}

		/// <summary>
		/// Looks only in the application base directory, so the SDK assembly must be deployed next
		/// to the executable.
		/// </summary>
		public static bool ExistDll()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			string dll = Path.Combine(dir, "Hobex.ECR.Terminal.dll");
			bool ex = File.Exists(dll);

			return ex;
		}

		/// <summary>
		/// Nothing is printed or written to the protocol when no master data exists for this
		/// terminal. The signature flag lets a merchant copy print even when merchant printing is
		/// switched off. Customer printing depends only on DR_CARD_KEIN_DRUCK, and onBeleg fires
		/// even when the customer copy is not printed.
		/// </summary>
		public void PrintReceipt(bool bMerchant, string strReceipt, bool bSig)
		{
			StammECR ecr = Globals.StammDaten.getStammECR(nProgIndex, false);
			if (ecr == null)
				return;

			if (!bSig)
			{
				// The comparison ignores case, so a receipt line "UNTERSCHRIFT:" also sets the
				// flag.
				if (strReceipt.IndexOf("Unterschrift", StringComparison.InvariantCultureIgnoreCase) >= 0)
					bSig = true;
			}
			if (!bSig)
			{
				if (strReceipt.IndexOf("Signature", StringComparison.InvariantCultureIgnoreCase) >= 0)
					bSig = true;
			}
			if (bMerchant)
			{
				if (!ecr.DR_MERCHANT_KEIN_DRUCK || bSig)
					ECR_Base.PrintStr(ecr.DruMerchand, strReceipt, ecr.DR_MERCHANT_KOPIE, ecr.DR_MERCHANT_ANPASSEN);
			}
			else
			{
				if (!ecr.DR_CARD_KEIN_DRUCK)
					ECR_Base.PrintStr(ecr.DruCardHolder, strReceipt, ecr.DR_CARD_KOPIE, ecr.DR_CARD_ANPASSEN);

				onBeleg(ZvtResultCode.CardHolder, true, strReceipt);
			}
			// Receives true for the customer receipt and false for the merchant receipt.
			ECR_Base.WriteProt(!bMerchant, strReceipt);
		}


		/// <summary>
		/// Receives intermediate status from the SDK during a request and is subscribed when the
		/// client is created. It prefers the German status text and falls back to the plain event
		/// message when that text is empty.
		/// </summary>
		public void TerminalCallback(object sender, InfoEventArgs e)
		{
			string strDisp = e.IntermediateStatusInformation.MessageDE;
			if (String.IsNullOrEmpty(strDisp))
				strDisp = e.Message;
			onDisplay(strDisp, false);

			Log("Terminal Callback: " + strDisp);
		}
		/// <summary>
		/// Logs the type, message, inner message and stack trace to both logs, reports Error to the
		/// till, then tries to abort the terminal. A failure while aborting is only logged.
		/// Clearing terminal means the next request needs a new client. DoThread calls this when
		/// tParam is missing.
		/// </summary>
		void doException(Exception e)
		{
			string strError = String.Format("{0} Exception:\n{1}", GetType(), e.Message);
			if (!String.IsNullOrEmpty(e.InnerException?.Message))
				strError += "\n" + e.InnerException.Message;
			if (!String.IsNullOrEmpty(e.StackTrace))
				strError += "\n" + e.StackTrace;

			Log(strError);
			Globals.KassaLog.Fatal(strError);

			onFertig(ZvtResultCode.Error, e.Message);

			try
			{
				if (terminal != null)
					terminal.Abort();
			}
			catch (Exception e1)
			{
				strError = String.Format("{0} Exception:\n{1}", GetType(), e1.Message);
				if (!String.IsNullOrEmpty(e1.InnerException?.Message))
					strError += "\n" + e1.InnerException.Message;
				if (!String.IsNullOrEmpty(e1.StackTrace))
					strError += "\n" + e1.StackTrace;

				Log(strError);
			}
			terminal = null;
		}
		#endregion HOBEX-common

		#region HOBEX-C#-SDK
		/// <summary>
		/// Holds one request for the worker. nAmount is in cents, for example 1250 becomes 12.5 in
		/// DoThread. strID is the receipt or transaction to reverse, and strTxId is the transaction
		/// ID for pre-authorisation steps. A negative index leaves ecr null.
		/// </summary>
		public class ThreadParam
		{
			public int nIndex;
			public long nAmount;
			public string strID;
			public string strTxId;
			public StammECR ecr;
			public ThreadFKT fkt;

			public ThreadParam(int _nIndex)
			{
				nIndex = _nIndex;
				nAmount = 0;

				if (nIndex >= 0)
					ecr = Globals.StammDaten.getStammECR(nIndex, false);
				else
					ecr = null;
			}
		}
		/// <summary>
		/// Selects the branch in DoThread. none matches no branch, so the worker ends without an
		/// event.
		/// </summary>
		public enum ThreadFKT
		{
			none = 0,
			Purchase,
			Reversal,
			Refund,
			PreAuth,
			PrePartial,
			PreCapture,
			PreCancel,
			EndOfDay,
			LogOn,
			LogOff,
			Status,
			Diagnose
		}
		/// <summary>
		/// Written by the calling thread before StartThread and read by the worker.
		/// </summary>
		public ThreadParam tParam;
		Thread HobexThread;
		/// <summary>
		/// Shared by the calling thread and the worker; each worker branch sets it to null when it
		/// finishes.
		/// </summary>
		public ECRBase terminal;
		LogFormat logDelegate;
		const string strInitFehler = "HOBEX Init - Fehler";
		long nTip;

		public const string strNotExist = "Hobex.ECR.Terminal.dll fehlt";

		public bool DllExists()
		{
			return ExistDll();
		}

		/// <summary>
		/// Returns true only when a worker thread exists, is alive and has been started.
		/// PurchaseSync polls this method.
		/// </summary>
		public bool IsRunning()
		{
			if (HobexThread == null)
				return false;
			if (!HobexThread.IsAlive)
				return false;

			if (HobexThread.ThreadState == ThreadState.Unstarted)
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// A finished Thread cannot be restarted, so a new one is created when none exists or the
		/// previous one has ended. While a worker is still alive its state is not Unstarted, so the
		/// call starts nothing.
		/// </summary>
		public void StartThread()
		{
			if (HobexThread == null)
				HobexThread = new Thread(DoThread);

			if (!HobexThread.IsAlive)
				HobexThread = new Thread(DoThread);

			if (HobexThread.ThreadState == ThreadState.Unstarted)
			{
				HobexThread.Start();
			}
		}

		/// <summary>
		/// The bForce value is passed on as the signature flag. LogOn, LogOff, Status and Diagnose
		/// therefore print their merchant copy even when merchant printing is disabled. The
		/// customer copy uses the short text when the master data sets DR_CARD_KURZ. Both the full
		/// and the short customer texts are logged.
		/// </summary>
		void threadPrint(Response res, bool bForce = false)
		{
			if (!String.IsNullOrEmpty(res.MerchantReceipt))
			{
				PrintReceipt(true, res.MerchantReceipt, bForce);
				Log(res.MerchantReceipt);
			}

			if (!String.IsNullOrEmpty(res.CustomerReceipt))
			{
				StammECR ecr = Globals.StammDaten.getStammECR(nProgIndex, false);

				PrintReceipt(false, ecr?.DR_CARD_KURZ == true ? res.ShortCustomerReceipt : res.CustomerReceipt, bForce);
				Log(res.CustomerReceipt);
				Log(res.ShortCustomerReceipt);
			}
		}
		/// <summary>
		/// Runs on the worker thread and expects terminal to have been created by the subclass
		/// before StartThread. For ECR_HobexZVT a Logon precedes every payment operation. An
		/// exception from an SDK call ends in the catch block, which reports Error.
		/// </summary>
		void DoThread()
		{
			if (tParam == null)
			{
				doException(new Exception("DoThread: kein Startparam"));
				Log("ECR_ZVT.DoThread: Exit");
				return;
			}

			try
			{
				if (tParam.fkt == ECR_HobexBase.ThreadFKT.Purchase)
				{
					if (GetType() == typeof(ECR_HobexZVT))
						terminal.Logon();
					var result = terminal.Purchase((double)tParam.nAmount / 100.0);

					Log(string.Format("{0}: Purchase {1}:\n\tReceipt No:{2}\n\tTransactionID:{3}",
						GetType(), (result.IsOk ? "OK" : result.ResponseText), result.ReceiptNo, result.TransactionId));

					threadPrint(result);

					if (!result.IsOk)
						onFertig(ZvtResultCode.Error, result.ResponseText);
					else
					{
						// These values feed canReverse and getReverse for a later reversal.
						strReceiptNo = result.ReceiptNo;
						strTransactionID = result.TransactionId;
						// Tip is converted back to cents and rounded, so a floating-point result
						// such as 0.29 * 100 = 28.999… is stored as 29.
						nTip = (long)Math.Round(result.TipAmount * 100);

						onFertig(ZvtResultCode.OK, "Zahlung OK");
					}

					terminal = null;
				}
				else if (tParam.fkt == ECR_HobexBase.ThreadFKT.Reversal)
				{
					if (GetType() == typeof(ECR_HobexZVT))
						terminal.Logon();
					// A successful reversal leaves the stored receipt number, transaction ID and
					// tip unchanged.
					var result = terminal.Cancel((double)tParam.nAmount / 100.0, tParam.strID);

					Log(string.Format("{0}: Reversal {1}:\n\tReceipt No:{2}\n\tTransactionID:{3}",
						GetType(), (result.IsOk ? "OK" : result.ResponseText), tParam.strID, tParam.strTxId));

					threadPrint(result);

					if (!result.IsOk)
						onFertig(ZvtResultCode.Error, result.ResponseText);
					else
						onFertig(ZvtResultCode.OK, "Storno OK");


					terminal = null;
				}

				else if (tParam.fkt == ECR_HobexBase.ThreadFKT.Refund)
				{
					if (GetType() == typeof(ECR_HobexZVT))
						terminal.Logon();
					var result = terminal.Refund((double)tParam.nAmount / 100.0);

					Log(string.Format("{0}: Refund (Gutschrift) {1}:\n\tReceipt No:{2}\n\tTransactionID:{3}",
						GetType(), (result.IsOk ? "OK" : result.ResponseText), strReceiptNo, strTransactionID));

					threadPrint(result);

					if (!result.IsOk)
						onFertig(ZvtResultCode.Error, result.ResponseText);
					else
					{
						strReceiptNo = result.ReceiptNo;
						strTransactionID = result.TransactionId;
						nTip = (long)Math.Round(result.TipAmount * 100);


						onFertig(ZvtResultCode.OK, "Gutschrift OK");
					}
					terminal = null;
				}

				else if (tParam.fkt == ECR_HobexBase.ThreadFKT.PreAuth)
				{
					if (GetType() == typeof(ECR_HobexZVT))
						terminal.Logon();
					Response result;
					// With no transaction ID a plain pre-authorisation is sent; otherwise the
					// overload that takes the ID is used.
					if (String.IsNullOrEmpty(tParam.strTxId))
						result = terminal.PreAuth((double)tParam.nAmount / 100.0);
					else
						result = terminal.PreAuth((double)tParam.nAmount / 100.0, tParam.strTxId);

					Log(string.Format("{0}: PreAuth {1}:\n\tReceipt No:{2}\n\tTransactionID:{3}",
						GetType(), (result.IsOk ? "OK" : result.ResponseText), result.ReceiptNo, result.TransactionId));

					threadPrint(result);

					if (!result.IsOk)
						onFertig(ZvtResultCode.Error, result.ResponseText);
					else
					{
						strReceiptNo = result.ReceiptNo;
						strTransactionID = result.TransactionId;
						nTip = (long)Math.Round(result.TipAmount * 100);

						onFertig(ZvtResultCode.OK, "Authorisation " + result.ResponseText);
					}
					terminal = null;
				}
				else if (tParam.fkt == ECR_HobexBase.ThreadFKT.PrePartial)
				{
					// No terminal call is made; the request always ends with an Error result.
					Log(string.Format("{0}: PreAuthPartial (Teilzahlung) nicht implementiert", GetType()));
					onFertig(ZvtResultCode.Error, "Partial (Teilzahlung) nicht implementiert");
					terminal = null;
				}
				else if (tParam.fkt == ECR_HobexBase.ThreadFKT.PreCapture)
				{
					if (GetType() == typeof(ECR_HobexZVT))
						terminal.Logon();
					var result = terminal.Capture((double)tParam.nAmount / 100.0, tParam.strTxId);

					Log(string.Format("{0}: PreAuthCapture {1}:\n\tReceipt No:{2}\n\tTransactionID:{3}",
						GetType(), (result.IsOk ? "OK" : result.ResponseText), result.ReceiptNo, result.TransactionId));

					threadPrint(result);

					if (!result.IsOk)
						onFertig(ZvtResultCode.Error, result.ResponseText);
					else
					{
						// The stored transaction ID is not replaced here, so it keeps the value
						// the caller set before starting the worker.
						strReceiptNo = result.ReceiptNo;
						nTip = (long)Math.Round(result.TipAmount * 100);

						onFertig(ZvtResultCode.OK, "Zahlung OK");
					}
					terminal = null;
				}
				else if (tParam.fkt == ECR_HobexBase.ThreadFKT.PreCancel)
				{
					if (GetType() == typeof(ECR_HobexZVT))
						terminal.Logon();
					var result = terminal.PreauthCancel((double)tParam.nAmount / 100.0, tParam.strTxId);

					Log(string.Format("{0}: PreAuthCancel {1}:\n\tReceipt No:{2}\n\tTransactionID:{3}",
						GetType(), (result.IsOk ? "OK" : result.ResponseText), result.ReceiptNo, result.TransactionId));

					threadPrint(result);

					if (!result.IsOk)
						onFertig(ZvtResultCode.Error, result.ResponseText);
					else
					{
						strReceiptNo = result.ReceiptNo;
						nTip = (long)Math.Round(result.TipAmount * 100);

						onFertig(ZvtResultCode.OK, "Cancel OK");
					}
					terminal = null;
				}
				else if (tParam.fkt == ECR_HobexBase.ThreadFKT.EndOfDay)
				{
					if (GetType() == typeof(ECR_HobexZVT))
						terminal.Logon();
					var result = terminal.CloseBatch();

					Log(string.Format("{0}: EndOfDay {1}:\n\tReceipt No:{2}\n\tTransactionID:{3}",
						GetType(), (result.IsOk ? "OK" : result.ResponseText), strReceiptNo, strTransactionID));

					threadPrint(result);

					if (!result.IsOk)
						onFertig(ZvtResultCode.Error, result.ResponseText);
					else
					{
						onFertig(ZvtResultCode.OK, "Tagabschluss OK");
					}
					terminal = null;
				}
				else if (tParam.fkt == ECR_HobexBase.ThreadFKT.LogOn)
				{
					var result = terminal.Logon();

					Log(string.Format("{0}: LogOn {1}:\n\tReceipt No:{2}\n\tTransactionID:{3}",
						GetType(), (result.IsOk ? "fertig" : result.ResponseText), strReceiptNo, strTransactionID));

					threadPrint(result, true);

					if (!result.IsOk)
						onFertig(ZvtResultCode.Error, (String.IsNullOrEmpty(result.ResponseText) ? "Logon nicht OK" : result.ResponseText));
					else
						onFertig(ZvtResultCode.OK, "Logon OK");
					terminal = null;
				}
				else if (tParam.fkt == ECR_HobexBase.ThreadFKT.LogOff)
				{
					var result = terminal.Logoff();
					threadPrint(result, true);

					Log(string.Format("{0}: LogOff {1}:\n\tReceipt No:{2}\n\tTransactionID:{3}",
						GetType(), (result.IsOk ? "fertig" : result.ResponseText), strReceiptNo, strTransactionID));

					if (!result.IsOk)
						onFertig(ZvtResultCode.Error, (String.IsNullOrEmpty(result.ResponseText) ? "Logoff nicht OK" : result.ResponseText));
					else
						onFertig(ZvtResultCode.OK, "Logoff OK");
					terminal = null;
				}
				else if (tParam.fkt == ECR_HobexBase.ThreadFKT.Status)
				{
					var result = terminal.Status();

					Log(string.Format("{0}: Status {1}:\n\tReceipt No:{2}\n\tTransactionID:{3}",
						GetType(), (result.IsOk ? "OK" : result.ResponseText), strReceiptNo, strTransactionID));

					threadPrint(result, true);

					// The result is reported as OK whatever result.IsOk says. The text combines
					// the response code, the response text and the software version.
					string strErg = "Status: (" + result.ResponseCode + ") " + result.ResponseText;
					strErg = strErg + "\n\tSW-Version: " + result.SwVersion;

					onFertig(ZvtResultCode.OK, strErg);
					terminal = null;
				}
				else if (tParam.fkt == ECR_HobexBase.ThreadFKT.Diagnose)
				{
					var result = terminal.Diagnosis();

					Log(string.Format("{0}: Diagnose {1}:\n\tReceipt No:{2}\n\tTransactionID:{3}",
						GetType(), (result.IsOk ? "OK" : result.ResponseText), strReceiptNo, strTransactionID));

					threadPrint(result, true);

					// Diagnose is likewise always reported as OK after its receipts are printed.
					onFertig(ZvtResultCode.OK, "Diagnose OK");
					terminal = null;
				}
			}
			catch (Exception e)
			{
				// Builds the same error text as doException but does not abort the terminal.
				string strError = String.Format("{0} Exception:\n{1}", GetType(), e.Message);
				if (!String.IsNullOrEmpty(e.InnerException?.Message))
					strError += "\n" + e.InnerException.Message;
				if (!String.IsNullOrEmpty(e.StackTrace))
					strError += "\n" + e.StackTrace;

				Log(strError);
				Globals.KassaLog.Fatal(strError);

				onFertig(ZvtResultCode.Error, e.Message);
			}
		}

		/// <summary>
		/// These base versions all return false, and the Sync variants set the message "BaseClass".
		/// BalanceSync also returns an empty receipt list.
		/// </summary>
		public virtual bool PurchaseSync(long nBetrag, out string strMeldung)
		{
			strMeldung = "BaseClass";
			return false;
		}
		public virtual bool PurchaseAsync(long nBetrag)
		{
			return false;
		}
		public virtual bool ReversalAsync(long nBetrag)
		{
			return false;
		}
		public virtual bool ReversalAsync(string strReceipt, long nBetrag)
		{
			return false;
		}
		public virtual bool RefundSync(long nBetrag, out string strMeldung)
		{
			strMeldung = "BaseClass";
			return false;
		}
		public virtual bool RefundAsync(long nBetrag)
		{
			return false;
		}
		public virtual bool BalanceSync(out string strMeldung, out List<string> listBeleg)
		{
			strMeldung = "BaseClass";
			listBeleg = new List<string>();
			return false;
		}
		public virtual bool BalanceAsync()
		{
			return false;
		}
		public virtual bool PreAuthAsync(long nBetrag, string strTxId)
		{
			return false;
		}
		public virtual bool PreAuthPartialAsync(long nBetrag, string strTxId)
		{
			return false;
		}
		public virtual bool PreAuthCaptureAsync(long nBetrag, string strTxId)
		{
			return false;
		}
		public virtual bool PreAuthCancleAsync(long nBetrag, string strTxId)
		{
			return false;
		}

		/// <summary>
		/// Returns false only when no terminal is assigned. Otherwise it returns true with
		/// "Beendet" even when the SDK abort fails or throws. The SDK's response is printed and
		/// shown only when IsOk is true. terminal is cleared after any abort that returns, but an
		/// exception leaves it assigned.
		/// </summary>
		public bool Abort(out string strMessage)
		{
			strMessage = "Abort...";
			if (terminal == null)
			{
				strMessage = "nicht aktiv";
				return false;
			}

			try
			{
				var result = terminal.Abort();
				if (result.IsOk)
				{
					strMessage = result.ResponseText;
					threadPrint(result);
					onDisplay(strMessage, false);
				}
				terminal = null;
			}
			catch (Exception e)
			{
				onDisplay(e.Message, false);
			}

			strMessage = "Beendet";
			return true;
		}
		/// <summary>
		/// Clears the in-progress flag before aborting, so a new request can pass Test right
		/// afterwards.
		/// </summary>
		public void Exit(string reason)
		{
			Log("Exit(" + reason + ") - ECR_HobexBase");
			setRequestInProgress(false);
			string strMsg;
			Abort(out strMsg);
		}
		/// <summary>
		/// Unlike Exit, it also clears terminal when Abort threw and left it assigned.
		/// </summary>
		public void Stop()
		{
			Log("Stop() - ECR_HobexBase");
			setRequestInProgress(false);
			string strMsg;
			Abort(out strMsg);
			terminal = null;
		}

		/// <summary>
		/// Writes to log/HOBEXLog next to the main log file, creating the folder if needed. The
		/// file name is the year and month plus the one-based terminal number, so index 0 gives
		/// "yyyy-MM_ECR_1.log". The name is fixed when the instance is built, so an instance that
		/// lives past the month end keeps writing to the earlier file.
		/// </summary>
		public static LogFormat getECR_Log(int nInd)
		{
			log ecrLog = new log();
			string strPath = Path.Combine(Path.GetDirectoryName(Globals.KassaLog.strLogFile), "log", "HOBEXLog");
			if (!Directory.Exists(strPath))
				Directory.CreateDirectory(strPath);

			strPath = Path.Combine(strPath, string.Format("{0}_ECR_{1}.log", DateTime.Now.ToString("yyyy-MM"), nInd + 1));
			ecrLog.strLogFile = strPath;
			return new LogFormat(ecrLog.InfoFormat);
		}
		#endregion HOBEX-C#-SDK

	}
}
