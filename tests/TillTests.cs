/*
 * Drives KassaAktion key by key on a fresh copy of the example client per test. Kasse holds the
 * state the main window keeps between keys. Kasse.Taste packs that state into a new KassaAktion
 * and calls DoAktion. It answers any requested dialog through a callback and runs DoAktion again,
 * then copies display, list, waiter, area and price level back. Results are read from the list and
 * the display texts, and from the journal file read back through FileBon. They are also read from
 * the printer text files under the client folder and from the open-bill store. The loaded master
 * data and the printer live in Globals, so the class is in the Globals collection and does not run
 * in parallel with other classes there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// The till jobs of KassaAktion on a copy of the example client data/kassa.prg (articles 1 Kaffee
	/// 2,80, 2 Cola 3,20, 3 Schnitzel 12,50, 4 Suppe 4,50; waiters 1 Anna PIN 1111, 2 Bernd; payment
	/// types Bar, Karte). Each key runs as MainForm.FunktionsTaste runs it: the till state goes into a
	/// KassaAktion (FillAktion), DoAktion, the dialog answers, and the state comes back (FillFromAktion).
	/// </summary>
	[Collection("Globals")]
	public class TillTests : IDisposable
	{
		/// <summary>
		/// Each test gets its own copy, so journal, open bills and printer files start empty;
		/// expectations such as receipt number 1 rely on that.
		/// </summary>
		readonly string dir = Beispiel.Kopie("till");
		readonly Kasse kasse = new Kasse();

		public TillTests()
		{
			// The client folder is set before LoadStamm, and a BonDruck must exist before any key
			// that prints.
			Beispiel.Mandant(dir);
			Globals.AbrMachineName = "";
			Globals.LoadStamm(Path.Combine(dir, "kassa.prg"), false);
			Globals.bonDruck = new BonDruck();
		}

		public void Dispose()
		{
			// Asks the printer created in the constructor to stop before the folder is removed. A
			// failed delete is ignored.
			Globals.bonDruck.RequestStop();
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		/// <summary>
		/// The till state the main window keeps between two keys, and its FunktionsTaste.
		/// </summary>
		sealed class Kasse
		{
			public BonListe Liste = new BonListe();
			public int SelIndex = -1;
			public Bereich bereich = new Bereich();
			public int BedNum;
			/// <summary>
			/// bListeValid and bBelegListe go into the action as bIsListeValid and bIsBelegListe.
			/// Tests set them by hand when they load a list themselves, as the receipt dialog does
			/// for a storno.
			/// </summary>
			public bool bTraining, bSplit, bListeValid, bBelegListe;
			public int nPreisEbene;
			public string strPreisEbene = "";
			public PreisArt preisArt = PreisArt.normal;
			public string Display = "", Display2L = "", Display2R = "";
			/// <summary>
			/// Kept after each key so a test can inspect the dialog the last action asked for, its
			/// MsgBox or its StoList.
			/// </summary>
			public KassaAktion akt;

			/// <summary>
			/// Runs key nTaste of the key kind id (bZiff: of the digit block) after eingabe was typed;
			/// antwort answers each dialog the handler asks for (false: cancelled).
			/// </summary>
			public bool Taste(KEY.ID id, int nTaste, string eingabe = "", Func<KassaAktion, bool> antwort = null, bool bZiff = false)
			{
				// A fresh action per key. Typed input goes to DisplayR with bZiffMode set;
				// otherwise the current display is passed. StoResult starts at Cancel, so a storno
				// query counts as refused unless an answer such as Ja changes it.
				akt = new KassaAktion()
				{
					LogonOK = "", bAktiv = true, KeyID = id, KeyNum = nTaste, KeyIsZiff = bZiff, bTraining = bTraining, bSplit = bSplit,
					nPreisEbene = nPreisEbene, strPreisEbene = strPreisEbene, preisArtExklusiv = preisArt, BedNum = BedNum, VK = "++V0",
					bereich = new Bereich(bereich), bZiffMode = eingabe.Length > 0, DisplayR = eingabe.Length > 0 ? eingabe : Display,
					bakDisplay = Display, Display2L = Display2L, Display2R = Display2R, MsgBox = "", bIsBelegListe = bBelegListe,
					bIsListeValid = bListeValid, SelIndex = SelIndex, BonList = new BonListe(Liste.Items, false, false),
					dlgArt = KassaAktion.DialogArt.none, strDlgResult = "", strECR_TxId = "", strDlgMerchant = "", bDlgReturn = true,
					strTemp = "", StoResult = KassaAktion.StornoResult.Cancel
				};
				bool bRet = akt.DoAktion();
				// In each round the callback answers the pending dialog and DoAktion runs again on
				// the same action. The loop ends when the action succeeds, when no dialog is
				// pending, when the callback returns false, or after 10 rounds.
				for (int n = 0; !bRet && akt.dlgArt != KassaAktion.DialogArt.none && antwort != null && n < 10; n++)
				{
					if (!antwort(akt))
						break;
					bRet = akt.DoAktion();
				}
				// Everything the handler may have changed is taken back into the till state for
				// the next key.
				Display = akt.DisplayR;
				Display2L = akt.Display2L;
				Display2R = akt.Display2R;
				bTraining = akt.bTraining;
				bSplit = akt.bSplit;
				nPreisEbene = akt.nPreisEbene;
				strPreisEbene = akt.strPreisEbene;
				preisArt = akt.preisArtExklusiv;
				BedNum = akt.BedNum;
				bereich.Copy(akt.bereich);
				bBelegListe = akt.bIsBelegListe;
				bListeValid = akt.bIsListeValid;
				Liste = new BonListe(akt.BonList, false, false);
				// A selection that no longer fits the new list is reset to -1, for example index 1
				// after the list shrank to one line.
				SelIndex = akt.SelIndex >= 0 && akt.SelIndex < Liste.Count ? akt.SelIndex : -1;
				return bRet;
			}
		}

		/// <summary>
		/// A dialog answered with OK and the text s.
		/// </summary>
		static Func<KassaAktion, bool> Ok(string s)
		{
			// Sets both the dialog result and the text the handler reads. Returning true lets
			// Taste run DoAktion again.
			return a => { a.DlgResult = DialogResult.OK; a.strDlgResult = s; return true; };
		}

		/// <summary>
		/// Adds key n to the pages of the loaded master data.
		/// </summary>
		static StammTaste NeueTaste(int n, KEY.ID id, int nValue = 0, int nMode = 0)
		{
			// Takes slot n from the loaded master data and marks it existing and enabled; the
			// change is in memory only. The handler finds the key by the number passed to Taste.
			StammTaste t = Globals.StammDaten.getStammTaste(n, false, true);
			t.KeyID = id;
			t.Value = nValue;
			t.Mode = nMode;
			t.Exist = true;
			t.Enable = true;
			return t;
		}

		List<Bon> Journal()
		{
			List<Bon> l = new List<Bon>();
			// Reads the whole current journal file named by BonDaten; an empty list means nothing
			// was booked.
			FileBon.readBonFile(Globals.BonDaten.getFileName(), ref l, null);
			return l;
		}

		/// <summary>
		/// The printer files (and print copies) below the client's folder once one holds the text,
		/// "" after 15 s.
		/// </summary>
		string Druckdatei(string strText)
		{
			// Printing can finish after the key returns, so the files are polled: 150 tries 100 ms
			// apart make the 15 s limit. All matching files are joined, so the text may stand in
			// an original or in a copy.
			for (int i = 0; i < 150; i++)
			{
				string s = string.Concat(Directory.GetFiles(dir, "*BonDruck_*.txt", SearchOption.AllDirectories).Select(f => File.ReadAllText(f)));
				if (s.Contains(strText))
					return s;
				Thread.Sleep(100);
			}
			return "";
		}

		/// <summary>
		/// The end lines of the journal's receipts.
		/// </summary>
		List<Bon> Belegenden()
		{
			return Journal().FindAll(b => b.ZeileArt == Bon.Zeile.BonEnde);
		}

		/// <summary>
		/// A scale label "2f AAAAA WWWWW" with its check digit.
		/// </summary>
		static string Waagecode(string s12)
		{
			// The check digit is computed over the 12 digits read as one number and appended,
			// giving a 13-digit label.
			return s12 + Barcode.CheckDigit(long.Parse(s12));
		}

		[Fact]
		public void Artikel_per_Festtaste_gleiche_Zeilen_werden_zusammengefasst()
		{
			// Kaffee, Cola, then Kaffee with typed quantity 2 merge into the first Kaffee line: 1
			// + 2 = 3 at 2,80 is 8,40. With Cola's 3,20 the sum is 11,60.
			Assert.True(kasse.Taste(KEY.ID.FIX_ARTIKEL, 0));
			Assert.True(kasse.Taste(KEY.ID.FIX_ARTIKEL, 1));
			Assert.True(kasse.Taste(KEY.ID.FIX_ARTIKEL, 0, "2"));
			Assert.Equal(new[] { "3 Kaffee 8,40", "1 Cola 3,20" }, kasse.Liste.Select(b => b.ToString()));
			Assert.Equal("Summe:\t11,60", kasse.Display);
		}

		[Fact]
		public void Artikel_per_Nummer_mit_Menge_und_Auswahl_bei_mehreren_Treffern()
		{
			// KeyIsZiff marks a digit-block key. "3*2" reads as quantity 3 of article 2, Cola: 3 ×
			// 3,20 = 9,60.
			Assert.True(kasse.Taste(KEY.ID.ARTIKEL, 41, "3*2", null, true));
			string strGefragt = null;
			// "S" fits Schnitzel and Suppe: the article choice answers 4
			Assert.True(kasse.Taste(KEY.ID.ARTIKEL, 41, "S", a => { strGefragt = a.strDlgResult; return Ok("4")(a); }, true));
			Assert.Equal("S", strGefragt);
			Assert.Equal(new[] { "3 Cola 9,60", "1 Suppe 4,50" }, kasse.Liste.Select(b => b.ToString()));
		}

		[Fact]
		public void Artikel_per_Barcode_und_Waagenetikett()
		{
			// Cola gets a barcode. Suppe and Kaffee get the flags set here for the weight and
			// price labels below.
			Globals.StammDaten.getStammPLU(2).Barcode = "9001234567890";
			Globals.StammDaten.getStammPLU(4).PL_STK3KOM = true;
			Globals.StammDaten.getStammPLU(1).PL_FPR = true;
			Assert.True(kasse.Taste(KEY.ID.ENTER, 32, "9001234567890", null, true));
			// weight label: 500 g Suppe at 4,50 per kg
			Assert.True(kasse.Taste(KEY.ID.ENTER, 32, Waagecode("200000400500"), null, true));
			// price label: Kaffee for 4,10
			Assert.True(kasse.Taste(KEY.ID.ENTER, 32, Waagecode("280000100410"), null, true));
			// The weight label books 0,500 × 4,50 = 2,25. The price label books Kaffee at the 4,10
			// it carries instead of 2,80.
			Assert.Equal(new[] { "1 Cola 3,20", "0,500 Suppe 2,25", "1 Kaffee 4,10" }, kasse.Liste.Select(b => b.ToString()));
			// This is the same price label, but its last digit differs from the computed check
			// digit that was accepted above. So the key fails and says so on the display.
			Assert.False(kasse.Taste(KEY.ID.ENTER, 32, "2800001004101", null, true));
			Assert.StartsWith("ungültiger Barcode", kasse.Display);
		}

		[Fact]
		public void Menge_und_freier_Preis()
		{
			Globals.StammDaten.getStammPLU(1).PL_FPR = true;
			// Kaffee has a free price, so "2*1,50" books 2 pieces at 1,50 = 3,00.
			Assert.True(kasse.Taste(KEY.ID.FIX_ARTIKEL, 0, "2*1,50"));
			// without a free price a decimal entry is a quantity
			Assert.True(kasse.Taste(KEY.ID.FIX_ARTIKEL, 1, "1,5"));
			// Cola has no free-price flag, so a quantity with a price is refused. The "1,5" before
			// it was taken as 1,500 × 3,20 = 4,80.
			Assert.False(kasse.Taste(KEY.ID.FIX_ARTIKEL, 1, "2*1,50"));
			Assert.Equal("FreiPreis gesperrt", kasse.Display);
			Assert.Equal(new[] { "2 Kaffee 3,00", "1,500 Cola 4,80" }, kasse.Liste.Select(b => b.ToString()));
		}

		[Fact]
		public void Spartenverkauf_und_nummerierter_Gutschein()
		{
			// department key Getränke with an amount
			Assert.True(kasse.Taste(KEY.ID.FIX_ARTIKEL, 10, "12"));
			// Key 10 is the Getränke department key. The typed 12 is taken as an amount, 1200 in
			// cents, and the line carries TSPA_RC.
			Bon spa = kasse.Liste.Single();
			Assert.True(spa.TSPA_RC);
			Assert.Equal(1200, spa.BetragGesamt);

			// Speisen sells numbered vouchers: the number is asked for, then written at payment
			StammSparte speisen = Globals.StammDaten.getStammSparte(1);
			speisen.SP_Nummern = true;
			speisen.SP_Export = true;
			// Key 3 books Suppe. With SP_Nummern the handler asks for a number, answered 4711, and
			// writes it into the line text with the price.
			Assert.True(kasse.Taste(KEY.ID.FIX_ARTIKEL, 3, "", Ok("4711")));
			Assert.Equal("Suppe <4711/4,50>", kasse.Liste[1].Text);
			// Paying writes one voucher file into the Gutschein folder below LfdPath, holding
			// price, number and article.
			Assert.True(kasse.Taste(KEY.ID.BAR, 22));
			string strGutschein = Directory.GetFiles(Path.Combine(Globals.LfdPath, "Gutschein")).Single();
			Assert.Contains(";4,50;4711;Suppe", File.ReadAllText(strGutschein));
		}

		[Fact]
		public void Beilage_und_Freitext_Storno_nimmt_die_Beilage_mit()
		{
			StammBeilage pommes = Globals.StammDaten.getStammBeilage(0, true);
			pommes.Display = "Pommes";
			pommes.Exist = true;
			// Slot 15 becomes an article key with mode ArtikelArt.BEILAGE and value 0, booking the
			// side dish Pommes just defined.
			NeueTaste(15, KEY.ID.FIX_ARTIKEL, 0, (int)ArtikelArt.BEILAGE);
			Globals.StammDaten.getStammPLU(3).PL_FREITXT = true;

			// Schnitzel has PL_FREITXT, so the handler asks for a text, and the answer replaces
			// the article name on the line.
			Assert.True(kasse.Taste(KEY.ID.FIX_ARTIKEL, 2, "", Ok("Schnitzel gut durch")));
			Assert.True(kasse.Taste(KEY.ID.FIX_ARTIKEL, 15));
			Assert.True(kasse.Taste(KEY.ID.FIX_ARTIKEL, 1));
			Assert.Equal(new[] { "1 Schnitzel gut durch 12,50", "1 Pommes 0,00", "1 Cola 3,20" }, kasse.Liste.Select(b => b.ToString()));
			Assert.True(kasse.Liste[1].TBEI_RC);

			// CLR on the article voids its side dish too and logs both
			kasse.SelIndex = 0;
			// With the Schnitzel selected, CLR removes it together with the Pommes line after it.
			// The storno log then has three lines, and the third names Pommes.
			Assert.True(kasse.Taste(KEY.ID.CLR, 30));
			Assert.Equal("1 Cola 3,20", kasse.Liste.Single().ToString());
			Assert.Equal("Summe:	3,20", kasse.Display);
			string[] prot = File.ReadAllLines(Directory.GetFiles(Globals.FinanzProt, "*_S.csv").Single());
			Assert.Equal(3, prot.Length);
			Assert.Contains("Pommes", prot[2]);
		}

		[Fact]
		public void Zwischensumme_zweimal_hintereinander_nur_einmal()
		{
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 1);
			// The second subtotal right after the first adds no line. The subtotal line holds the
			// two lines before it, 2,80 + 3,20 = 6,00, and the sum after the Schnitzel is 18,50.
			Assert.True(kasse.Taste(KEY.ID.ZWISCHEN, 4));
			Assert.True(kasse.Taste(KEY.ID.ZWISCHEN, 4));
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 2);
			Assert.Equal("BonZeile BonZeile ZwSumme BonZeile", string.Join(" ", kasse.Liste.Select(b => b.ZeileArt)));
			Assert.Equal(600, kasse.Liste[2].Umsatz);
			Assert.Equal("Summe:	18,50", kasse.Display);
		}

		[Fact]
		public void Preisebene_per_Taste_und_zurueck()
		{
			Globals.StammDaten.getStammPLU(1).nPreis2 = 250;
			// Key 33 switches to the price level the display calls 2, held as nPreisEbene 1.
			Assert.True(kasse.Taste(KEY.ID.PREIS, 33));
			Assert.Equal(1, kasse.nPreisEbene);
			// Cola has no second price: the level of the key is exclusive
			Assert.False(kasse.Taste(KEY.ID.FIX_ARTIKEL, 1));
			Assert.Equal("Preisebene 2 ungültig", kasse.Display);
			// the level holds for the next article, then the waiter's level is back
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
			Assert.Equal(new[] { "1 Kaffee 2,50", "1 Kaffee 2,80" }, kasse.Liste.Select(b => b.ToString()));
			// the same key twice switches the level off again
			kasse.Taste(KEY.ID.PREIS, 33);
			// The first press sets the level again, and the second clears it: level 0 and
			// PreisArt.normal.
			Assert.True(kasse.Taste(KEY.ID.PREIS, 33));
			Assert.Equal(0, kasse.nPreisEbene);
			Assert.Equal(PreisArt.normal, kasse.preisArt);
		}

		[Fact]
		public void Rabatt_auf_Bon_und_Zeile_zweiter_Druck_nimmt_ihn_weg()
		{
			// Slot 35 is a RABATT key with value 4 and mode 1; below, it works on the selected
			// line. Key 32 gives 10 % on the whole bill.
			NeueTaste(35, KEY.ID.RABATT, 4, 1);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 2);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 1);
			Assert.True(kasse.Taste(KEY.ID.RABATT, 32));
			// 10 % of 12,50 + 3,20 = 15,70 is 1,57, leaving 14,13. Pressing the same key again
			// removes the discount.
			Assert.Equal("10% Rabatt\t14,13", kasse.Display);
			Assert.True(kasse.Taste(KEY.ID.RABATT, 32));
			Assert.Equal("Summe:\t15,70", kasse.Display);

			// 5 % on the selected line (Cola), then off again
			kasse.SelIndex = 1;
			// 5 % of Cola's 320 is 16, so the line drops to 304 and the sum to 15,54; a second
			// press restores 320.
			Assert.True(kasse.Taste(KEY.ID.RABATT, 35));
			Assert.Equal(304, kasse.Liste[1].BetragGesamt);
			Assert.Equal("Summe:\t15,54", kasse.Display);
			Assert.True(kasse.Taste(KEY.ID.RABATT, 35));
			Assert.Equal(320, kasse.Liste[1].BetragGesamt);
		}

		[Fact]
		public void Bar_mit_Rueckgeld_wird_nummeriert_gebucht_gedruckt_und_gelistet()
		{
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 2);
			// The 20 typed before BAR is the amount given: 20,00 − 12,50 = 7,50 back. The
			// journal's Gegeben line holds 2000.
			Assert.True(kasse.Taste(KEY.ID.BAR, 22, "20"));
			Assert.Equal("BAR\t12,50", kasse.Display);
			Assert.Equal("Gegeben: 20,00", kasse.Display2L);
			Assert.Equal("Retour: 7,50", kasse.Display2R);
			Assert.Empty(kasse.Liste);

			List<Bon> journal = Journal();
			// A paid receipt writes its sale line, the given amount and an end line, all with
			// receipt number 1 on the fresh copy.
			Assert.Equal("BonZeile Gegeben BonEnde", string.Join(" ", journal.Select(b => b.ZeileArt)));
			Assert.True(journal.All(b => b.BelegNummer == 1));
			Assert.Equal(2000, journal[1].Umsatz);
			Assert.Contains("Schnitzel", Druckdatei("Schnitzel"));

			// the cash key (with its list flag) on an empty till shows the receipt list
			Globals.StammDaten.getStammTaste(22).BEREICH_LISTE = true;
			// With BEREICH_LISTE on the key and sysBonliste on, BAR on an empty till lists the
			// booked receipts instead of paying.
			Globals.StammDaten.sysBonliste = true;
			Assert.True(kasse.Taste(KEY.ID.BAR, 22));
			Assert.True(kasse.bBelegListe);
			Assert.Equal(1250, kasse.Liste.Single().BetragGesamt);
		}

		[Fact]
		public void Teilzahlung_laesst_den_Rest_offen()
		{
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 2);
			// Key 23 pays the typed 5 by card, leaving 7,50 open and nothing journaled. Key 22
			// then pays the rest in cash, and the whole receipt is booked with a KARTE line of
			// 500.
			Assert.True(kasse.Taste(KEY.ID.BAR, 23, "5"));
			Assert.Equal("Summe:\t7,50", kasse.Display);
			Assert.Empty(Journal());
			Assert.True(kasse.Taste(KEY.ID.BAR, 22));
			Bon ende = Belegenden().Single();
			Assert.Equal(1250, ende.Umsatz);
			Assert.Equal(new[] { "KARTE 500" }, Journal().FindAll(b => b.ZeileArt == Bon.Zeile.ZahlArt).Select(b => b.zahlArt + " " + b.Umsatz));
		}
	
		/// <summary>
		/// Answers the storno query with yes and clears the pending dialog, so Taste runs DoAktion
		/// once more.
		/// </summary>
		static bool Ja(KassaAktion a)
		{
			a.dlgArt = KassaAktion.DialogArt.none;
			a.StoResult = KassaAktion.StornoResult.StoYes;
			return true;
		}

		[Fact]
		public void Storno_des_offenen_Bons_erst_nach_Rueckfrage()
		{
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 2);
			// Refusing leaves DoAktion false with StornoYesNo pending and nothing journaled. With
			// Ja the whole bill is booked voided, with the end line at −1250.
			Assert.False(kasse.Taste(KEY.ID.STORNO, 31, "", a => false));
			Assert.Equal(KassaAktion.DialogArt.StornoYesNo, kasse.akt.dlgArt);
			Assert.Empty(Journal());
			Assert.True(kasse.Taste(KEY.ID.STORNO, 31, "", Ja));
			Assert.True(Journal().Where(b => b.IsArtikel || b.ZeileArt == Bon.Zeile.BonEnde).All(b => b.TSTOR_RC));
			Assert.Equal(-1250, Belegenden().Single().Umsatz);
		}

		[Fact]
		public void Storno_eines_gebuchten_Belegs_aus_der_Belegliste()
		{
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 2);
			kasse.Taste(KEY.ID.BAR, 22);
			Globals.StammDaten.getStammTaste(22).BEREICH_LISTE = true;
			Globals.StammDaten.sysBonliste = true;
			kasse.Taste(KEY.ID.BAR, 22);
			kasse.SelIndex = 0;
			// In the receipt list, STORNO on the selected receipt asks for the StornoBeleg dialog
			// and fills StoList.
			Assert.False(kasse.Taste(KEY.ID.STORNO, 31));
			Assert.Equal(KassaAktion.DialogArt.StornoBeleg, kasse.akt.dlgArt);

			// the receipt dialog hands its sale lines back to the till (MainForm.OnStorno_ausDlg)
			kasse.Liste = kasse.akt.StoList.FindAll(b => b.ZeileArt == Bon.Zeile.BonZeile);
			// Only the sale lines come back, and their receipt numbers are cleared so they book as
			// a new receipt, number 2. The flags make the list count as a valid open bill.
			kasse.Liste.ForEach(b => b.BelegNummer = 0);
			kasse.bBelegListe = false;
			kasse.bListeValid = true;
			Assert.True(kasse.Taste(KEY.ID.STORNO, 31, "", Ja));
			Assert.Equal(new long[] { 1250, -1250 }, Belegenden().Select(b => b.Umsatz));
			Assert.Equal(2, Belegenden()[1].BelegNummer);
		}

		[Fact]
		public void Karte_mit_Trinkgeld()
		{
			// Article 5 becomes Trinkgeld, and TipPLU of payment type 1 points at it. Paying 15,00
			// by card on 12,50 books 2,50 as tip, and the end line carries the full 1500.
			StammPLU tip = Globals.StammDaten.getStammPLU(4, true, false);
			tip.Display = "Trinkgeld";
			tip.Exist = true;
			Globals.StammDaten.getStammZahlArt(1).TipPLU = 5;
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 2);
			Assert.True(kasse.Taste(KEY.ID.BAR, 23, "15"));
			Assert.Equal("TIP: 2,50", kasse.Display2R);
			List<Bon> journal = Journal();
			Assert.Equal(250, journal.Single(b => b.Plu == 5).BetragGesamt);
			Assert.Equal(ZahlArt.KARTE, Belegenden().Single().zahlArt);
			Assert.Equal(1500, Belegenden().Single().Umsatz);
		}

		[Fact]
		public void Rechnung_und_Lieferschein()
		{
			int n = 2;
			foreach (ZahlArt za in new[] { ZahlArt.RECHNUNG, ZahlArt.LIEFERSCHEIN })
			{
				// Payment types 2 and 3 become RECHNUNG and LIEFERSCHEIN. Keys 36 and 37 select
				// them through mode n.
				StammZahlArt z = Globals.StammDaten.getStammZahlArt(n, true);
				z.zahlArt = za;
				z.Display = za == ZahlArt.RECHNUNG ? "Rechnung" : "Lieferschein";
				z.Exist = true;
				NeueTaste(34 + n, KEY.ID.BAR, 0, n);
				kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
				Assert.True(kasse.Taste(KEY.ID.BAR, 34 + n));
				n++;
			}
			Assert.Equal(new[] { Bon.BonArt.Rechnung, Bon.BonArt.Lieferschein }, Belegenden().Select(b => b.bonArt).ToArray());
			// Both receipts count in one numbering, 1 and 2, and a receipt copy is printed.
			Assert.Equal(new long[] { 1, 2 }, Belegenden().Select(b => b.BelegNummer));
			Assert.Contains("Belegkopie", Druckdatei("Belegkopie"));
		}

		[Fact]
		public void Gutschein_als_Zahlung()
		{
			StammZahlArt gut = Globals.StammDaten.getStammZahlArt(4, true);
			gut.zahlArt = ZahlArt.GUTSCHEIN;
			gut.Display = "Gutschein";
			gut.Exist = true;
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 2);
			// The typed text names voucher 12 worth 5,00, booked as a partial GUTSCHEIN payment of
			// 500. The remaining 7,50 is then paid in cash.
			Assert.True(kasse.Taste(KEY.ID.BAR, 22, "Gutschein<12/5,00>"));
			Assert.Equal("Summe:\t7,50", kasse.Display);
			Assert.True(kasse.Taste(KEY.ID.BAR, 22));
			Bon zahlung = Journal().First(b => b.ZeileArt == Bon.Zeile.ZahlArt);
			Assert.Equal(ZahlArt.GUTSCHEIN, zahlung.zahlArt);
			Assert.Equal(500, zahlung.Umsatz);
			string strGutschein = Directory.GetFiles(Path.Combine(Globals.LfdPath, "Gutschein")).Single();
			Assert.Contains(";5,00;", File.ReadAllLines(strGutschein)[1]);
		}

		[Fact]
		public void Haus_Bon_mit_eigener_Nummer()
		{
			NeueTaste(38, KEY.ID.HAUS);
			// Anna logs in first. The house receipt gets no BelegNummer but a ReNummer of its own,
			// 1.
			kasse.Taste(KEY.ID.BEDIENER, 40, "1111", null, true);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
			Assert.True(kasse.Taste(KEY.ID.HAUS, 38));
			Assert.Equal("HAUS\t2,80", kasse.Display);
			Bon ende = Belegenden().Single();
			Assert.True(ende.THAUS_RC);
			Assert.Equal(0, ende.BelegNummer);
			Assert.Equal(1, ende.ReNummer);
		}

		[Fact]
		public void Folgeartikel_ausserhalb_der_Stammdaten_bucht_nur_den_Artikel()
		{
			// Kaffee's follow-up article number lies beyond MAXPLU, so only Kaffee is booked and
			// the key still succeeds.
			Globals.StammDaten.getStammPLU(1).nPluNachfolge = Stamm.MAXPLU + 2;
			Assert.True(kasse.Taste(KEY.ID.FIX_ARTIKEL, 0));
			Assert.Equal("1 Kaffee 2,80", kasse.Liste.Single().ToString());
		}

		[Fact]
		public void Artikeltaste_mit_nur_Stern_fragt_nach_dem_Artikel()
		{
			// A lone "*" names no article, so the handler asks for the article choice (PluWahl)
			// and returns false.
			Assert.False(kasse.Taste(KEY.ID.ARTIKEL, 41, "*", null, true));
			Assert.Equal(KassaAktion.DialogArt.PluWahl, kasse.akt.dlgArt);
		}

		[Fact]
		public void Hausbons_ueber_Zahlart_mit_anderem_Belegkreis_bekommen_eigene_Nummern()
		{
			// Payment type 2 is cash with receipt circle 2 and the HAUS flag. Both house receipts,
			// by the HAUS key and by this type, end in circle 0 with ReNummer 1 and 2 from one
			// count.
			StammZahlArt bar2 = Globals.StammDaten.getStammZahlArt(2, true);
			bar2.zahlArt = ZahlArt.BAR;
			bar2.Display = "Bar 2";
			bar2.BelegKreis = 2;
			bar2.HAUS = true;
			bar2.Exist = true;
			bar2.Enable = true;
			NeueTaste(36, KEY.ID.BAR, 0, 2);
			NeueTaste(38, KEY.ID.HAUS);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
			Assert.True(kasse.Taste(KEY.ID.HAUS, 38));
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 1);
			Assert.True(kasse.Taste(KEY.ID.BAR, 36));
			List<Bon> enden = Belegenden();
			Assert.True(enden.All(b => b.THAUS_RC && b.BelegKreis == 0));
			Assert.Equal(new[] { 1, 2 }, enden.Select(b => b.ReNummer));
		}

		[Fact]
		public void Autonummer_Fehler_beim_Buchen_laesst_den_offenen_Bon_am_Bereich()
		{
			Globals.StammDaten.getStammZahlArt(0).AUTO_NUMMER = true;
			kasse.Taste(KEY.ID.BEDIENER, 40, "1111", null, true);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
			// the journal cannot be written: a folder stands where the file goes
			Directory.CreateDirectory(Globals.BonDaten.getFileName());
			// A folder stands at the journal's path, so writing fails. The bill stays on waiter
			// 1's bar in the open-bill store.
			Assert.False(kasse.Taste(KEY.ID.BAR, 22));
			Assert.StartsWith("Fehler beim Eintragen", kasse.akt.MsgBox);
			// Anna's bar (waiter 1) still holds the open bill
			Assert.Equal("1 Kaffee 2,80", Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, new Bereich { Kel = 1 }).Single().ToString());
		}

		[Fact]
		public void Tisch_mit_Platz_parken_und_aus_der_Liste_wieder_aufrufen()
		{
			// "12*3" on the area key opens table 12, seat 3. ABSCHLUSS parks the lines there as
			// open, each with PL_NURSCHL and seat 3.
			Assert.True(kasse.Taste(KEY.ID.BEREICH, 42, "12*3", null, true));
			Assert.Equal("Tisch 12/3", kasse.bereich.Name);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 1);
			Assert.True(kasse.Taste(KEY.ID.ABSCHLUSS, 24));
			Assert.Empty(kasse.Liste);
			List<Bon> offen = Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, new Bereich(BereichArt.Tisch, 12));
			Assert.Equal(2, offen.Count);
			Assert.True(offen.All(b => b.PL_NURSCHL && b.bereich.Platz == 3));

			// Fixed area key 12 opens Tisch 1 in the example.
			Assert.True(kasse.Taste(KEY.ID.FIX_BEREICH, 12));
			Assert.Equal("Tisch 1", kasse.bereich.Name);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 2);
			kasse.Taste(KEY.ID.ABSCHLUSS, 24);

			// the open-bill list, then a row of it opens its table (list click: SEL_BEREICH)
			Globals.StammDaten.getStammTaste(34).BEREICH_LISTE = true;
			// With BEREICH_LISTE the area key lists the open tables, one row each. Setting bereich
			// to a row and pressing SEL_BEREICH with -1 loads that table's bill.
			Assert.True(kasse.Taste(KEY.ID.BEREICH, 34));
			Assert.Equal(new[] { "Tisch 1", "Tisch 12" }, kasse.Liste.Select(b => b.bereich.Name.Split('/')[0]));
			Assert.True(kasse.Liste.All(b => b.TOFFEN_RC));
			kasse.bereich = new Bereich(kasse.Liste[1].bereich);
			Assert.True(kasse.Taste(KEY.ID.SEL_BEREICH, -1));
			Assert.Equal(new[] { "1 Kaffee 2,80", "1 Cola 3,20" }, kasse.Liste.Select(b => b.ToString()));
			// Paying clears table 12 only; Tisch 1 keeps its Schnitzel.
			Assert.True(kasse.Taste(KEY.ID.BAR, 22));
			Assert.Empty(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, new Bereich(BereichArt.Tisch, 12)));
			Assert.Single(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, new Bereich(BereichArt.Tisch, 1)));
		}

		[Fact]
		public void Split_zahlt_den_rechten_Teil_der_Rest_bleibt_am_Tisch()
		{
			NeueTaste(39, KEY.ID.SPLIT);
			kasse.Taste(KEY.ID.BEREICH, 42, "5", null, true);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0, "2");
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 1);
			kasse.Taste(KEY.ID.ABSCHLUSS, 24);
			kasse.Taste(KEY.ID.BEREICH, 42, "5", null, true);
			// SPLIT fills the list with Splitbon rows, an ALLES row first, with Stk1 and Stk2 as
			// the pieces on the left and right side. Moving the Cola right and paying books only
			// 320, and the 2 Kaffee stay on table 5.
			Assert.True(kasse.Taste(KEY.ID.SPLIT, 39));
			Assert.True(kasse.bSplit);
			Assert.Equal(new[] { "ALLES", "Kaffee", "Cola" }, kasse.Liste.Select(b => b.Text));
			// the Cola goes to the right side (MainForm split view)
			Splitbon cola = (Splitbon)kasse.Liste[2];
			cola.Stk1 = 0;
			cola.Stk2 = 1;
			Assert.True(kasse.Taste(KEY.ID.BAR, 22));
			Assert.Equal(320, Belegenden().Single().Umsatz);
			Assert.Equal("2 Kaffee 5,60", Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, new Bereich(BereichArt.Tisch, 5)).Single().ToString());
		}

		[Fact]
		public void Bediener_per_Nummer_Passwort_Festtaste_und_Pin()
		{
			// On key 40 a number picks that waiter, an empty entry logs out, and a password logs
			// its owner in.
			Assert.True(kasse.Taste(KEY.ID.BEDIENER, 40, "2", null, true));
			Assert.Equal(2, kasse.BedNum);
			Assert.True(kasse.Taste(KEY.ID.BEDIENER, 40, "", null, true));
			Assert.Equal(0, kasse.BedNum);
			// Anna's PIN is her password
			Assert.True(kasse.Taste(KEY.ID.BEDIENER, 40, "1111", null, true));
			Assert.Equal(1, kasse.BedNum);
			// her own fixed key logs her out; with the PIN flag the key wants the PIN typed first
			Assert.True(kasse.Taste(KEY.ID.FIX_BEDIENER, 20));
			Assert.Equal(0, kasse.BedNum);
			Globals.StammDaten.getStammKellner(0).KB_PIN = true;
			Assert.False(kasse.Taste(KEY.ID.FIX_BEDIENER, 20));
			Assert.Equal("Pin?", kasse.Display);
			Assert.True(kasse.Taste(KEY.ID.FIX_BEDIENER, 20, "1111"));
			Assert.Equal(1, kasse.BedNum);
			// her open bill waits on her bar until she is back
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
			// Logging out parks her open bill, and logging back in brings it back to the list.
			kasse.Taste(KEY.ID.FIX_BEDIENER, 20);
			Assert.Empty(kasse.Liste);
			kasse.Taste(KEY.ID.FIX_BEDIENER, 20, "1111");
			Assert.Equal("1 Kaffee 2,80", kasse.Liste.Single().ToString());
		}

		[Fact]
		public void Bediener_mit_Preisebene_tippt_seine_Nummer_erneut_und_behaelt_sie()
		{
			// Waiter 2 has price level 1, and typing the number again must not reset it, so Kaffee
			// books at 2,50.
			Globals.StammDaten.getStammKellner(2, false, true).PreisEbene = 1;
			Assert.True(kasse.Taste(KEY.ID.BEDIENER, 40, "2", null, true));
			Assert.True(kasse.Taste(KEY.ID.BEDIENER, 40, "2", null, true));
			Assert.Equal(1, kasse.nPreisEbene);
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
			Assert.Equal("1 Kaffee 2,50", kasse.Liste.Single().ToString());
		}

		[Fact]
		public void Variable_Bedienertaste_merkt_sich_den_Bediener()
		{
			NeueTaste(16, KEY.ID.VAR_BEDIENER);
			// VAR_BEDIENER with typed 2 logs waiter 2 in and stores 2 as the key's value in
			// kassa.prg. Without input, later presses log that waiter out and in again.
			Assert.True(kasse.Taste(KEY.ID.VAR_BEDIENER, 16, "2"));
			Assert.Equal(2, kasse.BedNum);
			Assert.Contains("16;True;VAR_BEDIENER;2;", File.ReadAllText(Path.Combine(dir, "kassa.prg")));
			// the key of the waiter logged in logs him out, the next press logs him in again
			Assert.True(kasse.Taste(KEY.ID.VAR_BEDIENER, 16));
			Assert.Equal(0, kasse.BedNum);
			Assert.True(kasse.Taste(KEY.ID.VAR_BEDIENER, 16));
			Assert.Equal(2, kasse.BedNum);
		}

		[Fact]
		public void Training_kennzeichnet_den_gebuchten_Beleg()
		{
			// Training mode marks every article and end line of the booked receipt with TRAIN_RC.
			// The next receipt, booked in normal mode, is not marked.
			kasse.bTraining = true;
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
			kasse.Taste(KEY.ID.BAR, 22);
			Assert.True(Journal().Where(b => b.IsArtikel || b.ZeileArt == Bon.Zeile.BonEnde).All(b => b.TRAIN_RC));
			kasse.bTraining = false;
			kasse.Taste(KEY.ID.FIX_ARTIKEL, 0);
			kasse.Taste(KEY.ID.BAR, 22);
			Assert.False(Belegenden()[1].TRAIN_RC);
		}

		[Fact]
		public void Nullbon_wird_signiert_gebucht_und_gedruckt()
		{
			NeueTaste(18, KEY.ID.NULLBON);
			// Without RKSV registration the null receipt is refused with a message.
			Assert.False(kasse.Taste(KEY.ID.NULLBON, 18));
			Assert.Contains("nicht registriert", kasse.akt.MsgBox);

			// RKSV on: register ID, AES key and the card of the signature card stand-in registered
			string strAES = Bon.AES_KEY;
			// The card uses a key file in the test folder, and a random register ID keeps runs
			// apart. Signature slot 0 is then registered with the serial the reader reports.
			SCard.SignaturKarte.KeyFile = Path.Combine(dir, "karte.key");
			SCard.SignaturKarte.Eingesteckt = true;
			Globals.StammDaten.KassenID = "K" + Guid.NewGuid().ToString("N").Substring(0, 8);
			new DatenKassaFO(Globals.StammDaten, null).RKSV_Mode = true;
			Bon.AES_KEY = Convert.ToBase64String(Enumerable.Range(1, 32).Select(i => (byte)i).ToArray());
			try
			{
				StammSignatur sig = (StammSignatur)Globals.StammDaten.getIStammElement(StammSignatur.strSection, 0, true);
				sig.strSerial = SignaturStatus.GetSignatur(CHECKSIG.vorhanden).reader.CardSerial;
				sig.Exist = true;
				Assert.True(kasse.Taste(KEY.ID.NULLBON, 18), kasse.akt.MsgBox);
				Bon nullbon = Journal().Single();
				Assert.Equal(Bon.BonArt.Null, nullbon.bonArt);
				Assert.Equal(1, nullbon.BelegNummer);
				Assert.NotEmpty(nullbon.Base64Signatur);
				Assert.Contains("Null-Beleg", Druckdatei("Null-Beleg"));
			}
			finally
			{
				// Bon.AES_KEY is static; restoring it keeps later tests on the key they expect.
				Bon.AES_KEY = strAES;
			}
		}

		[Fact]
		public void Lade_letzter_Beleg_und_Liste_drucken()
		{
			NeueTaste(17, KEY.ID.LADE);
			NeueTaste(19, KEY.ID.LAST_BELEG);
			NeueTaste(25, KEY.ID.DRUCK_LISTE);
			// LADE opens the drawer without booking; the opening is counted later in the printed
			// list.
			Assert.True(kasse.Taste(KEY.ID.LADE, 17));
			Assert.Equal("Lade öffnen", kasse.Display);

			kasse.Taste(KEY.ID.FIX_ARTIKEL, 3);
			kasse.Taste(KEY.ID.BAR, 22);
			// LAST_BELEG prints the last booked receipt again as a copy.
			Assert.True(kasse.Taste(KEY.ID.LAST_BELEG, 19));
			Assert.Contains("Belegkopie", Druckdatei("Belegkopie"));

			Globals.StammDaten.getStammTaste(22).BEREICH_LISTE = true;
			Globals.StammDaten.sysBonliste = true;
			kasse.Taste(KEY.ID.BAR, 22);
			// In the receipt list, DRUCK_LISTE prints it, counting the one drawer opening from
			// before.
			Assert.True(kasse.Taste(KEY.ID.DRUCK_LISTE, 25));
			Assert.Contains("Lade öffnen: 1", Druckdatei("Einzelbon Liste"));
		}

		[Fact]
		public void Lagereingang_wird_ohne_Preis_gebucht()
		{
			// Globals.nLager is static and is reset in finally, so other tests run with the value
			// 0.
			Globals.nLager = 2;
			try
			{
				Globals.StammDaten.LagerBelegAuto = true;
				Globals.StammDaten.getStammPLU(2).PL_LAGER_EIN = true;
				NeueTaste(26, KEY.ID.LAGER);
				// 24 Cola are typed as a quantity. LAGER books them as one LagEin line with 24
				// pieces, amount 0 and number 1.
				kasse.Taste(KEY.ID.FIX_ARTIKEL, 1, "24");
				Assert.True(kasse.Taste(KEY.ID.LAGER, 26));
				Bon lag = Journal().Single();
				Assert.Equal(Bon.Zeile.LagEin, lag.ZeileArt);
				Assert.Equal(24, lag.Stk);
				Assert.Equal(0, lag.BetragGesamt);
				Assert.Equal(1, lag.ReNummer);
			}
			finally
			{
				Globals.nLager = 0;
			}
		}
	}
}
