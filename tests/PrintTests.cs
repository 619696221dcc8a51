/*
 * Prints receipts on a copy of the example client with RKSV signing enabled. The tests check the
 * raw ESC/POS bytes sent to a TCP printer and the plain-text protocol copy. They also cover the QR
 * block as a raster image or as a printer QR command, the daily voucher CSV, the XML export, line
 * wrapping and the EAN-13 label. The constructor loads master data from the copy and sets register
 * id KASSE1. It also points the signature card at a key file in the copy and builds a new global
 * BonDruck, which Dispose stops before deleting the copy. Bezahlt books a signed cash receipt that
 * several tests print, and EscPos turns printer 0 into an ESC/POS printer with QR output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SCard;
using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// Printing on a copy of the example client data/kassa.prg, with RKSV signing by the signature
	/// card stand-in: the raw receipt to a TCP printer (a loopback listener) and its plain-text copy,
	/// the receipt's QR block, the voucher CSV and the label's EAN-13.
	/// </summary>
	[Collection("Globals")]
	public class PrintTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own copy folder, created during field initialization before
		/// the constructor body runs.
		/// </summary>
		readonly string dir = Beispiel.Kopie("print");

		public PrintTests()
		{
			Beispiel.Mandant(dir);
			Globals.AbrMachineName = "";
			Globals.LoadStamm(Path.Combine(dir, "kassa.prg"), false);
			Globals.StammDaten.KassenID = "KASSE1";
			// This DatenKassaFO is built around the global master data only to switch RKSV mode
			// on, and the instance is not kept.
			new DatenKassaFO(Globals.StammDaten, null).RKSV_Mode = true;
			// The signature card is marked as inserted and working, with its key in the copy, so
			// that booking can sign; Bezahlt asserts signiert.
			SignaturKarte.KeyFile = Path.Combine(dir, "karte.key");
			SignaturKarte.Ausgefallen = false;
			SignaturKarte.Eingesteckt = true;
			// A fixed 32-byte AES key made of the bytes 1 to 32, Base64-encoded.
			Bon.AES_KEY = Convert.ToBase64String(Enumerable.Range(1, 32).Select(i => (byte)i).ToArray());
			Globals.bonDruck = new BonDruck();
		}

		public void Dispose()
		{
			Globals.bonDruck.RequestStop();
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		/// <summary>
		/// A paid receipt as Taste_Bar books it: 2 Kaffee, 1 Cola, cash; stored and signed.
		/// </summary>
		static BonListe Bezahlt()
		{
			BonListe l = new BonListe();
			// Prices are in cents. MWST 2000 prints as 20,00%, and 2 × 280 + 320 gives 880.
			l.Add(new Bon(1, 2, false, 280, MwstTyp.Normal, "Kaffee") { ZeileArt = Bon.Zeile.BonZeile, TPLU_RC = true, MWST = 2000, PL_BON = true, Bediener = 1 });
			l.Add(new Bon(2, 1, false, 320, MwstTyp.Normal, "Cola") { ZeileArt = Bon.Zeile.BonZeile, TPLU_RC = true, MWST = 2000, PL_BON = true, Bediener = 1 });
			l.AddEndbon(1, -1, ZahlArt.BAR, "Bar");
			// Sets BonArt.Normal on every line, the closing line from AddEndbon included.
			l.ForEach(b => b.bonArt = Bon.BonArt.Normal);
			// Booking as Rechnung must return a signed result, which needs the card set up in the
			// constructor.
			Assert.True(Globals.BonDaten.AddListe(l, FileBon.BonArt.Rechnung).signiert);
			return l;
		}

		/// <summary>
		/// The receipt printer of the example client as an ESC/POS printer (DruTyp ASCII).
		/// </summary>
		static StammDrucker EscPos()
		{
			StammDrucker dru = Globals.StammDaten.getStammDrucker(0);
			dru.BonPrt = true;
			dru.druTyp = DruTyp.ASCII;
			dru.QR_Code = true;
			dru.QR_Font = StammDrucker.QR;
			// QR_Size 3 prints each QR module as 3 × 3 dots, which the raster test checks.
			dru.QR_Size = 3;
			return dru;
		}

		/// <summary>
		/// The raster image of the first GS v 0 command: [row][column] = black.
		/// </summary>
		static bool[][] Raster(byte[] b)
		{
			// Scans for GS v 0 (1D 76 30), then skips the mode byte. Width in bytes and height in
			// rows are little-endian at offsets 4–5 and 6–7. The bits start at offset 8, row after
			// row, highest bit first. If the command is absent, the scan runs past the end and
			// throws.
			int i = 0;
			while (!(b[i] == 0x1d && b[i + 1] == 0x76 && b[i + 2] == 0x30)) i++;
			int nBytes = b[i + 4] | b[i + 5] << 8, nRows = b[i + 6] | b[i + 7] << 8;
			// For x = 10, the code reads byte 10 / 8 = 1 of the row and tests it with the mask
			// 0x80 >> 2 = 0x20.
			return Enumerable.Range(0, nRows).Select(y => Enumerable.Range(0, nBytes * 8)
				.Select(x => (b[i + 8 + y * nBytes + x / 8] & (0x80 >> (x % 8))) != 0).ToArray()).ToArray();
		}

		[Fact]
		public void Bezahlter_Bon_geht_als_ESC_POS_an_den_TCP_Drucker_und_in_die_Prot_Kopie()
		{
			TcpListener lst = new TcpListener(IPAddress.Loopback, 0);
			lst.Start();
			// Accepts one connection and copies until the sender closes it, so the result holds
			// exactly the bytes that were sent.
			Task<byte[]> empfang = Task.Run(() =>
			{
				using (TcpClient c = lst.AcceptTcpClient())
				using (MemoryStream m = new MemoryStream())
				{
					c.GetStream().CopyTo(m);
					return m.ToArray();
				}
			});
			StammDrucker dru = EscPos();
			dru.RawPort = StammDrucker.RAWPORT.TCP;
			// The address goes into UDPPort as host:port, even with RawPort TCP.
			dru.UDPPort = "127.0.0.1:" + ((IPEndPoint)lst.LocalEndpoint).Port;

			BonListe l = Bezahlt();
			l.MobileNr = 0 - Globals.StammDaten.SchlossDrucker;
			Globals.bonDruck.DruckBon(l);

			// Allows 15 seconds for the printer worker to connect, send and close.
			Assert.True(empfang.Wait(15000));
			lst.Stop();
			byte[] b = empfang.Result;
			// Decoded with code page 858 so that the text checks see the printed characters.
			string s = Encoding.GetEncoding("IBM00858").GetString(b);
			// ESC @ comes first, so the printer is initialized before any content.
			Assert.Equal(new byte[] { 0x1b, (byte)'@' }, b.Take(2));
			Assert.Contains("2 * Kaffee", s);
			Assert.Contains("Kassen ID:", s);
			// The GS v 0 raster command is present, which means the QR block went out as an image.
			Assert.Contains("\x1d\x76\x30", s);
			// only the bytes of the receipt, not the rest of the buffer
			Assert.NotEqual(0, b[b.Length - 1]);

			string strProt = Path.Combine(Globals.FinanzProt, DateTime.Now.ToString("yyyy_MM") + "_BonDruck_00.txt");
			// The protocol copy is named with a yyyy_MM prefix and is written after printing. The
			// loop polls up to 50 × 100 ms for it.
			for (int i = 0; i < 50 && !File.Exists(strProt); i++) System.Threading.Thread.Sleep(100);
			string prot = File.ReadAllText(strProt);
			Assert.Contains("Gasthaus Beispiel", prot);
			Assert.Contains("2 * Kaffee", prot);
			Assert.Contains("MWST Summen:", prot);
			Assert.Contains("20,00%", prot);
			Assert.Contains("  Bar", prot);
			Assert.Contains("KASSE1", prot);
			// The copy holds the QR payload of the closing line in Base64 form.
			Assert.Contains(l[l.Count - 1].QR(CODIERUNG.Base64), prot);
		}

		[Fact]
		public void QR_Block_des_Bons_ist_das_Raster_der_RKSV_Daten()
		{
			BonListe l = Bezahlt();
			StammDrucker dru = EscPos();
			// GenerateRawBon only builds the bytes. Because the buffer can be longer than its
			// content, only Length bytes are used.
			BonBuffer bf = new BonDruck().GenerateRawBon(l, dru, -1, false);
			bool[][] raster = Raster(bf.Bytes.Take((int)bf.Length).ToArray());

			// Builds the expected matrix with QRCoder at error correction level M from the same
			// payload.
			List<BitArray> m = new QRCoder.QRCodeGenerator().CreateQrCode(l[l.Count - 1].QR(CODIERUNG.Base64), QRCoder.QRCodeGenerator.ECCLevel.M).ModuleMatrix;
			// Each module becomes 3 rows and 3 columns, so the rows number 3 × m.Count. Columns
			// beyond 3 × m.Count, which pad out to whole bytes, are not compared.
			Assert.Equal(m.Count * 3, raster.Length);
			for (int y = 0; y < raster.Length; y++)
				for (int x = 0; x < m.Count * 3; x++)
					Assert.Equal(m[y / 3][x / 3], raster[y][x]);
		}

		[Fact]
		public void ESC_POS_Drucker_mit_QR_Befehl_bekommt_die_QR_Daten_als_Symbol()
		{
			BonListe l = Bezahlt();
			StammDrucker dru = EscPos();
			dru.QR_CodeESC = true;
			BonBuffer bf = new BonDruck().GenerateRawBon(l, dru, -1, false);
			// Code page 28591 maps each byte to the char of equal value, so the length bytes can
			// be matched as chars.
			string s = Encoding.GetEncoding(28591).GetString(bf.Bytes, 0, (int)bf.Length);

			string qr = l[l.Count - 1].QR(CODIERUNG.Base64);
			// The store command's length counts the payload plus its three bytes 1, P and 0. A
			// 100-character payload gives 103, which is pL 103 and pH 0.
			int n = qr.Length + 3;
			// The print command GS ( k with length 3 and 1Q0 must follow the stored data.
			Assert.Contains("\x1d(k" + (char)(n % 256) + (char)(n / 256) + "1P0" + qr + "\x1d(k\x03\x00" + "1Q0", s);
		}

		[Fact]
		public void Gutschein_Verkauf_und_Einloesung_kommen_in_die_CSV_des_Tages()
		{
			StammSparte spa = Globals.StammDaten.getStammSparte(0, false);
			// Department 0 is exported with automatic numbering, so a sold voucher gets a fresh
			// number written into its text.
			spa.SP_Export = true;
			spa.SP_AutoNum = true;
			BonListe l = new BonListe();
			// A voucher sold for 10,00 with no number tag.
			l.Add(new Bon(5, 1, false, 1000, MwstTyp.Null, "Gutschein") { ZeileArt = Bon.Zeile.Gutschein, TPLU_RC = true, Sparte = 0, PL_BON = true, bonArt = Bon.BonArt.Normal });
			// A payment line redeeming voucher 17 for 5,00.
			l.Add(new Bon(Bon.BonArt.Normal, Bon.Zeile.ZahlArt, "Gutschein <17/5,00>", 500) { zahlArt = ZahlArt.GUTSCHEIN });
			l.AddEndbon(1, -1, ZahlArt.BAR, "Bar");
			// One receipt number on every line, which both CSV rows show in the Beleg column.
			l.ForEach(b => b.BelegNummer = 42);

			Gutschein.Write(l);

			string[] csv = File.ReadAllLines(Path.Combine(Globals.LfdPath, "Gutschein", "KASSE1_" + DateTime.Now.ToString("yyyy-MM-dd") + "_Gutscheine.csv"));
			// The CSV holds a header plus one row each for the sale and the redemption.
			Assert.Equal(3, csv.Length);
			Assert.Equal("Verkauf;Datum;Betrag;Nummer;Text;Storno;Beleg", csv[0]);
			string[] verkauf = csv[1].Split(';');
			// In the sale row, Verkauf is True, Betrag is 10,00 and Storno is empty. The CSV text
			// has no space before '<', while the receipt line keeps the space.
			Assert.Equal(new[] { "True", "10,00", "Gutschein<" + verkauf[3] + "/10,00>", "" }, new[] { verkauf[0], verkauf[2], verkauf[4], verkauf[5] });
			Assert.True(long.Parse(verkauf[3]) > 0);
			Assert.Equal("Gutschein <" + verkauf[3] + "/10,00>", l[0].Text.Trim());
			string[] einl = csv[2].Split(';');
			Assert.Equal(new[] { "False", "5,00", "17", "Gutschein<17/5,00>" }, new[] { einl[0], einl[2], einl[3], einl[4] });
			Assert.Equal(verkauf[6], einl[6]);
		}

		[Fact]
		public void Gutschein_mit_Tag_steht_einmal_in_der_CSV_eine_spaetere_Zahlung_ohne_Tag_nicht()
		{
			Beispiel.Hauptfenster(form =>
			{
				// Presses key n of the example layout and returns its result.
				Func<int, bool> taste = n => { StammTaste t = Globals.StammDaten.getStammTaste(n, false, false); return form.FunktionsTaste(t.KeyID, t.Value, t.Mode, t); };
				taste(2);
				// Types <12/5,00>. Digits go as ZIFF with the digit minus one, so '1' gives 0 and
				// '0' gives -1, and ',' goes as COMMA. Other characters go as ZIFF with their char
				// code.
				foreach (char c in "<12/5,00>")
					form.FunktionsTaste(c == ',' ? KEY.ID.COMMA : KEY.ID.ZIFF, char.IsDigit(c) ? c - '1' : c, 0, null);
				Assert.True(taste(142));
				Assert.True(taste(22));
				taste(0);
				// This second press of key 142 comes without a typed tag and must add no CSV row.
				Assert.True(taste(142));

				// Single requires exactly one voucher CSV file in the copy.
				string[] csv = File.ReadAllLines(Gutschein.Files().Single());
				Assert.Equal(2, csv.Length);
				// The Nummer and Text columns hold 12 and the tag as typed.
				Assert.Equal(new[] { "12", "<12/5,00>" }, csv[1].Split(';').Skip(3).Take(2).ToArray());
			});
		}

		/// <summary>
		/// The receipt as XML (the reports panel's export): texts with '&amp;' and '&lt;', a voucher sold with its
		/// number tag and a reference line without a value still give a well-formed document.
		/// </summary>
		[Fact]
		public void Bon_als_XML_mit_Sonderzeichen_Gutscheinnummer_und_leerer_Referenz()
		{
			BonListe l = new BonListe();
			l.Add(new Bon(Bon.BonArt.Normal, Bon.Zeile.Info, "Referenz:"));
			l.Add(new Bon(1, 1, false, 280, MwstTyp.Normal, "Kaffee & Kuchen <gross>") { ZeileArt = Bon.Zeile.BonZeile, TPLU_RC = true, MWST = 2000, PL_BON = true });
			l.Add(new Bon(5, 1, false, 1000, MwstTyp.Null, "Gutschein <12/10,00>") { ZeileArt = Bon.Zeile.Gutschein, TPLU_RC = true, PL_BON = true });
			l.AddEndbon(1, -1, ZahlArt.BAR, "Bar");
			l.ForEach(b => b.bonArt = Bon.BonArt.Normal);

			// XDocument.Parse throws on a malformed document, so reaching the asserts shows that &
			// and < were escaped.
			System.Xml.Linq.XDocument xml = System.Xml.Linq.XDocument.Parse(BonDruckXML.GenerateBonXML(l, Globals.StammDaten.getStammDrucker(0)));

			Assert.Contains("Kaffee & Kuchen <gross>", xml.Descendants("text").Select(t => t.Value));
			// The voucher's number tag ends up as the value of a wert element.
			Assert.Contains("<12/10,00>", xml.Descendants("wert").Select(w => w.Value));
		}

		[Fact]
		public void Wort_laenger_als_zwei_Zeilen_wird_ohne_Ausnahme_umbrochen()
		{
			// With width 20 the pieces hold 19 characters each: 50 = 19 + 19 + 12.
			string[] zeilen = BonDruck.reSplit(new[] { new string('x', 50) }, 0, 20);
			Assert.Equal(new[] { new string('x', 19), new string('x', 19), new string('x', 12) }, zeilen);
		}

		[Fact]
		public void Etikett_zeichnet_den_EAN13_mit_Pruefziffer()
		{
			using (Bitmap bmp = new Bitmap(452, 150))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.White);
				// 12 digits: the check digit 1 is added; 4 pixels per module after 11 modules quiet zone
				new Ean13Barcode2005.Ean13("400638133393").DrawEan13Barcode(g, new Point(0, 0), 452, 150);
				// Samples each of the 95 modules at its middle pixel, x = 44 + 4i + 2, in row 10.
				// A red value below 128 counts as a bar.
				string module = string.Concat(Enumerable.Range(0, 95).Select(i => bmp.GetPixel(44 + 4 * i + 2, 10).R < 128 ? '1' : '0'));
				// first digit 4: sets A B A A B B left, C right
				Assert.Equal("101" + "0001101" + "0100111" + "0101111" + "0111101" + "0001001" + "0110011" + "01010"
					+ "1000010" + "1000010" + "1000010" + "1110100" + "1000010" + "1100110" + "101", module);
				// x = 10 lies in the quiet zone and must be white.
				Assert.True(bmp.GetPixel(10, 10).R > 128);
			}
		}
	}
}
