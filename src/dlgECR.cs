using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa
{
	/// <summary>
	/// Runs one card-terminal request: a payment of nBetrag cents, or with bBalance the terminal's
	/// end-of-day. The driver is chosen by the terminal's master data (StammECR.ecrTyp); the dialog
	/// shows the terminal's messages and closes with OK once the terminal reports success. A failed
	/// or declined request keeps the terminal's message on screen until "Schließen".
	/// </summary>
	public class dlgECR : Form
	{
		public bool bBalance;
		public long nBetrag;

		/// <summary>
		/// Cardholder receipt (payment) or end-of-day receipt lines, separated by '\n'.
		/// </summary>
		public string strBeleg = "";
		public string strMerchant = "";
		public string strMeldung = "";
		public string strReceiptNo = "";
		public string strTxId = "";
		public long nTip;

		readonly int nIndex;
		IECR ecr;
		bool bFertig;
		bool bAbbruch;

		Label lblTitel;
		Label lblDisplay;
		Button btnAbbruch;

		public dlgECR(int _nIndex)
		{
			nIndex = _nIndex;

			Text = "ECR-Terminal";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ControlBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(440, 250);

			lblTitel = new Label { Location = new Point(12, 10), Size = new Size(416, 36), Font = new Font(Font.FontFamily, 14f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleCenter };
			lblDisplay = new Label { Location = new Point(12, 52), Size = new Size(416, 130), Font = new Font(Font.FontFamily, 12f), TextAlign = ContentAlignment.MiddleCenter, BorderStyle = BorderStyle.FixedSingle };
			btnAbbruch = new Button { Location = new Point(288, 194), Size = new Size(140, 44), Text = "Abbruch" };
			btnAbbruch.Click += btnAbbruch_Click;
			Controls.AddRange(new Control[] { lblTitel, lblDisplay, btnAbbruch });

			Shown += dlgECR_Shown;
			FormClosing += dlgECR_FormClosing;
		}

		void dlgECR_Shown(object sender, EventArgs e)
		{
			StammECR stamm = Globals.StammDaten.getStammECR(nIndex, false);
			lblTitel.Text = (bBalance ? "Tagesabschluss" : "Zahlung " + helper.Ziff2Komm(nBetrag)) + (stamm != null ? " - " + stamm.Display : "");

			if (stamm == null)
			{
				Ende("Keine Stammdaten");
				return;
			}

			if (stamm.ecrTyp == StammECR.ECRTyp.HOBEX_TECS)
				ecr = new ECR_HobexTECS(nIndex, evDisplay, evProgress, evFertig, evBeleg);
			else if (stamm.ecrTyp == StammECR.ECRTyp.HOBEX_ZVT)
				ecr = new ECR_HobexZVT(nIndex, evDisplay, evProgress, evFertig, evBeleg);
			else
				ecr = new ECR_Six(nIndex, evDisplay, evProgress, evFertig, evBeleg);

			bool bStart = bBalance ? ecr.BalanceAsync() : ecr.PurchaseAsync(nBetrag);
			// A request that does not start has already shown why through evDisplay.
			if (!bStart && !bFertig)
				Ende(lblDisplay.Text.Length > 0 ? lblDisplay.Text : "nicht möglich");
		}

		void UI(Action a)
		{
			if (IsDisposed)
				return;
			if (InvokeRequired)
				BeginInvoke(a);
			else
				a();
		}

		void evDisplay(object sender, ECR_EventArgs e)
		{
			UI(() =>
			{
				lblDisplay.Text = e.strText.Trim();
				if (!bFertig)
					btnAbbruch.Enabled = !e.bFlag;
			});
		}

		void evProgress(object sender, ECR_EventArgs e)
		{
		}

		void evBeleg(object sender, ECR_EventArgs e)
		{
			UI(() =>
			{
				if (e.Result == ZvtResultCode.Merchant)
					strMerchant += (strMerchant.Length > 0 ? "\n" : "") + e.strText;
				else
					strBeleg += (strBeleg.Length > 0 ? "\n" : "") + e.strText;
			});
		}

		void evFertig(object sender, ECR_EventArgs e)
		{
			UI(() =>
			{
				if (e.Result == ZvtResultCode.OK)
				{
					strMeldung = e.strText;
					strReceiptNo = ecr.strReceiptNo ?? "";
					strTxId = ecr.strTransactionID ?? "";
					nTip = ecr.getTip;
					bFertig = true;
					DialogResult = DialogResult.OK;
					return;
				}
				if (bAbbruch)
				{
					bFertig = true;
					strMeldung = e.strText;
					DialogResult = DialogResult.Cancel;
					return;
				}
				Ende(e.strText);
			});
		}

		/// <summary>
		/// The request is over without success: its message stays until the cashier closes.
		/// </summary>
		void Ende(string strText)
		{
			bFertig = true;
			strMeldung = strText;
			lblDisplay.Text = strText;
			btnAbbruch.Text = "Schließen";
			btnAbbruch.Enabled = true;
		}

		void btnAbbruch_Click(object sender, EventArgs e)
		{
			if (bFertig || ecr == null || !ecr.IsRunning())
			{
				DialogResult = DialogResult.Cancel;
				return;
			}
			bAbbruch = true;
			lblDisplay.Text = "Abbruch...";
			ecr.Abort(out string strMsg);
		}

		void dlgECR_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (ecr != null && !bFertig)
				ecr.Exit("dlgECR");
		}
	}
}
