using System;
using System.Windows.Forms;

namespace Kassa
{
	/// <summary>
	/// Device members of the main window: barcode scanner, port monitor and the card-terminal
	/// dialog of a card payment.
	/// </summary>
	public partial class MainForm
	{
		/// <summary>
		/// The open port monitor, or null.
		/// </summary>
		public dlgPortMonitor PortMonitor { get; private set; }

		/// <summary>
		/// A scanned barcode sells its article as if its number had been typed and the article key
		/// pressed: a known barcode by its article number, a scale code as the code itself, which
		/// Taste_Artikel decodes (Waage.FromBarcode). No key is behind it (FillAktion leaves
		/// KeyNum at -1), so Taste_Artikel runs without a key; the dialogs it asks for (free price,
		/// free text) open as for a key. Runs on the UI thread.
		/// </summary>
		public void OnPluScanner(object sender, HaveBarcodeEventArgs e)
		{
			if (InvokeRequired)
			{
				Invoke(new Action<object, HaveBarcodeEventArgs>(OnPluScanner), sender, e);
				return;
			}
			if (SetupDlgIsVisible() || IsPluPreisDialog() || IsEtikettWahlDialog())
				return;

			if (!e.bWaage && e.nPlu < 0)
			{
				DisplayWrite("unbekannter Barcode: " + e.strWert, true, "", true);
				return;
			}

			KassaAktion K = FillAktion();
			K.KeyID = KEY.ID.ARTIKEL;
			// The scanner reports the article's 0-based index; the till books by article number.
			K.DisplayR = e.bWaage ? e.strWert : Globals.StammDaten.getStammPLU(e.nPlu, false, false).Value.ToString();
			K.bZiffMode = true;
			AktionMitDialogen(K, () => K.Taste_Artikel(false));
			FillFromAktion(K);
		}

		/// <summary>
		/// Traffic reported by a device thread goes to the port monitor's list.
		/// </summary>
		public void OnPortMonitorAdd(object sender, PortMonEventArgs e)
		{
			dlgPortMonitor.Add(e);
		}

		/// <summary>
		/// Opens the port monitor (or brings it to the front) showing the device kind typ.
		/// </summary>
		public void PortMonitorShow(PortMonitorTyp typ, int nIndex)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<PortMonitorTyp, int>(PortMonitorShow), typ, nIndex);
				return;
			}
			if (PortMonitor == null || PortMonitor.IsDisposed)
			{
				PortMonitor = new dlgPortMonitor();
				PortMonitor.FormClosed += (s, e) => PortMonitor = null;
				PortMonitor.Show(this);
			}
			PortMonitor.Filter(typ);
			PortMonitor.Activate();
		}

		/// <summary>
		/// Second half of a card payment: Taste_Bar has set DialogArt.ECR with the amount in
		/// nDlgParam; the terminal of the payment key (stammTaste.Value) runs in dlgECR, and its
		/// result goes back into the action, which books it on the second Taste_Bar.
		/// </summary>
		internal bool DialogECR(KassaAktion K)
		{
			string strDisp = K.DisplayR;
			StammTaste taste = KassaAktion.getStammTaste(K.KeyNum, K.BedNum, K.KeyIsZiff, K.bIsMobile, ref strDisp);
			dlgECR dlg = new dlgECR(taste?.Value ?? 0) { nBetrag = K.nDlgParam };
			K.DlgResult = dlg.ShowDialog(this);
			K.strDlgResult = dlg.strBeleg;
			K.strDlgMerchant = dlg.strMerchant;
			K.strECR_TxId = dlg.strTxId;
			K.nECR_Tip = dlg.nTip;
			bool bRet = K.Taste_Bar(true);
			// A declined or failed payment leaves the bill open with the terminal's message.
			if (K.DlgResult != DialogResult.OK && !string.IsNullOrEmpty(dlg.strMeldung))
				K.DisplayR = dlg.strMeldung;
			return bRet;
		}
	}
}
