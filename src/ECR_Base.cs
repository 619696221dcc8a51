using System;
using System.Collections.Generic;
using System.IO;

namespace Kassa
{
	/// <summary>
	/// What a card-terminal driver reports: the result code (onFertig), the receipt kind (onBeleg),
	/// the text and the flag that goes with it.
	/// </summary>
	internal class ECR_EventArgs : EventArgs
	{
		public ZvtResultCode Result = ZvtResultCode.none;
		public string strText = "";
		/// <summary>
		/// onDisplay: the terminal is working and cannot be aborted. onBeleg: the receipt belongs on
		/// the till receipt. evProgress: a request is in progress.
		/// </summary>
		public bool bFlag;
		/// <summary>
		/// Cardholder receipt text collected during a sync request.
		/// </summary>
		public string strBeleg = "";

		public ECR_EventArgs()
		{
		}

		public ECR_EventArgs(ZvtResultCode _Result, string _strText, bool _bFlag)
		{
			Result = _Result;
			strText = _strText ?? "";
			bFlag = _bFlag;
		}
	}

	/// <summary>
	/// Base of the card-terminal drivers: the events the dialog listens to, the in-progress flag, the
	/// result of a sync request, and the printing and protocol of terminal receipts.
	/// </summary>
	internal class ECR_Base
	{
		public const string szBusy = "Terminal ist beschäftigt";

		/// <summary>
		/// Index of the terminal in the ECR master data.
		/// </summary>
		public int nProgIndex;

		public event EventHandler<ECR_EventArgs> evDisplay;
		public event EventHandler<ECR_EventArgs> evProgress;
		public event EventHandler<ECR_EventArgs> evFertig;
		public event EventHandler<ECR_EventArgs> evBeleg;

		public string strReceiptNo { get; set; }
		public string strTransactionID { get; set; }

		bool bInProgress;
		public bool isInProgress
		{
			get { return bInProgress; }
		}

		/// <summary>
		/// Set while a sync request runs: onFertig and onBeleg then also fill SyncEvent.
		/// </summary>
		protected bool bIsSync;
		public ECR_EventArgs SyncEvent;

		public ECR_Base()
		{
			strReceiptNo = "";
			strTransactionID = "";
			SyncEvent = new ECR_EventArgs();
		}

		protected void setRequestInProgress(bool bProgress)
		{
			if (bInProgress == bProgress)
				return;
			bInProgress = bProgress;
			evProgress?.Invoke(this, new ECR_EventArgs(ZvtResultCode.Status, "", bProgress));
		}

		protected void onDisplay(string strText, bool bKeinAbbruch = false)
		{
			evDisplay?.Invoke(this, new ECR_EventArgs(ZvtResultCode.Status, strText, bKeinAbbruch));
		}

		/// <summary>
		/// End of a request: the in-progress flag is cleared before the listeners hear of it, so
		/// they can start the next request at once.
		/// </summary>
		protected void onFertig(ZvtResultCode Result, string strText)
		{
			if (bIsSync && SyncEvent != null)
			{
				SyncEvent.Result = Result;
				SyncEvent.strText = strText ?? "";
			}
			setRequestInProgress(false);
			evFertig?.Invoke(this, new ECR_EventArgs(Result, strText, false));
		}

		protected void onBeleg(ZvtResultCode BelegTyp, bool bBon, string strText)
		{
			if (bIsSync && SyncEvent != null && BelegTyp == ZvtResultCode.CardHolder)
				SyncEvent.strBeleg += (SyncEvent.strBeleg.Length > 0 ? "\n" : "") + strText;
			evBeleg?.Invoke(this, new ECR_EventArgs(BelegTyp, strText, bBon));
		}

		/// <summary>
		/// Splits a terminal text into its lines ("\r\n" or "\n"). With bTrim the line ends are
		/// trimmed and trailing empty lines are dropped.
		/// </summary>
		public static string[] makeStringList(string strText, bool bTrim)
		{
			if (string.IsNullOrEmpty(strText))
				return new string[0];

			List<string> lines = new List<string>(strText.Replace("\r", string.Empty).Split('\n'));
			if (bTrim)
			{
				for (int i = 0; i < lines.Count; i++)
					lines[i] = lines[i].TrimEnd();
				while (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
					lines.RemoveAt(lines.Count - 1);
			}
			return lines.ToArray();
		}

		/// <summary>
		/// Turns a line laid out by the terminal into the protocol form that splitProt reads back:
		/// a centred line (indented, no gap inside) gets a leading tab, a line with a gap of two or
		/// more spaces becomes "left\tright", anything else is the trimmed line.
		/// For example "Betrag        EUR 12,50" gives "Betrag\tEUR 12,50".
		/// </summary>
		public static string stringProt(string strLine)
		{
			if (strLine == null)
				return "";

			string str = strLine.Replace("\r", string.Empty).Replace('\t', ' ').TrimEnd();
			string strData = str.TrimStart();
			if (strData.Length == 0)
				return "";

			int nGap = strData.IndexOf("  ");
			if (nGap < 0)
				return (str.Length - strData.Length >= 2 ? "\t" : "") + strData;

			return strData.Substring(0, nGap) + "\t" + strData.Substring(nGap).Trim();
		}

		/// <summary>
		/// Reads a receipt line: strData is the text or its left part, strValue the right part of
		/// a "left\tright" line. Returns true for a centred line (leading tab). A line the terminal
		/// sent without stringProt is taken as it is.
		/// </summary>
		public static bool splitProt(string str, out string strData, out string strValue)
		{
			strData = "";
			strValue = "";
			if (string.IsNullOrEmpty(str))
				return false;

			if (str[0] == '\t')
			{
				strData = str.Substring(1).Trim();
				return true;
			}

			int nTab = str.IndexOf('\t');
			if (nTab < 0)
			{
				strData = str.TrimEnd();
				return false;
			}

			strData = str.Substring(0, nTab).TrimEnd();
			strValue = str.Substring(nTab + 1).Trim();
			return false;
		}

		/// <summary>
		/// Prints a terminal receipt on printer nDrucker (1 = first printer, 0 = receipt printer).
		/// With bAnpassen the lines are laid out anew for the printer's width, otherwise they print
		/// as the terminal sent them; bKopie prints a second copy.
		/// </summary>
		public static void PrintStr(int nDrucker, string strText, bool bKopie, bool bAnpassen)
		{
			string[] lines = makeStringList(strText, true);
			if (lines.Length == 0 || Globals.bonDruck == null)
				return;

			for (int nCopy = 0; nCopy < (bKopie ? 2 : 1); nCopy++)
			{
				BonListe liste = new BonListe();
				foreach (string line in lines)
				{
					string str = bAnpassen ? stringProt(line) : line;
					liste.Add(new Bon(Bon.BonArt.ECR, Bon.Zeile.TextMono, string.IsNullOrEmpty(str) ? " " : str, 0) { PL_BON = true });
				}
				// A negative mobile number selects the printer directly (-1 is the first printer).
				liste.MobileNr = nDrucker > 0 ? -nDrucker : 0;
				Globals.bonDruck.DruckBon(liste);
			}
		}

		/// <summary>
		/// Appends a terminal receipt to the monthly ECR protocol beside the till's log:
		/// log/ECRProt/yyyy-MM_ECR_Prot.txt, one header line and the receipt's lines in protocol form.
		/// </summary>
		public static void WriteProt(bool bCardHolder, string strText)
		{
			try
			{
				string strPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Globals.KassaLog.strLogFile)), "log", "ECRProt");
				if (!Directory.Exists(strPath))
					Directory.CreateDirectory(strPath);

				string wr = string.Format("{0:dd.MM.yyyy HH:mm:ss} {1}", DateTime.Now, bCardHolder ? "Kundenbeleg" : "Händlerbeleg");
				foreach (string line in makeStringList(strText, true))
					wr += Environment.NewLine + stringProt(line);

				SafeReadWrite.Write(Path.Combine(strPath, DateTime.Now.ToString("yyyy-MM") + "_ECR_Prot.txt"), wr, FileShare.Read);
			}
			catch (Exception e)
			{
				Globals.KassaLog.Error("ECR_Base.WriteProt: " + e.Message);
			}
		}
	}
}
