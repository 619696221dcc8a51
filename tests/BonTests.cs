/*
 * Tests for booking and reading receipts, each run against a fresh temporary folder. The
 * constructor points the static Globals.BonDaten (journal kassa.lfd) and Globals.OffeneBons (open
 * tables kassa.tbl) at that folder, so Dispose must reset both. Most tests book the cash receipt
 * from Barbeleg through AddListe and read it back with LastBon, getDetailList, readBonFile,
 * getBonlist or the queue thread. Others cover open tables, training discounts, and JSON and
 * binary round trips of lines and signature results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// Receipts and the journal (FileBon) in a temporary lfd folder.
	/// </summary>
	public class BonTests : IDisposable
	{
		/// <summary>
		/// A new Guid per test instance keeps journals and counter files from other tests out of
		/// this folder, so expected receipt numbers start at 1.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "bontest_" + Guid.NewGuid().ToString("N"));

		public BonTests()
		{
			Directory.CreateDirectory(dir);
			// Journal() is also called inside tests to simulate a restart with a new object on the
			// same folder.
			Globals.BonDaten = Journal();
			// Unlike the journal, the open-tables file has FileName_Monat switched off.
			Globals.OffeneBons = new FileBon() { FilePfadLFD = dir, FileNameEnd = "kassa.tbl", FileName_Monat = false };
		}

		public void Dispose()
		{
			// The globals are static, so they are cleared to keep later tests from writing into a
			// folder that is about to be deleted. Errors while deleting the folder are ignored.
			Globals.BonDaten = null;
			Globals.OffeneBons = null;
			try { Directory.Delete(dir, true); } catch { }
		}

		FileBon Journal()
		{
			return new FileBon() { FilePfadLFD = dir, FileNameEnd = "kassa.lfd", FileName_Monat = true };
		}

		static Bon Artikel(int plu, int stk, int preis, MwstTyp typ, int mwst, string text)
		{
			// Prices are in cents and the rate is in hundredths of a percent, so 2000 is 20 %.
			// Sparte is derived from the PLU, e.g. PLU 1 gives Sparte 0.
			return new Bon(plu, stk, false, preis, typ, text) { TPLU_RC = true, MWST = mwst, Sparte = plu - 1, PL_BON = true };
		}

		/// <summary>
		/// 2 × 2,50 at 20 % and 1 × 3,90 at 10 %, paid cash.
		/// </summary>
		static BonListe Barbeleg()
		{
			BonListe l = new BonListe();
			// Lines total 2 × 250 + 390 = 890, the amount the cash end line and later assertions
			// expect.
			l.Add(Artikel(1, 2, 250, MwstTyp.Normal, 2000, "Kaffee"));
			l.Add(Artikel(2, 1, 390, MwstTyp.Erm1, 1000, "Kuchen"));
			l.AddEndbon(0, -1, ZahlArt.BAR, "");
			// Every line gets bonArt Normal, including the end line added just before.
			l.ForEach(b => b.bonArt = Bon.BonArt.Normal);
			return l;
		}

		[Fact]
		public void AddListe_bucht_Barbeleg_und_liest_ihn_mit_LastBon_und_getDetailList()
		{
			FileBon bd = Globals.BonDaten;
			SignaturRet ret = bd.AddListe(Barbeleg(), FileBon.BonArt.Rechnung);
			Assert.True(ret.success, ret.Message);
			// In an empty folder the first booked receipt gets number 1.
			Assert.Equal(1, ret.bon.BelegNummer);

			Bon last = FileBon.LastBon(bd.getFileName());
			Assert.Equal(Bon.Zeile.BonEnde, last.ZeileArt);
			Assert.Equal(1, last.BelegNummer);
			Assert.Equal(890, last.Umsatz);

			bool fehler = false;
			List<DetailItem> det = FileBon.getDetailList(new AbrFilter() { strMonate = new[] { bd.getFileName() }, abrTyp = AbrTyp.DETAIL }, ref fehler);
			Assert.False(fehler);
			Assert.Equal(new[] { "Kaffee", "Kuchen" }, det.Select(d => d.Name));
			Assert.Equal("2", det[0].strStk);
			Assert.Equal(500, det[0].Betrag(false));
			// Betrag(true) gives the net amount: 500 / 1.20 = 416.67, rounded to 417. For the
			// other line, 390 / 1.10 = 354.5 gives 355.
			Assert.Equal(417, det[0].Betrag(true));
			Assert.Equal(355, det[1].Betrag(true));

			// the VAT of the stored receipt, as the print sums it
			Beleg bel = new Beleg(-1, false);
			List<Bon> zeilen = new List<Bon>();
			FileBon.readBonFile(bd.getFileName(), ref zeilen, null);
			bel.Add(zeilen, ZahlArt.none, true);
			Assert.Equal(890, bel.SumRKSV.nSumTotal);
			SteuerItem st20 = bel.SteuernBar.Find(s => s.MWST == 2000);
			// The VAT is gross minus net: 500 − 417 = 83 at 20 %, and 390 − 355 = 35 at 10 %.
			Assert.Equal(83, st20.Steuer);
			Assert.Equal(35, bel.SteuernBar.Find(s => s.MWST == 1000).Steuer);
			Assert.Equal(890, bel.ZahlArten.Single(z => z.zahlArt == ZahlArt.BAR).Betrag);
		}

		[Fact]
		public void Rabatt_eines_Trainingsbelegs_ist_nur_der_Nachlass()
		{
			Bon b = new Bon(1, 1, false, 500, MwstTyp.Normal, "Kaffee") { TPLU_RC = true, MWST = 2000, TRAIN_RC = true };
			b.setRabatt(10, 0, false, false);
			BelegSumme sum = new BelegSumme();
			sum.AddBetraege(b, false);
			// 10 % off 500 leaves 450 in the training sum. The discount sum holds only the 50
			// taken off.
			Assert.Equal(450, sum.nSumTraining);
			// printed as "10% Rabatt -0,50", not -5,00
			Assert.Equal(50, sum.nSumRabatt);
		}

		[Fact]
		public void Belegnummer_laeuft_nach_neuem_Laden_weiter()
		{
			Assert.Equal(1, Globals.BonDaten.AddListe(Barbeleg(), FileBon.BonArt.Beleg).bon.BelegNummer);

			// restart: a new journal object on the same folder
			Globals.BonDaten = Journal();
			// The number carries on to 2 after the restart, read back from the folder's saved
			// state.
			Assert.Equal(2, Globals.BonDaten.AddListe(Barbeleg(), FileBon.BonArt.Beleg).bon.BelegNummer);

			// without the counter file the number continues after the journal's last number
			File.Delete(Path.Combine(dir, "kassa.nr"));
			Globals.BonDaten = Journal();
			Assert.Equal(3, Globals.BonDaten.AddListe(Barbeleg(), FileBon.BonArt.Beleg).bon.BelegNummer);

			// own numbering (in-house) keeps the receipt number 0
			Assert.Equal(0, Globals.BonDaten.AddListe(Barbeleg(), FileBon.BonArt.Haus).bon.BelegNummer);
		}

		[Fact]
		public void Offene_Rechnung_auf_Tisch_wird_wiedergefunden()
		{
			Bereich tisch = new Bereich(BereichArt.Tisch, 12, "Tisch 12");
			// The open bill totals 3 × 250 + 390 = 1140, which getListe reports below.
			BonListe rechnung = new BonListe(new[] { Artikel(1, 3, 250, MwstTyp.Normal, 2000, "Bier"), Artikel(2, 1, 390, MwstTyp.Erm1, 1000, "Toast") });
			rechnung.setNummer(tisch, false);
			rechnung.Bediener = 4;
			Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, tisch, rechnung.Bons);

			FileBon offen = new FileBon() { FilePfadLFD = dir, FileNameEnd = "kassa.tbl", FileName_Monat = false };
			// The object is new and reads only from the file, so this checks what was persisted,
			// not what is held in memory.
			BonListe wieder = new BonListe(offen.getByBereichNum(FileBon.BereichStatus.List, new Bereich(BereichArt.Tisch, 12)), false, true);
			Assert.Equal(2, wieder.Count);
			Assert.Equal(4, wieder.Bediener);
			Assert.Equal(12, wieder.TischNummer);
			Assert.Equal(0, wieder.Bons.FindIndex(b => b.CompareTo(rechnung[0]) == 0));
			Assert.Empty(offen.getByBereichNum(FileBon.BereichStatus.List, new Bereich(BereichArt.Tisch, 13)));

			Bon zeile = offen.getListe(BereichArt.Tisch, 0, false, ZahlArt.none).Single();
			Assert.Equal(1140, zeile.BetragGesamt);
			int kel = 0;
			// AskBereich returns the waiter stored with the table (4) through kel and the number
			// of lines (2) through cnt.
			Assert.Equal(FileBon.TischAntwort.TIA_OK, offen.AskBereich(tisch, ref kel, out long cnt));
			Assert.Equal(4, kel);
			Assert.Equal(2, cnt);

			// Remove returns the two lines it took off the table.
			Assert.Equal(2, offen.getByBereichNum(FileBon.BereichStatus.Remove, tisch).Count);
			Assert.Empty(offen.getByBereichNum(FileBon.BereichStatus.List, tisch));
			// a table saved without lines stays open as an empty area
			Assert.Equal(Bon.BonArt.Leer, offen.getByBereichNum(FileBon.BereichStatus.Replace, tisch, new List<Bon>()).Single().bonArt);
		}

		/// <summary>
		/// The till's receipt queue (FileBon.BonThread): a batch whose processing fails (here at printing,
		/// with no printer object) does not cost the batch queued behind it.
		/// </summary>
		[Fact]
		public void Warteschlange_speichert_nach_einem_Fehler_den_naechsten_Beleg()
		{
			BonDruck druck = Globals.bonDruck;
			// With no printer object, processing of each batch fails at printing; the original is
			// restored in finally.
			Globals.bonDruck = null;
			FileBonThread th = new FileBonThread(null, Globals.BonDaten);
			try
			{
				th.Add(Barbeleg());
				th.Add(Barbeleg());
				AbrFilter f = new AbrFilter() { strMonate = new[] { Globals.BonDaten.getFileName() }, abrTyp = AbrTyp.BONLIST };
				// Waits up to 5000 ms for both queued receipts to reach the journal.
				Assert.True(System.Threading.SpinWait.SpinUntil(() => FileBon.getBonlist(f).Count == 2, 5000));
			}
			finally
			{
				th.RequestStop();
				Globals.bonDruck = druck;
			}
		}

		[Fact]
		public void getBonlist_liest_das_Journal_eines_Monats()
		{
			FileBon bd = Globals.BonDaten;
			bd.AddListe(Barbeleg(), FileBon.BonArt.Rechnung);
			BonListe storno = Barbeleg();
			// Reversing every line makes the second receipt total −890.
			storno.ForEach(b => b.setStorno(true));
			bd.AddListe(storno, FileBon.BonArt.Rechnung);

			AbrFilter f = new AbrFilter() { strMonate = new[] { bd.getFileName() }, abrTyp = AbrTyp.BONLIST };
			List<Bon> belege = FileBon.getBonlist(f);
			Assert.Equal(new long[] { 1, 2 }, belege.Select(b => b.BelegNummer));
			Assert.Equal(new long[] { 890, -890 }, belege.Select(b => b.BetragGesamt));
			Assert.Equal(2, belege[0].AnzZeilen);
			Assert.Equal(890, belege[0].BetragZahlArt(ZahlArt.BAR));
			Assert.True(belege[1].TSTOR_RC);

			// With bStorno switched off, the reversal is filtered out and only receipt 1 remains.
			f.bStorno = false;
			Assert.Equal(1, FileBon.getBonlist(f).Single().BelegNummer);
		}

		[Fact]
		public void Zeile_uebersteht_JSON_mit_Sonderzeichen_und_Rabatt()
		{
			Bon b = Artikel(7, 3, 333, MwstTyp.Normal, 2000, "Menü {groß}, \"Spezial\"\nzweite Zeile");
			b.PL_RAB = true;
			b.setRabatt(10, 0, false, false);
			// 3 × 333 = 999, minus 10 % (99.9, shown as −1,00) gives 899.
			Assert.Equal(899, b.Betrag(false));
			Assert.Equal("-1,00", b.strRabattBetrag(false));

			string json = b.toJSON();
			// Apart from the closing brace, no '}' may appear, so the braces in the text must be
			// escaped inside the JSON.
			Assert.DoesNotContain("}", json.Substring(0, json.Length - 1));
			Bon c = new Bon();
			c.fromJSON(json);
			Assert.Equal(b.Text, c.Text);
			Assert.Equal(899, c.Betrag(false));
			Assert.Equal(0, c.CompareTo(b));
			c.setStk(4);
			// After setStk(4): 4 × 333 = 1332, minus 10 % (133.2, rounded to 133) gives 1199.
			Assert.Equal(1199, c.Betrag(false));
		}

		[Fact]
		public void Mobile_Liste_liest_Bon_und_Splitbon_aus_JSON()
		{
			Splitbon sb = new Splitbon(Artikel(3, 5, 120, MwstTyp.Normal, 2000, "Cola [0,5] {kalt}")) { Stk1 = 2, Stk2 = 3 };
			string json = "{\"BonList\":[" + Artikel(1, 1, 250, MwstTyp.Normal, 2000, "Kaffee").toJSON() + "," + sb.toJSON() + "],\"dlgArt\":\"none\"}";

			BonListe l = KassaAktion.JSON_getBonList(json, "BonList");
			Assert.Equal(2, l.Count);
			Assert.IsType<Bon>(l[0]);
			Splitbon s = Assert.IsType<Splitbon>(l[1]);
			Assert.Equal(3, s.Stk2);
			Assert.Equal("Cola [0,5] {kalt}", s.Text);
			// The three units in Stk2 at 120 each give 360.
			Assert.Equal(360, s.BetragStk(s.Stk2, s.EPreis, false));
			// The full underlying line is 5 × 120 = 600.
			Assert.Equal(600, new Bon(s.Bon).Betrag(false));
		}

		[Fact]
		public void SignaturRet_gibt_den_Beleg_in_Binaerform_weiter()
		{
			Bon end = new Bon(Bon.BonArt.Normal, Bon.Zeile.BonEnde, "Bar", 890) { BelegNummer = 17, KassenID = "K1", CertSerial = "AT1:4711", Base64Signatur = Bon.AusgefallenB64, TSTOR_RC = true };
			end.betragArr.Item(MwstTyp.Erm1, 390);
			SignaturRet ret = new SignaturRet() { success = true, bon = end };
			ret.AddMessage("Signaturkarte {0}", true, "4711");

			SignaturRet neu = new SignaturRet();
			// toBinary and fromBinary round-trip the status, receipt number, certificate serial,
			// signature, VAT amounts and reversal flag.
			neu.fromBinary(ret.toBinary());
			Assert.True(neu.success);
			Assert.Equal(17, neu.bon.BelegNummer);
			Assert.Equal(Bon.Zeile.BonEnde, neu.bon.ZeileArt);
			Assert.Equal("AT1:4711", neu.bon.CertSerial);
			Assert.Equal(Bon.AusgefallenB64, neu.bon.Base64Signatur);
			Assert.Equal(390, neu.bon.betragArr[MwstTyp.Erm1]);
			Assert.Equal(890, neu.bon.Umsatz);
			Assert.True(neu.bon.TSTOR_RC);
		}
	}
}
