/*
 * Runs card payments and end-of-day closings through the terminal drivers, and parses terminal
 * receipts. Payments go against the Python script stubs/ecr_terminal.py, started once per test
 * instance on a free loopback port. The tip case and the refused closing instead use small
 * in-process TCP listeners that answer with hand-written protocol lines. Before building a driver,
 * each test fills terminal record 0 of the global master data with the loopback address and port,
 * because the driver reads its connection from that shared record. Purchases report through the
 * finished event, and the tests block on a ManualResetEvent until it fires. EcrBelegTests parse
 * ZVT printer results, TLV elements and protocol lines with no network at all.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// Card payment through each driver against the terminal stand-in stubs/ecr_terminal.py on
	/// loopback (it approves up to 1000,00 and declines above), and the receipt parsing.
	/// </summary>
	public class EcrTests : IDisposable
	{
		/// <summary>
		/// The Python terminal process is owned by this instance: it is started in the constructor
		/// and killed in Dispose. Because xUnit creates one instance per test, every test gets its
		/// own terminal.
		/// </summary>
		readonly Process terminal;
		/// <summary>
		/// The port the script listens on, chosen by the operating system.
		/// </summary>
		readonly int nPort;

		public EcrTests()
		{
			// Binding to port 0 makes the operating system assign a free port, which is then read
			// back. The listener is stopped at once so that the Python process can bind that same
			// port.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			nPort = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();

			// Walks up from the test binary's folder until it finds one that holds
			// stubs/ecr_terminal.py. If there is none, dir ends as null and Path.Combine throws.
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (dir != null && !File.Exists(Path.Combine(dir, "stubs", "ecr_terminal.py")))
				dir = Path.GetDirectoryName(dir);
			// The script path is quoted so that a folder name containing spaces still arrives as
			// one argument.
			terminal = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --port {1} --delay 0", Path.Combine(dir, "stubs", "ecr_terminal.py"), nPort))
			{ UseShellExecute = false, RedirectStandardOutput = true });
			terminal.StandardOutput.ReadLine();   // "ecr_terminal on …": listening

			// Puts a new FileStamm into the global master data before each test, because every
			// test writes terminal record 0 of it.
			Globals.StammDaten = new FileStamm();
		}

		public void Dispose()
		{
			terminal.Kill();
			terminal.WaitForExit();
		}

		ECR_EventArgs Pay(StammECR.ECRTyp typ, long nBetrag, out IECR ecr, out string strBeleg)
		{
			StammECR stamm = Globals.StammDaten.getStammECR(0, true);
			stamm.Exist = true;
			stamm.ecrTyp = typ;
			stamm.strIP = "127.0.0.1";
			stamm.nPort = nPort;
			stamm.strTID = "T1";

			ECR_EventArgs fertig = null;
			string beleg = "";
			ManualResetEvent done = new ManualResetEvent(false);
			// The handler stores the args before it sets done. Once WaitOne returns, the test
			// thread therefore reads a filled fertig.
			EventHandler<ECR_EventArgs> evFertig = (s, e) => { fertig = e; done.Set(); };
			// Receipt text can arrive in several pieces, and += keeps them in their order.
			EventHandler<ECR_EventArgs> evBeleg = (s, e) => beleg += e.strText;
			if (typ == StammECR.ECRTyp.HOBEX_TECS)
				ecr = new ECR_HobexTECS(0, null, null, evFertig, evBeleg);
			else if (typ == StammECR.ECRTyp.HOBEX_ZVT)
				ecr = new ECR_HobexZVT(0, null, null, evFertig, evBeleg);
			else
				ecr = new ECR_Six(0, null, null, evFertig, evBeleg);

			// The returned bool is asserted only as the start of the purchase; the outcome arrives
			// later through evFertig.
			Assert.True(ecr.PurchaseAsync(nBetrag));
			// The 20-second bound turns a driver that never finishes into a failed test instead of
			// a hung run.
			Assert.True(done.WaitOne(20000));
			strBeleg = beleg;
			return fertig;
		}

		[Theory]
		[InlineData(StammECR.ECRTyp.HOBEX_TECS)]
		[InlineData(StammECR.ECRTyp.HOBEX_ZVT)]
		[InlineData(StammECR.ECRTyp.SIX)]
		public void Zahlung_liefert_Belegnummer_TxId_und_Kundenbeleg(StammECR.ECRTyp typ)
		{
			// 1250 cents is 12,50, within the script's approval limit.
			ECR_EventArgs e = Pay(typ, 1250, out IECR ecr, out string strBeleg);

			Assert.Equal(ZvtResultCode.OK, e.Result);
			Assert.Equal("000001", ecr.strReceiptNo);
			// The transaction id ends with the receipt number and the amount padded to eight
			// digits: 1250 gives -000001-00001250.
			Assert.EndsWith("-000001-00001250", ecr.strTransactionID);
			Assert.Contains("EUR 12,50", strBeleg);
			Assert.False(ecr.isInProgress);
		}

		[Theory]
		[InlineData(StammECR.ECRTyp.HOBEX_TECS)]
		[InlineData(StammECR.ECRTyp.HOBEX_ZVT)]
		[InlineData(StammECR.ECRTyp.SIX)]
		public void Abgelehnter_Betrag_meldet_den_Text_des_Terminals(StammECR.ECRTyp typ)
		{
			// 200000 cents is 2000,00, over the limit, so the terminal declines.
			ECR_EventArgs e = Pay(typ, 200000, out IECR ecr, out string strBeleg);

			Assert.Equal(ZvtResultCode.Error, e.Result);
			Assert.Contains("Limit überschritten", e.strText);
			// A declined payment sets no transaction id.
			Assert.True(string.IsNullOrEmpty(ecr.strTransactionID));
		}

		/// <summary>
		/// The card key of the main window on a copy of the example client, its payment type 2
		/// "Karte" set to terminal 1: FunktionsTaste runs Taste_Bar, the terminal dialog and Taste_Bar
		/// again. A declined payment's dialog stays open until "Schließen" (pressed here by a timer).
		/// </summary>
		[Fact]
		public void Trinkgeld_des_Terminals_kommt_centgenau_an()
		{
			// A terminal answering 0,29 tip: 0.29 * 100 is 28.999... in binary floating point.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			// Answers a single request in the tab-separated line protocol: a result line R with
			// code 00, field lines F, and an end line E. The TIP field carries 29.
			new Thread(() =>
			{
				using (TcpClient c = l.AcceptTcpClient())
				{
					// Reads the request line before writing, so the answer comes only after the
					// driver has sent its request.
					new StreamReader(c.GetStream()).ReadLine();
					byte[] a = System.Text.Encoding.UTF8.GetBytes("R\t00\tZahlung erfolgt\nF\tRECEIPTNO\t000001\nF\tTIP\t29\nE\n");
					c.GetStream().Write(a, 0, a.Length);
				}
			}) { IsBackground = true }.Start();
			StammECR stamm = Globals.StammDaten.getStammECR(0, true);
			stamm.Exist = true;
			stamm.ecrTyp = StammECR.ECRTyp.HOBEX_TECS;
			stamm.strIP = "127.0.0.1";
			stamm.nPort = ((IPEndPoint)l.LocalEndpoint).Port;
			ECR_EventArgs fertig = null;
			ManualResetEvent done = new ManualResetEvent(false);
			// Only the finished handler is passed, so no receipt text is collected here.
			IECR ecr = new ECR_HobexTECS(0, null, null, (s, e) => { fertig = e; done.Set(); }, null);

			Assert.True(ecr.PurchaseAsync(1250));
			Assert.True(done.WaitOne(20000));
			// The listener is stopped only after the finished event, once the single connection
			// has been served.
			l.Stop();

			Assert.Equal(ZvtResultCode.OK, fertig.Result);
			// If 0.29 * 100 were truncated, the tip would come out as 28.
			Assert.Equal(29, ecr.getTip);
		}

		/// <summary>
		/// End of day on the ZVT terminal, waiting for it: the terminal's answer decides the result, and
		/// the cardholder copy of its slip comes back as lines.
		/// </summary>
		[Fact]
		public void Tagesabschluss_meldet_das_Ergebnis_des_Terminals()
		{
			StammECR stamm = Globals.StammDaten.getStammECR(0, true);
			stamm.Exist = true;
			stamm.ecrTyp = StammECR.ECRTyp.HOBEX_ZVT;
			stamm.strIP = "127.0.0.1";
			stamm.nPort = nPort;
			// No handlers are given, because BalanceSync hands back its result, its message and
			// the slip lines directly.
			IECR ecr = new ECR_HobexZVT(0, null, null, null, null);

			// Against the Python script the closing succeeds, and one slip line holds the
			// Tagesabschluss heading.
			Assert.True(ecr.BalanceSync(out string strMeldung, out List<string> listBeleg));
			Assert.Equal("Tagabschluss OK", strMeldung);
			Assert.Contains(listBeleg, s => s.Contains("Tagesabschluss"));

			// A terminal that logs on but refuses the closing
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			// Accepts two connections, one request each. A request line containing BALANCE gets
			// refusal code 91, and any other request gets the logon OK.
			new Thread(() =>
			{
				for (int i = 0; i < 2; i++)
					using (TcpClient c = l.AcceptTcpClient())
					{
						bool bAbschluss = new StreamReader(c.GetStream()).ReadLine().Contains("BALANCE");
						byte[] a = System.Text.Encoding.UTF8.GetBytes(bAbschluss ? "R\t91\tAbschluss nicht möglich\nE\n" : "R\t00\tAnmeldung OK\nE\n");
						c.GetStream().Write(a, 0, a.Length);
					}
			}) { IsBackground = true }.Start();
			// The same driver instance now connects to the refusing listener, because it reads the
			// port from the changed record.
			stamm.nPort = ((IPEndPoint)l.LocalEndpoint).Port;

			// The refusal makes BalanceSync return false, with the terminal's text as the message
			// and no slip lines.
			Assert.False(ecr.BalanceSync(out strMeldung, out listBeleg));
			l.Stop();
			Assert.Equal("Abschluss nicht möglich", strMeldung);
			Assert.Empty(listBeleg);
		}

		[Fact]
		public void Kartentaste_bucht_mit_TxId_und_laesst_den_Bon_bei_Ablehnung_offen()
		{
			// The copy of the example client lives in dir and is deleted in finally.
			string dir = Beispiel.Kopie("ecr");
			Beispiel.Mandant(dir);

			// A WinForms timer ticks on the UI thread even while a modal dialog runs its message
			// loop. Every 100 ms it clicks each Schließen button of any open dlgECR.
			System.Windows.Forms.Timer schliessen = new System.Windows.Forms.Timer { Interval = 100 };
			schliessen.Tick += (s, e) =>
			{
				foreach (dlgECR dlg in System.Windows.Forms.Application.OpenForms.OfType<dlgECR>().ToList())
					dlg.Controls.OfType<System.Windows.Forms.Button>().Where(b => b.Text == "Schließen").ToList().ForEach(b => b.PerformClick());
			};
			try
			{
				Beispiel.Hauptfenster(form =>
				{
					Globals.StammDaten.getStammZahlArt(1).ECR_TERMINAL = true;
					StammECR stamm = Globals.StammDaten.getStammECR(0, true);
					stamm.Exist = true;
					stamm.ecrTyp = StammECR.ECRTyp.HOBEX_ZVT;
					stamm.strIP = "127.0.0.1";
					stamm.nPort = nPort;
					// Keys 2 and 23 of the example layout serve as the article key and the card
					// key.
					StammTaste schnitzel = Globals.StammDaten.getStammTaste(2, false, false);
					StammTaste karte = Globals.StammDaten.getStammTaste(23, false, false);
					schliessen.Start();

					// Books one Schnitzel at 12,50, so the card key pays 1250 cents.
					form.FunktionsTaste(schnitzel.KeyID, schnitzel.Value, schnitzel.Mode, schnitzel);
					Assert.True(form.FunktionsTaste(karte.KeyID, karte.Value, karte.Mode, karte));
					List<Bon> journal = new List<Bon>();
					// Reads the whole journal back to check what the card payment booked.
					FileBon.readBonFile(Globals.BonDaten.getFileName(), ref journal, null);
					// Single requires exactly one transaction-id line in the journal.
					Bon txId = journal.Single(b => b.ZeileArt == Bon.Zeile.ECR_TxId);
					Assert.EndsWith("-000001-00001250", txId.Text);
					Assert.Equal(1250, txId.Umsatz);
					Assert.Contains(journal, b => b.ZeileArt == Bon.Zeile.TextMono && b.Text.StartsWith("Beleg-Nr.") && b.Text.EndsWith("000001"));
					Assert.Equal(ZahlArt.KARTE, journal.Single(b => b.ZeileArt == Bon.Zeile.BonEnde).zahlArt);

					// 90 Schnitzel: 1125,00 is above the terminal's limit
					form.FunktionsTaste(KEY.ID.ZIFF, 8, 0, null);
					form.FunktionsTaste(KEY.ID.ZIFF, -1, 0, null);
					form.FunktionsTaste(schnitzel.KeyID, schnitzel.Value, schnitzel.Mode, schnitzel);
					// The declined payment makes the card key return false and shows the
					// terminal's text in the display, here in lower case.
					Assert.False(form.FunktionsTaste(karte.KeyID, karte.Value, karte.Mode, karte));
					Assert.Equal("limit überschritten", form.Display);
					// The receipt stays open with its single line of 90 Schnitzel.
					Assert.Single(form.ListBox.Items.Cast<object>());
					journal.Clear();
					FileBon.readBonFile(Globals.BonDaten.getFileName(), ref journal, null);
					// There is still only the one BonEnde from the first payment, because the
					// declined receipt was not closed.
					Assert.Single(journal.FindAll(b => b.ZeileArt == Bon.Zeile.BonEnde));
				});
			}
			finally
			{
				schliessen.Dispose();
				// Stops the global printer worker that the main window used.
				Globals.bonDruck.RequestStop();
				// Errors while deleting are ignored, so cleanup does not mask the test's outcome.
				try { Directory.Delete(dir, true); } catch (Exception) { }
			}
		}
	}

	/// <summary>
	/// Terminal receipts: ZVT printer result with TLV lines, and the protocol form of receipt lines.
	/// </summary>
	public class EcrBelegTests
	{
		[Fact]
		public void Druckerbeleg_des_Terminals_wird_aus_TLV_Zeilen_gelesen()
		{
			// 06 D1 len | 06 len { 1F07 01 02 (cardholder) | 25 len { 07 "Zeile 1" | 07 "Betrag" } }
			byte[] z1 = { 0x07, 0x07, (byte)'Z', (byte)'e', (byte)'i', (byte)'l', (byte)'e', (byte)' ', (byte)'1' };
			// Element 07 with length 6 holds the text Betrag, and z1 is the same form with length
			// 7. z1 is 9 bytes and z2 is 8.
			byte[] z2 = { 0x07, 0x06, (byte)'B', (byte)'e', (byte)'t', (byte)'r', (byte)'a', (byte)'g' };
			// The size is 4 bytes of the 1F07 element, 2 header bytes of tag 25, then both lines:
			// 4 + 2 + 9 + 8 = 23.
			byte[] tlv = new byte[4 + 2 + z1.Length + z2.Length];
			int n = 0;
			// Tag 25 gets the length byte 17, which is the two line elements together.
			foreach (byte b in new byte[] { 0x1F, 0x07, 0x01, 0x02, 0x25, (byte)(z1.Length + z2.Length) }) tlv[n++] = b;
			z1.CopyTo(tlv, n); n += z1.Length;
			z2.CopyTo(tlv, n);
			// 3 bytes of APDU header, then 3 bytes of tag 06 with its long-form length, then the
			// 23 TLV bytes: 29 bytes in all.
			byte[] buffer = new byte[3 + 3 + tlv.Length];
			// The APDU length 26 counts everything after its own header: 3 + 23.
			buffer[0] = 0x06; buffer[1] = 0xD1; buffer[2] = (byte)(3 + tlv.Length);
			buffer[3] = 0x06; buffer[4] = 0x81; buffer[5] = (byte)tlv.Length;   // BER length in long form
			tlv.CopyTo(buffer, 6);

			ZVT_PrinterResult res = new ZVT_PrinterResult(buffer, 0);

			Assert.Equal(ZvtResultCode.CardHolder, res.BelegType);
			// Lines are joined with \n, with none after the last.
			Assert.Equal("Zeile 1\nBetrag", res.Beleg());
		}

		[Fact]
		public void TLV_Element_mit_zweibytigem_Tag_und_Laenge_0x82()
		{
			// Starting at offset 1, tag 1F 37 takes two bytes, because the low five bits of 1F are
			// all set. Then 82 00 02 is a long-form length of 2, and 82 01 is the value. The final
			// FF lies outside the element.
			byte[] buffer = { 0x00, 0x1F, 0x37, 0x82, 0x00, 0x02, 0x82, 0x01, 0xFF };
			TLV_Data t = new TLV_Data();

			// parse returns the count of bytes consumed, 2 + 3 + 2 = 7, not the end offset.
			Assert.Equal(7, t.parse(buffer, 1));
			Assert.Equal("1F37", t.tag.strTag);
			Assert.Equal(0x82, t.getByte(0));
			Assert.Equal(2, t.data.Count);
		}

		[Fact]
		public void Tagesabschluss_Zeilen_werden_zweispaltig_und_zentriert_gelesen()
		{
			// After stringProt, a line with a description and a value separated by spaces splits
			// into two trimmed parts and returns false, with the trailing \r gone.
			Assert.False(ECR_Base.splitProt(ECR_Base.stringProt("Summe          EUR 22,40\r"), out string d1, out string v1));
			Assert.Equal("Summe", d1);
			Assert.Equal("EUR 22,40", v1);
			// A line of indented text alone comes back trimmed in d2, with a return value of true.
			Assert.True(ECR_Base.splitProt(ECR_Base.stringProt("      Tagesabschluss"), out string d2, out string v2));
			Assert.Equal("Tagesabschluss", d2);
			// Without stringProt, the line stays whole in d3, leading spaces included.
			Assert.False(ECR_Base.splitProt("  Beleg-Nr.  000001", out string d3, out string v3));
			Assert.Equal("  Beleg-Nr.  000001", d3);
		}
	}
}
