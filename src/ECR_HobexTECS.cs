/*
 * Connects the shared Hobex worker to a TECS network terminal. Each request method first checks
 * state with Test, or with ExistDll and IsRunning in PurchaseSync, then calls Init to build a
 * TecsClient from the terminal's master data. It then marks the request as in progress, fills a
 * new tParam and starts the base class worker, which reports the outcome through onFertig.
 * PurchaseSync alone blocks, polling the worker while it pumps the Windows message loop.
 * End-of-day closing is never sent to the terminal, and both balance methods only return a fixed
 * message.
 */
using Hobex.ECR.Terminal.Logger;
using Hobex.ECR.Terminal.Tecs;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using static Kassa.ECR_HobexTECS;


namespace Kassa
{
	internal class ECR_HobexTECS : ECR_HobexBase
	{
		#region HOBEX-TECS

		/// <summary>
		/// Both balance methods return this text instead of closing a batch.
		/// </summary>
		const string strTECS_TagNicht = "Tagesabschluss nicht möglich\nTECS: wird HOBEX-Seitig durchgeführt";



		public ECR_HobexTECS(int nInd, EventHandler<ECR_EventArgs> _evDisplay = null, EventHandler<ECR_EventArgs> _evProgress = null, EventHandler<ECR_EventArgs> _evFertig = null, EventHandler<ECR_EventArgs> _evBeleg = null) : base(nInd, _evDisplay, _evProgress, _evFertig, _evBeleg)
		{
		}

		/// <summary>
		/// Fails when master data is missing or the terminal type is not HOBEX_TECS. bAsync decides
		/// whether a failure is also reported through onFertig; synchronous callers get only
		/// strMeldung. A new client, with German language, EUR and TerminalCallback subscribed, is
		/// created for every request.
		/// </summary>
		bool Init(bool bAsync, out string strMeldung)
		{
			strMeldung = "";
			StammECR ecr = Globals.StammDaten.getStammECR(nProgIndex, false);
			if (ecr == null)
			{
				Globals.KassaLog.Error(string.Format("ECR-HOBEX TECS Init ({0}): Keine Stammdaten vorhanden", nProgIndex));
				strMeldung = "Keine Stammdaten";
				if (bAsync)
					onFertig(ZvtResultCode.Error, strMeldung);
				return false;
			}


			if (ecr.ecrTyp != StammECR.ECRTyp.HOBEX_TECS)
			{
				Globals.KassaLog.Error(string.Format("ECR-HOBEX TECS Init ({0}) - {1}: Ungültiger ECR Typ ({2})", nProgIndex, ecr.Display, ecr.ecrTyp));
				strMeldung = string.Format("Ungültiger ECR Typ ({0})", ecr.ecrTyp);
				if (bAsync)
					onFertig(ZvtResultCode.Error, strMeldung);
				return false;
			}

			try
			{
				Hobex.ECR.Terminal.Logger.LogManager.SetLogger(new Logger());

				// Milliseconds: 180000 ms is three minutes to wait for a terminal result.
				int resultTimeout = 180000;
				terminal = new TecsClient(ecr.strTID, ecr.strPW, ecr.strIP, ecr.nPort, resultTimeout, ecr.HOBEX_SSL, "DE", "EUR");
				terminal.TerminalCallback += TerminalCallback;
				return true;
			}
			catch (Exception e)
			{
				Globals.KassaLog.Error(string.Format("ECR-HOBEX TECS Init ({0}):\n{1}", nProgIndex, e.Message));
				strMeldung = e.Message;
				if (bAsync)
					onFertig(ZvtResultCode.Error, e.Message);
				return false;
			}
		}


		/// <summary>
		/// Blocks the caller until the worker ends. It returns true even when the payment is
		/// declined, because the outcome arrives through onFertig and not through the return value;
		/// strMeldung stays empty on that path.
		/// </summary>
		public override bool PurchaseSync(long nBetrag, out string strMeldung)
		{
			Log("-----------------  Hobex TECS PurchaseSync " + helper.Ziff2Komm(nBetrag, ',') + "  -----------------");

			strMeldung = "";
			if (!ECR_HobexBase.ExistDll())
			{
				strMeldung = ECR_HobexBase.strNotExist;
				return false;
			}

			if (IsRunning())
			{
				strMeldung = szBusy;
				return false;
			}

			if (!Init(false, out string strErr))
			{
				strMeldung = strErr;
				return false;
			}

			// Nothing ever sets this handle, so WaitOne always times out and acts as a 10 ms pause
			// between checks.
			AutoResetEvent waitHandle = new AutoResetEvent(false);
			setRequestInProgress(true);
			bIsSync = true;
			SyncEvent = new ECR_EventArgs();

			tParam = new ECR_HobexBase.ThreadParam(nProgIndex);
			tParam.fkt = ECR_HobexBase.ThreadFKT.Purchase;
			tParam.nAmount = nBetrag;


			StartThread();

			while (IsRunning())
			{
				// Pumps window messages so the user interface stays responsive while the worker
				// runs.
				Application.DoEvents();
				waitHandle.WaitOne(10, true);
			}

			setRequestInProgress(false);
			bIsSync = false;

			return (true);
		}
		/// <summary>
		/// Returns true as soon as the worker starts, and the payment result follows through
		/// onFertig. When Init fails, the error is reported through onFertig and also shown on the
		/// display.
		/// </summary>
		public override bool PurchaseAsync(long nBetrag)
		{
			Log("-----------------  Hobex TECS PurchaseAsync " + helper.Ziff2Komm(nBetrag, ',') + "  -----------------");

			if (!Test())
				return (false);

			if (!Init(true, out string strErr))
			{
				onDisplay(strErr, false);
				return false;
			}

			setRequestInProgress(true);

			tParam = new ECR_HobexBase.ThreadParam(nProgIndex);
			tParam.fkt = ECR_HobexBase.ThreadFKT.Purchase;
			tParam.nAmount = nBetrag;

			StartThread();

			return (true);
		}
		/// <summary>
		/// Follows the same pattern as PurchaseAsync. On success the worker stores the refund's
		/// receipt number and transaction ID as the new reversal key.
		/// </summary>
		public override bool RefundAsync(long nBetrag)
		{
			Log("-----------------  Hobex TECS RefundAsync (Gutschrift) " + helper.Ziff2Komm(nBetrag, ',') + "  -----------------");

			if (!Test())
				return (false);

			if (!Init(true, out string strErr))
			{
				onDisplay(strErr, false);
				return false;
			}

			setRequestInProgress(true);

			tParam = new ECR_HobexBase.ThreadParam(nProgIndex);
			tParam.fkt = ECR_HobexBase.ThreadFKT.Refund;
			tParam.nAmount = nBetrag;

			StartThread();

			return (true);
		}
		/// <summary>
		/// No amount is needed, so nAmount stays zero from the ThreadParam constructor.
		/// </summary>
		public bool Status()
		{
			Log("-----------------  Hobex TECS Status   -----------------");

			if (!Test())
				return (false);

			if (!Init(true, out string strErr))
			{
				onDisplay(strErr, false);
				return false;
			}

			setRequestInProgress(true);

			tParam = new ECR_HobexBase.ThreadParam(nProgIndex);
			tParam.fkt = ECR_HobexBase.ThreadFKT.Status;

			StartThread();

			return (true);
		}
		public bool Diagnose()
		{
			Log("-----------------  Hobex TECS Diagnose  -----------------");

			if (!Test())
				return (false);

			if (!Init(true, out string strErr))
			{
				onDisplay(strErr, false);
				return false;
			}

			setRequestInProgress(true);

			tParam = new ECR_HobexBase.ThreadParam(nProgIndex);
			tParam.fkt = ECR_HobexBase.ThreadFKT.Diagnose;

			StartThread();

			return (true);
		}
		/// <summary>
		/// Refuses while a request is running or no transaction ID is stored, and otherwise
		/// reverses the last stored transaction ID.
		/// </summary>
		public override bool ReversalAsync(long nBetrag)
		{
			if (isInProgress || !canReverse)
			{
				onDisplay("nicht möglich", false);
				return (false);
			}

			return ReversalAsync(strTransactionID, nBetrag);
		}
		/// <summary>
		/// Empty and "0" are rejected as identifiers. The value becomes tParam.strID, which the
		/// worker passes to Cancel.
		/// </summary>
		public override bool ReversalAsync(string strReceipt, long nBetrag)
		{
			Log("-----------------  Hobex TECS Reversal " + strReceipt + " - " + helper.Ziff2Komm(nBetrag, ',') + " -----------------");

			if (String.IsNullOrEmpty(strReceipt))
			{
				onDisplay("nicht möglich", false);
				return false;
			}

			if (strReceipt == "0")
			{
				onDisplay("nicht möglich", false);
				return (false);
			}

			if (!Test())
				return (false);


			if (!Init(true, out string strErr))
			{
				onDisplay(strErr, false);
				return false;
			}


			setRequestInProgress(true);

			tParam = new ECR_HobexBase.ThreadParam(nProgIndex);
			tParam.fkt = ECR_HobexBase.ThreadFKT.Reversal;
			tParam.nAmount = nBetrag;
			tParam.strID = strReceipt;

			StartThread();

			return (true);
		}
		/// <summary>
		/// strTransactionID is set before the worker runs, so it holds the caller's ID even if the
		/// pre-authorisation fails. A success replaces it with the ID from the result. An empty ID
		/// makes the worker start a new pre-authorisation.
		/// </summary>
		public override bool PreAuthAsync(long nBetrag, string strTxId)
		{
			Log("-----------------  Hobex TECS PreAuthAsync(" + helper.Ziff2Komm(nBetrag, '.') + ", TxId = " + strTxId + ")  -----------------");

			if (!Test())
				return (false);


			if (!Init(true, out string strErr))
			{
				onDisplay(strErr, false);
				return false;
			}


			strTransactionID = strTxId;
			setRequestInProgress(true);

			tParam = new ECR_HobexBase.ThreadParam(nProgIndex);
			tParam.strTxId = strTxId;
			
			tParam.fkt = ECR_HobexBase.ThreadFKT.PreAuth;
			tParam.nAmount = nBetrag;

			StartThread();

			return (true);
		}
		/// <summary>
		/// A client is still created, but the worker answers with a "not implemented" error without
		/// contacting the terminal.
		/// </summary>
		public override bool PreAuthPartialAsync(long nBetrag, string strTxId)
		{
			Log("-----------------  Hobex TECS PreAuthPartialAsync(" + helper.Ziff2Komm(nBetrag, '.') + ", TxId = " + strTxId + ")  -----------------");

			if (!Test())
				return (false);


			if (!Init(true, out string strErr))
			{
				onDisplay(strErr, false);
				return false;
			}


			strTransactionID = strTxId;
			setRequestInProgress(true);

			tParam = new ECR_HobexBase.ThreadParam(nProgIndex);
			tParam.strTxId = strTxId;
			tParam.fkt = ECR_HobexBase.ThreadFKT.PrePartial;
			tParam.nAmount = nBetrag;

			StartThread();

			return (true);
		}
		/// <summary>
		/// The caller's ID stays in strTransactionID after a successful capture, because the worker
		/// updates only the receipt number and the tip.
		/// </summary>
		public override bool PreAuthCaptureAsync(long nBetrag, string strTxId)
		{
			Log("-----------------  Hobex TECS PreAuthCaptureAsync(" + helper.Ziff2Komm(nBetrag, '.') + ", TxId = " + strTxId + ")  -----------------");

			if (!Test())
				return (false);


			if (!Init(true, out string strErr))
			{
				onDisplay(strErr, false);
				return false;
			}


			strTransactionID = strTxId;
			setRequestInProgress(true);

			tParam = new ECR_HobexBase.ThreadParam(nProgIndex);
			tParam.strTxId = strTxId;
			tParam.fkt = ECR_HobexBase.ThreadFKT.PreCapture;
			tParam.nAmount = nBetrag;

			StartThread();

			return (true);
		}
		public override bool PreAuthCancleAsync(long nBetrag, string strTxId)
		{
			Log("-----------------  Hobex TECS PreAuthCancelAsync(" + helper.Ziff2Komm(nBetrag, '.') + ", TxId = " + strTxId + ")  -----------------");

			if (!Test())
				return (false);


			if (!Init(true, out string strErr))
			{
				onDisplay(strErr, false);
				return false;
			}


			strTransactionID = strTxId;
			setRequestInProgress(true);

			tParam = new ECR_HobexBase.ThreadParam(nProgIndex);
			tParam.strTxId = strTxId;
			tParam.fkt = ECR_HobexBase.ThreadFKT.PreCancel;
			tParam.nAmount = nBetrag;

			StartThread();

			return (true);
		}
		/// <summary>
		/// Returns true with the fixed message whenever the SDK assembly exists; the terminal is
		/// not contacted and the receipt list stays empty.
		/// </summary>
		public override bool BalanceSync(out string strMeldung, out List<string> listBeleg)
		{
			Log("-----------------  Hobex TECS BalanceSync (Tagesabschluss nicht möglich)  -----------------\nDer Tagesabschluss wird HOBEX-Seitig durchgeführt");

			listBeleg = new List<string>();
			strMeldung = strTECS_TagNicht;

			if (!ECR_HobexBase.ExistDll())
			{
				strMeldung = ECR_HobexBase.strNotExist;
				return false;
			}

			return (true);
		}
		/// <summary>
		/// Refuses while a request is in progress. Otherwise it shows the message and reports OK at
		/// once without starting the worker.
		/// </summary>
		public override bool BalanceAsync()
		{
			Log("-----------------  Hobex TECS BalanceAsync (Tagesabschluss nicht möglich)  -----------------\nDer Tagesabschluss wird HOBEX-Seitig durchgeführt");

			if (isInProgress)
			{
				onDisplay("nicht möglich", false);
				return (false);
			}
			
			onDisplay(strTECS_TagNicht, false);
			onFertig(ZvtResultCode.OK, strTECS_TagNicht);

			return (true);
		}

		#endregion HOBEX-TECS
	}
}
