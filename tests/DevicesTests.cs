using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// The serial devices on a copy of the example client data/kassa.prg (2 Cola 3,20; waiter 2
	/// Bernd), each on a socat pseudo-terminal pair whose device end the test plays. Mono opens a
	/// pty only with stubs/ptyshim.so preloaded (tests/run.sh builds it and sets LD_PRELOAD).
	/// </summary>
	[Collection("Globals")]
	public class DevicesTests : IDisposable
	{
		const byte STX = 2, ETX = 3, ACK = 6, NAK = 0x15;
		const string EAN_COLA = "4006381333931";

		readonly string dir = Beispiel.Kopie("devices");

		public DevicesTests()
		{
			Beispiel.Mandant(dir);
			Globals.LoadStamm(Path.Combine(dir, "kassa.prg"), false);
		}

		public void Dispose()
		{
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		/// <summary>
		/// A socat pty pair: the till opens Kasse, the test plays the device on the other end.
		/// </summary>
		sealed class PtyPaar : IDisposable
		{
			public readonly string Kasse;
			public readonly SerialPort Geraet;
			readonly Process socat;

			public PtyPaar(string dir, string name)
			{
				Kasse = Path.Combine(dir, name);
				string strGeraet = Kasse + "Dev";
				socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", Kasse, strGeraet)) { UseShellExecute = false });
				for (int i = 0; i < 50 && !(File.Exists(Kasse) && File.Exists(strGeraet)); i++)
					Thread.Sleep(100);
				Geraet = new SerialPort(strGeraet, 9600) { ReadTimeout = 3000, Encoding = Encoding.GetEncoding(28591) };
				try
				{
					Geraet.Open();
				}
				catch (IOException e)
				{
					Dispose();
					throw new IOException("Mono opens a pty only with LD_PRELOAD=ptyshim.so (tests/run.sh): " + e.Message, e);
				}
			}

			public void Schreibe(string s)
			{
				Geraet.Write(s);
			}

			/// <summary>
			/// The payload of the next frame STX payload ETX BCC; its BCC must be the XOR of payload
			/// and ETX.
			/// </summary>
			public string Rahmen()
			{
				while (Geraet.ReadByte() != STX) { }
				StringBuilder sb = new StringBuilder();
				int b, bcc = ETX;
				while ((b = Geraet.ReadByte()) != ETX)
				{
					sb.Append((char)b);
					bcc ^= b;
				}
				Assert.Equal(bcc, Geraet.ReadByte());
				return sb.ToString();
			}

			public void Dispose()
			{
				if (Geraet.IsOpen)
					Geraet.Close();
				try { socat.Kill(); } catch (InvalidOperationException) { }
				socat.WaitForExit(2000);
			}
		}

		static string Rahmen(string payload, bool bPruefsummeFalsch = false)
		{
			int bcc = ETX;
			foreach (char c in payload)
				bcc ^= c;
			return (char)STX + payload + (char)ETX + (char)(bcc ^ (bPruefsummeFalsch ? 1 : 0));
		}

		/// <summary>
		/// Waits up to 5 s for bed, pumping the UI thread (the device threads Invoke into the form).
		/// </summary>
		static bool Warte(Func<bool> bed)
		{
			for (int i = 0; i < 250 && !bed(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return bed();
		}

		[Fact]
		public void Kasse_mit_Schloss_Scanner_und_Kundendisplay()
		{
			using (PtyPaar schloss = new PtyPaar(dir, "ttySchloss"))
			using (PtyPaar scanner = new PtyPaar(dir, "ttyScan"))
			using (PtyPaar display = new PtyPaar(dir, "ttyDisp"))
			{
				FileStamm stamm = Globals.StammDaten;
				StammSchloss stSchloss = stamm.getStammSchloss(0, true);
				stSchloss.Exist = stSchloss.ENA = true;
				stSchloss.Protokoll = StammSchloss.Prot.TBT;
				stSchloss.ComPort = schloss.Kasse;
				ScannerSetup stScanner = stamm.getStammSystem(StammSystem.Key.SCANNER).scanner;
				stScanner.bEnable = true;
				stScanner.ComPort = scanner.Kasse;
				StammDisplay stDisplay = (StammDisplay)stamm.getIStammElement(StammDisplay.strSection, 0, true);
				stDisplay.Exist = true;
				stDisplay.ComPort = display.Kasse;
				stamm.getStammPLU(2).Barcode = EAN_COLA;
				stamm.Save("");

				// The main window starts the lock, scanner and display threads (demo licence).
				Beispiel.Hauptfenster(form =>
				{
					IntPtr h = form.Handle;
					schloss.Schreibe("W002");
					Assert.True(Warte(() => form.Main_KellnerNr == 2));

					scanner.Schreibe(EAN_COLA + "\r");
					Assert.True(Warte(() => form.ListBox.Items.Count == 1));
					string strDisplay = "";
					Assert.True(Warte(() => (strDisplay += display.Geraet.BytesToRead > 0 ? display.Geraet.ReadExisting() : "").Contains("Summe:          3,20\r\nCola            3,20")), strDisplay);

					form.PortMonitorShow(PortMonitorTyp.Scanner, 0);
					Assert.Contains(form.PortMonitor.Controls.OfType<ListBox>().First().Items.Cast<string>(), z => z.EndsWith(EAN_COLA + " PLU: 002 Cola"));
					form.PortMonitor.Close();

					// The key taken off the lock logs the waiter out.
					schloss.Schreibe("W000");
					Assert.True(Warte(() => form.Main_KellnerNr == 0));
				});
			}
		}

		/// <summary>
		/// The device answers each poll of the lock with the next answer ('|' separates them, the
		/// last one repeats); without a poll it sends its answers at once, 1.5 s apart (longer than
		/// the lock's read timeout). An ADDIMAT answer is STX, six data bytes, ETX and the XOR of
		/// the data: its first answer here carries waiter 7 with a wrong checksum and must not log
		/// anyone in. Without a poll the last key reported counts: the same key twice in a row is
		/// reported once, and the next key stands alone.
		/// </summary>
		[Theory]
		[InlineData(StammSchloss.Prot._0___, false, "", "42\r", "42")]
		[InlineData(StammSchloss.Prot._0___, false, "", "7|\r", "7")]
		[InlineData(StammSchloss.Prot._0___, false, "", "7\r|7\r|5\r", "5")]
		[InlineData(StammSchloss.Prot.WMF, false, "\x1b", "W042", "42")]
		[InlineData(StammSchloss.Prot.ADDIMAT, false, "9", "\x02\0\0\0\0\0\x07\x03\x06|\x02\0\0\0\0\0\x2a\x03\x2a", "42")]
		[InlineData(StammSchloss.Prot.ADDIMAT, true, "1", "\x02\x01\xab\0\0\0\x0f\x03\xa5", "01AB0000000F")]
		[InlineData(StammSchloss.Prot.POSIFLEX, false, "", "out4711\r", "2 4711")]
		public void Schloss_liest_den_Schluessel_je_Protokoll(StammSchloss.Prot prot, bool bDallas, string strAbfrage, string strAntworten, string strErwartet)
		{
			using (PtyPaar pty = new PtyPaar(dir, "ttySchloss"))
			{
				StammSchloss stamm = Globals.StammDaten.getStammSchloss(0, true);
				stamm.Exist = stamm.ENA = true;
				stamm.Protokoll = prot;
				stamm.DALLAS = bDallas;
				stamm.ComPort = pty.Kasse;
				// POSIFLEX reads a password, looked up as the waiter's key code.
				Globals.StammDaten.getStammKellner(1).Dallas = "4711";

				BlockingCollection<HaveKelEventArgs> schluessel = new BlockingCollection<HaveKelEventArgs>();
				SeriellSchloss schloss = new SeriellSchloss(0);
				schloss.HaveKel += (s, e) => schluessel.Add(e);
				schloss.StartThread();
				try
				{
					string[] antworten = strAntworten.Split('|');
					int n = 0;
					if (strAbfrage == "")
						for (int i = 0; i < antworten.Length; i++)
						{
							if (i > 0)
								System.Threading.Thread.Sleep(1500);
							pty.Schreibe(antworten[i]);
						}
					HaveKelEventArgs kel = null;
					while (kel == null && n < 20)
					{
						if (strAbfrage != "" && pty.Geraet.ReadByte() == strAbfrage[0])
							pty.Schreibe(antworten[Math.Min(n++, antworten.Length - 1)]);
						schluessel.TryTake(out kel, strAbfrage == "" ? 5000 : 0);
						if (strAbfrage == "" && kel == null)
							break;
					}
					Assert.NotNull(kel);
					while (strAbfrage == "" && schluessel.TryTake(out HaveKelEventArgs weiter, 1000))
						kel = weiter;
					Assert.Equal(strErwartet, kel.bDallas ? BitConverter.ToString(new[] { kel.D0, kel.D1, kel.D2, kel.D3, kel.D4, kel.D5 }).Replace("-", "")
						: prot == StammSchloss.Prot.POSIFLEX ? kel.nKel + " " + kel.strWert : kel.nKel.ToString());
				}
				finally
				{
					schloss.RequestStop();
				}
			}
		}

		[Fact]
		public void Scanner_nimmt_Prefix_ab_und_meldet_Artikel_Waagenetikett_und_unbekannte_Codes()
		{
			using (PtyPaar pty = new PtyPaar(dir, "ttyScan"))
			{
				ScannerSetup setup = Globals.StammDaten.getStammSystem(StammSystem.Key.SCANNER).scanner;
				setup.bEnable = true;
				setup.ComPort = pty.Kasse;
				setup.Prefix = "]E0";
				Globals.StammDaten.getStammPLU(2).Barcode = EAN_COLA;

				BlockingCollection<HaveBarcodeEventArgs> codes = new BlockingCollection<HaveBarcodeEventArgs>();
				SeriellScanner scanner = new SeriellScanner(0);
				scanner.HaveBarcode += (s, e) => codes.Add(e);
				scanner.StartThread();
				try
				{
					// CR LF ends one code; a code with another prefix is dropped.
					pty.Schreibe("]E0" + EAN_COLA + "\r\n" + "]X0" + EAN_COLA + "\r" + "]E02800003012509\r" + "]E04000000000006\r");
					string[] erhalten = Enumerable.Range(0, 3).Select(i => codes.TryTake(out HaveBarcodeEventArgs e, 5000) ? e.bWaage + " " + e.nPlu + " " + e.strWert : "-").ToArray();
					Assert.Equal(new[] { "False 1 " + EAN_COLA, "True 0 2800003012509", "False -1 4000000000006" }, erhalten);
					Assert.False(codes.TryTake(out HaveBarcodeEventArgs mehr, 300));
				}
				finally
				{
					scanner.RequestStop();
				}
			}
		}

		[Fact]
		public void Schank_bekommt_den_Bon_und_ihre_Buchung_kommt_zur_Kasse()
		{
			using (PtyPaar pty = new PtyPaar(dir, "ttySchank"))
			{
				StammSchank schank = Globals.StammDaten.getStammSchank(0, true);
				schank.Exist = schank.Credit = true;
				schank.ComPort = pty.Kasse;
				StammPLU cola = Globals.StammDaten.getStammPLU(2);
				cola.CredSchank[0] = 1;
				cola.CredStk[0] = 1;
				Globals.SchankLog.strLogFile = Path.Combine(dir, "Schank.log");

				// The dispensers run only with the full licence: queue and thread as the main window
				// and InitSchankProt set them up there.
				FileSchank queue = new FileSchank(Path.Combine(Globals.LfdPath, Globals.Mandant + "_" + Globals.MachinePC + "_1.schank"), schank);
				Globals.SchankBons = new FileSchank[4];
				Globals.SchankBons[0] = queue;
				SchankProt prot = new SchankProt(0, new LogSchank(Globals.SchankLog.write));
				BlockingCollection<HavePluEventArgs> gebucht = new BlockingCollection<HavePluEventArgs>();
				prot.PluEmpfangen += (s, e) => gebucht.Add(e);
				prot.StartThread();
				try
				{
					Bon bon = new Bon(2, 1, false, 320, MwstTyp.Normal, "Cola") { TSCHANK = true, TPLU_RC = true };
					KassaAktion.sendSchankBon(new BonListe(bon), 1);

					// SESAM receipt line: PLU flags 3, waiter 1, department 1, count 1, PLU 2, 3,20.
					string strBon = "000700000003001001000000000100002" + "00000320";
					Assert.Equal(strBon, pty.Rahmen());
					pty.Geraet.Write(new[] { NAK }, 0, 1);
					// Refused: the line stays queued and comes again.
					Assert.Equal(strBon, pty.Rahmen());
					pty.Geraet.Write(new[] { ACK }, 0, 1);
					Assert.True(Warte(() => string.IsNullOrEmpty(queue.getFirst(false))));

					// A drink drawn at the dispenser: 2 x PLU 4 (a frame with a wrong checksum is refused).
					string strBuchung = string.Format("{0:X02}07{1:X08}{2:000}{3:000}{4:00000}{5}{6:00000}{7}", 0, 3, 1, 2, 0, "00002", 4, "00000900");
					pty.Schreibe(Rahmen(strBuchung, true));
					Assert.Equal(NAK, pty.Geraet.ReadByte());
					pty.Schreibe(Rahmen(strBuchung));
					Assert.Equal(ACK, pty.Geraet.ReadByte());
					Assert.True(gebucht.TryTake(out HavePluEventArgs e, 3000));
					Assert.Equal(new[] { 4, 2 }, new[] { e.nPlu, e.nStk });
					Assert.Equal(ArtikelArt.PLU, e.artikelArt);
					Assert.False(gebucht.TryTake(out HavePluEventArgs mehr, 300));
					// ... and the main window books it (MainForm wires PluEmpfangen to OnBon_ausSchank).
					Beispiel.Hauptfenster(form =>
					{
						IntPtr h = form.Handle;
						form.OnBon_ausSchank(prot, e);
						Assert.Contains(form.ListBox.Items.OfType<Bon>(), b => b.Plu == 4 && b.Stk == 2);
					});

					// The Schank log keeps what went out and what came in, which LSV2 decodes.
					LSV2.Init();
					Assert.Equal(new[] { "> 2 1", "> 2 1", "< 4 2" }, File.ReadAllLines(Globals.SchankLog.strLogFile).Select(l => LSV2.FromLSV2(l)).OfType<LSV2_Bon>()
						.Select(m => (m.Empfang ? "< " : "> ") + m.nPlu + " " + m.nStk));
				}
				finally
				{
					prot.RequestStop();
					Globals.SchankBons = null;
				}
			}
		}

		[Fact]
		public void Schank_Buchung_im_Textformat_braucht_Artikel_und_Stueckzahl()
		{
			Assert.True(SchankProt.ParseBuchung(StammSchank.Prot.TBT, "P 012,3", out int nPlu, out ArtikelArt art, out int nStk));
			Assert.Equal(new[] { 12, 3 }, new[] { nPlu, nStk });
			Assert.False(SchankProt.ParseBuchung(StammSchank.Prot.TBT, "P 012,x", out nPlu, out art, out nStk));
			Assert.False(SchankProt.ParseBuchung(StammSchank.Prot.TBT, "P 000,1", out nPlu, out art, out nStk));
		}

		[Fact]
		public void ELCON_Autocredit_Satz_traegt_Typ_Artikel_und_Kellner()
		{
			StammSchank schank = Globals.StammDaten.getStammSchank(0, true);
			schank.Protokoll = StammSchank.Prot.ELCON;
			schank.Credit = schank.EPROT_AutoCredit = true;
			schank.EPROT_Kel3stellig = false;
			FileSchank queue = new FileSchank(Path.Combine(dir, "elcon.schank"), schank);

			queue.addLast(new Bon(5, 1, false, 320, MwstTyp.Normal, "Cola") { TCRED_RC = true, Bediener = 2 });
			schank.EPROT_Kel3stellig = true;
			queue.addLast(new Bon(5, 1, false, 320, MwstTyp.Normal, "Cola") { TCRED_RC = true, TSTOR_RC = true, Bediener = 2 });

			Assert.Equal(new[] { "KK00502", "KS005002" }, File.ReadAllLines(queue.FileName));
		}

		/// <summary>
		/// GICAR keeps its credits in a file (two bytes per article); clearing the dispenser deletes it,
		/// and the next credit booked starts from zero.
		/// </summary>
		[Fact]
		public void GICAR_Credit_beginnt_nach_dem_Loeschen_der_Schank_bei_null()
		{
			StammSchank schank = Globals.StammDaten.getStammSchank(0, true);
			schank.Exist = schank.Credit = true;
			schank.Protokoll = StammSchank.Prot.GICAR;
			string strFile = FileSchank.KaffeeCreditFile(0);
			Globals.SchankBons = new FileSchank[4];
			Globals.SchankBons[0] = new FileSchank(strFile, schank);
			try
			{
				Assert.Equal(2, FileSchank.AddKaffeeCredit(strFile, 3, 2));
				Assert.True(FileSchank.SchankLoeschen(0, 0));
				Assert.Equal(1, FileSchank.AddKaffeeCredit(strFile, 4, 1));
				byte[] b = File.ReadAllBytes(strFile);
				Assert.Equal(new[] { 0, 1 }, new[] { b[6] << 8 | b[7], b[8] << 8 | b[9] });
			}
			finally
			{
				Globals.SchankBons = null;
			}
		}

		[Fact]
		public void LSV2_Tischanfrage_wird_erkannt_und_dekodiert()
		{
			LSV2.Init();
			LSV2 msg = LSV2.FromLSV2("12:00:00 < STX 00091000500000042 ETX");

			LSV2_Tia tia = Assert.IsType<LSV2_Tia>(msg);
			Assert.Equal(5, tia.nKel);
			Assert.Equal(42, tia.nTisch);
			Assert.True(tia.IsTisch(42));
			Assert.False(tia.IsKel(6));
		}

		[Fact]
		public void Waagenetikett_bucht_mit_Sparten_Zuordnung_die_Sparte()
		{
			Assert.True(Waage.FromBarcode(new ScannerSetup { IsSparte = true }, "2100042012509", out int nPlu, out int nSparte, out int nGewicht, out int nPreis));
			Assert.Equal(new[] { 0, 42, 1250, 0 }, new[] { nPlu, nSparte, nGewicht, nPreis });
		}
	}
}
