/*
 * Tests report summaries and closings. ReportsTests checks pure calculations on hand-made lines:
 * payment type sums, tax lines, and filters by storno, text, day and time across midnight.
 * ReportsKassaTests books three receipts into a copy of the example client. It then drives
 * panelAbr inside a form by clicking its named controls, answers modal dialogs with WinForms
 * timers, and reads the panel list, the sum label, the journal month file and the printer files.
 * Day, month, operator and X closings also run through TagMonatAbre.Abrechnen, the ABR key and the
 * automatic closing thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Kassa.Tests
{
	public class ReportsTests
	{
		/// <summary>
		/// A payment line of receipt type Bar with the given payment type, text and amount in
		/// cents.
		/// </summary>
		static Bon Zeile(ZahlArt za, string text, long betrag)
		{
			return new Bon(Bon.BonArt.Bar, Bon.Zeile.ZahlArt, text, betrag) { zahlArt = za };
		}

		[Fact]
		public void Zahlarten_werden_je_Art_summiert_Gutscheine_einzeln()
		{
			BonListe liste = new BonListe();
			liste.Add(Zeile(ZahlArt.BAR, "Bar", 1000));
			liste.Add(Zeile(ZahlArt.KARTE, "Karte", 500));
			liste.Add(Zeile(ZahlArt.KARTE, "Karte", 250));
			// The card lines of 500, 250 and 0 add up to 750, and the zero line changes nothing.
			liste.Add(Zeile(ZahlArt.KARTE, "Karte", 0));
			liste.Add(Zeile(ZahlArt.GUTSCHEIN, "Gutschein <12/10,00>", 1000));
			liste.Add(Zeile(ZahlArt.GUTSCHEIN, "Gutschein <13/5,00>", 500));

			AbrSparte.prepareDruckZahlarten(liste, true, out SteuerItemList ste, out ZahlArtItemList za, out ZahlArtItemList gut);

			// The expected order BAR, KARTE, GUTSCHEIN is the order in which the lines were added.
			Assert.Equal(new[] { ZahlArt.BAR, ZahlArt.KARTE, ZahlArt.GUTSCHEIN }, za.Select(z => z.zahlArt).ToArray());
			Assert.Equal(750, za.Single(z => z.zahlArt == ZahlArt.KARTE).Betrag);
			// za merges both vouchers into one Gutschein entry of 1000 + 500 = 1500, while gut
			// keeps the two vouchers separately.
			Assert.Equal("Gutschein", za.Single(z => z.zahlArt == ZahlArt.GUTSCHEIN).Text);
			Assert.Equal(1500, za.Single(z => z.zahlArt == ZahlArt.GUTSCHEIN).Betrag);
			Assert.Equal(2, gut.Count);
			// There are no tax lines in the input, so ste stays empty.
			Assert.Empty(ste);
		}

		[Fact]
		public void Steuerzeilen_je_Satz_und_Zahlart()
		{
			BonListe liste = new BonListe();
			liste.Add(new Bon(Bon.BonArt.Bar, Bon.Zeile.SpaSteuer, "", 1200) { MWST = 2000, mwstTyp = MwstTyp.Normal });
			liste.Add(new Bon(Bon.BonArt.Bar, Bon.Zeile.SpaSteuer, "", 1200) { MWST = 2000, mwstTyp = MwstTyp.Normal });
			// At 10% of 1100 gross, this line's net is 1000.
			liste.Add(new Bon(Bon.BonArt.Bar, Bon.Zeile.SpaSteuer, "", 1100) { MWST = 1000, mwstTyp = MwstTyp.Normal, barTyp = BarTyp.UNBAR });

			AbrSparte.prepareDruckZahlarten(liste, false, out SteuerItemList ste, out ZahlArtItemList za, out ZahlArtItemList gut);

			Assert.Equal(2, ste.Count);
			SteuerItem bar = ste.Single(s => s.barTyp == BarTyp.BAR);
			// The two BAR lines at 20% give 1200 + 1200 = 2400 gross and 2400 / 1.2 = 2000 net.
			// Lines without barTyp are counted as BAR here.
			Assert.Equal(2400, bar.Brutto);
			Assert.Equal(2000, bar.Netto);
			Assert.Equal(1000, ste.Single(s => s.barTyp == BarTyp.UNBAR).Netto);
		}

		[Fact]
		public void Filter_Belegart_und_Text()
		{
			AbrFilter f = new AbrFilter();
			Bon verkauf = new Bon(Bon.BonArt.Bar, Bon.Zeile.BonEnde, "Schnitzel groß", 1000) { zahlArt = ZahlArt.BAR };
			// Copies of verkauf that differ only by the storno flag or by payment type.
			Bon storno = new Bon(verkauf) { TSTOR_RC = true };
			Bon karte = new Bon(verkauf) { zahlArt = ZahlArt.KARTE };
			// A new filter filters nothing and lets storno lines through.
			Assert.False(f.IsFilter());
			Assert.True(f.IsBon(storno));

			// Turning bStorno off activates the filter and drops only storno lines.
			f.bStorno = false;
			Assert.True(f.IsFilter());
			Assert.True(f.IsBon(verkauf));
			Assert.False(f.IsBon(storno));

			f.Init();
			// The wildcard ignores case, so schnitzel* matches Schnitzel groß. pommes has no star
			// and does not match.
			f.strWildcard = "schnitzel*";
			Assert.True(f.IsBon(karte));
			f.strWildcard = "pommes";
			Assert.False(f.IsBon(karte));
		}

		[Fact]
		public void Filter_Tage_und_Zeit_ueber_Mitternacht()
		{
			AbrFilter f = new AbrFilter();
			Bon spaet = new Bon() { Year = 2024, Month = 3, Day = 5, BelegDatumUhrzeit = new DateTime(2024, 3, 5, 23, 30, 0) };
			Bon mittag = new Bon() { Year = 2024, Month = 3, Day = 6, BelegDatumUhrzeit = new DateTime(2024, 3, 6, 12, 0, 0) };

			f.abrMode = TagMonatAbre.ABR.Tag;
			// The late-evening receipt belongs to the chosen day, and the next day's noon receipt
			// does not.
			f.DateSet(2024, 3, 5);
			Assert.True(f.IsTag(spaet));
			Assert.False(f.IsTag(mittag));

			f.DateClr();
			// A ZeitVon after ZeitBis makes a window across midnight: 23:30 is inside and 12:00 is
			// not. Only the time of day counts, since these values carry a different date than the
			// receipts.
			f.ZeitVon = new DateTime(2024, 1, 1, 22, 0, 0);
			f.ZeitBis = new DateTime(2024, 1, 1, 2, 0, 0);
			Assert.True(f.IsTag(spaet));
			Assert.False(f.IsTag(mittag));
			Assert.Equal("Filter Zeit: 22:00 - 02:00", f.getFilterText(AbrFilter.FilterText.Zeit));
		}
	}

	/// <summary>
	/// Reports and closings on a copy of the example client data/kassa.prg with three paid
	/// receipts: Anna (1) 2 Kaffee + 1 Cola cash 8,80, Bernd (2) Schnitzel + Suppe card 17,00,
	/// Anna 1 Cola card 3,20; department Getränke 12,00, Speisen 17,00.
	/// </summary>
	[Collection("Globals")]
	public class ReportsKassaTests : IDisposable
	{
		/// <summary>
		/// Own copy folder per test instance.
		/// </summary>
		readonly string dir = Beispiel.Kopie("abr");

		public ReportsKassaTests()
		{
			Beispiel.Mandant(dir);
			Globals.AbrMachineName = "";
			Globals.LoadStamm(Path.Combine(dir, "kassa.prg"), false);
			Globals.bonDruck = new BonDruck();
			// The tests rely on these totals: 2900 overall, 880 cash, and 1700 + 320 = 2020 by
			// card.
			Buche(1, ZahlArt.BAR, Zeile(1, 2, 280, 0, "Kaffee"), Zeile(2, 1, 320, 0, "Cola"));
			Buche(2, ZahlArt.KARTE, Zeile(3, 1, 1250, 1, "Schnitzel"), Zeile(4, 1, 450, 1, "Suppe"));
			Buche(1, ZahlArt.KARTE, Zeile(2, 1, 320, 0, "Cola"));
		}

		public void Dispose()
		{
			// The automatic closing thread is stopped as well, because one test starts it.
			Globals.AutoAbr.RequestStop();
			Globals.bonDruck.RequestStop();
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		/// <summary>
		/// Department 0 lines get MWST 2000 with the normal type, and any other department gets
		/// 1000 with Erm1.
		/// </summary>
		static Bon Zeile(int plu, int stk, int preis, int sparte, string text)
		{
			return new Bon(plu, stk, false, preis, sparte == 0 ? MwstTyp.Normal : MwstTyp.Erm1, text)
			{ bonArt = Bon.BonArt.Bar, ZeileArt = Bon.Zeile.BonZeile, TPLU_RC = true, Sparte = sparte, MWST = sparte == 0 ? 2000 : 1000, PL_BON = true };
		}

		/// <summary>
		/// Books the lines for operator bed with a closing line of the given payment type, labelled
		/// Bar or Karte, and asserts that the booking succeeded.
		/// </summary>
		static void Buche(int bed, ZahlArt za, params Bon[] zeilen)
		{
			BonListe l = new BonListe();
			foreach (Bon b in zeilen)
			{
				b.Bediener = bed;
				l.Add(b);
			}
			l.AddEndbon(bed, -1, za, za == ZahlArt.BAR ? "Bar" : "Karte");
			Assert.True(Globals.BonDaten.AddListe(l, FileBon.BonArt.Beleg).success);
		}

		/// <summary>
		/// Path of the current month's journal file, derived from the day-end settings and the
		/// current time.
		/// </summary>
		string Monat { get { return Globals.BonDaten.MonatFileName(Globals.StammDaten.TagEnde, Globals.StammDaten.TagEnde24h, DateTime.Now); } }

		/// <summary>
		/// The printer file of the example printer (its "bon" folder or the print protocol) once it
		/// holds the text; "" when it does not after nWarte tenths of a second.
		/// </summary>
		string Druckdatei(string strText, int nWarte = 150)
		{
			// Polls every 100 ms, up to nWarte times, over all *BonDruck_01.txt files below the
			// copy. A hit returns the file path, a newline and the content.
			for (int i = 0; i < nWarte; i++)
			{
				foreach (string strDatei in Directory.GetFiles(dir, "*BonDruck_01.txt", SearchOption.AllDirectories))
				{
					string s = File.ReadAllText(strDatei);
					if (s.Contains(strText))
						return strDatei + "\n" + s;
				}
				Thread.Sleep(100);
			}
			return "";
		}

		static T Ctl<T>(Control c, string name) where T : Control
		{
			// Searches nested controls as well and takes the first match. A missing name throws.
			return (T)c.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Runs a click while every modal window that opens (message boxes) is answered with OK.
		/// </summary>
		static void MitOK(Action a)
		{
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer() { Interval = 200 };
			// The timer also ticks inside each dialog's modal loop, and setting DialogResult OK
			// closes that dialog.
			t.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.DialogResult = DialogResult.OK);
			t.Start();
			try { a(); }
			finally { t.Stop(); t.Dispose(); }
		}

		static void Panel(Action<panelAbr> a)
		{
			using (Form f = new Form() { Size = new System.Drawing.Size(1024, 768) })
			{
				panelAbr p = new panelAbr(true) { Visible = false, Dock = DockStyle.Fill };
				f.Controls.Add(p);
				f.Show();
				p.Visible = true;
				// DoEvents handles the queued messages before the action starts clicking.
				Application.DoEvents();
				a(p);
			}
		}

		static string Summe(panelAbr p) { return Ctl<Label>(p, "Abr_lbListSummeBetrag").Text; }

		[Fact]
		public void Panel_Ansichten_mit_Summen_je_Sparte_Bediener_und_Zahlart()
		{
			Panel(p =>
			{
				ListBox lst = Ctl<ListBox>(p, "Abr_lstAnzeige");
				// The start view lists three receipts: 8,80 + 17,00 + 3,20 = 29,00.
				Assert.Equal(3, lst.Items.OfType<Bon>().Count());
				Assert.Equal("29,00", Summe(p));

				Ctl<Button>(p, "Abr_butSparte").PerformClick();
				Assert.Equal("29,00", Summe(p));
				// Department 0 holds Kaffee 560 plus two Colas 640, which is 1200. Department 1
				// holds Schnitzel 1250 plus Suppe 450, which is 1700.
				Assert.Equal(1200, lst.Items.OfType<Bon>().Single(b => b.ZeileArt == Bon.Zeile.SpaZeile && b.Sparte == 0).BetragGesamt);
				Assert.Equal(1700, lst.Items.OfType<Bon>().Single(b => b.ZeileArt == Bon.Zeile.SpaZeile && b.Sparte == 1).BetragGesamt);
				Assert.Equal(880, lst.Items.OfType<ZahlArtItem>().Single(z => z.zahlArt == ZahlArt.BAR).Betrag);
				Assert.Equal(2020, lst.Items.OfType<ZahlArtItem>().Single(z => z.zahlArt == ZahlArt.KARTE).Betrag);

				Ctl<Button>(p, "Abr_butKelListe").PerformClick();
				BedienerItem anna = lst.Items.OfType<BedienerItem>().Single(b => b.nBediener == 1);
				// Anna has 880 in cash and 320 by card.
				Assert.Equal(880, anna.BarUmsatz);
				Assert.Equal(320, anna.UnBarUmsatz);
				Assert.Equal(1700, lst.Items.OfType<BedienerItem>().Single(b => b.nBediener == 2).UnBarUmsatz);
				Assert.Equal("29,00", Summe(p));

				Ctl<Button>(p, "Abr_butDetail").PerformClick();
				// PLU 2, the Cola, appears twice at 320, which is 640.
				Assert.Equal(640, lst.Items.OfType<DetailItem>().Single(d => d.PluNummer == 2).Betrag(false));
				Assert.Equal("29,00", Summe(p));

				Ctl<Button>(p, "Abr_butPrint").PerformClick();
				// Printing writes the report to the printer file, which is polled for.
				Assert.Contains("Schnitzel", Druckdatei("Schnitzel"));
			});
		}

		[Fact]
		public void Filter_Bediener_und_Zahlart_Bar_aus_dem_Filterfenster()
		{
			Panel(p =>
			{
				Ctl<Button>(p, "Abr_butKelListe").PerformClick();
				Ctl<Button>(p, "Abr_butFilter").PerformClick();
				Assert.True(Ctl<Panel>(p, "panelFilter").Visible);
				// Index 2 of the operator combo picks Bernd, whose only receipt is 17,00.
				Ctl<ComboBox>(p, "Abr_cbKelFilter").SelectedIndex = 2;
				Ctl<Button>(p, "Filt_butFilter").PerformClick();
				Assert.Equal("17,00", Summe(p));
				// An active filter colors the filter button LightCoral and hides the filter panel.
				Assert.Equal(System.Drawing.Color.LightCoral, Ctl<Button>(p, "Abr_butFilter").BackColor);
				Assert.False(Ctl<Panel>(p, "panelFilter").Visible);

				Ctl<Button>(p, "Abr_butFilter").PerformClick();
				// Removing the filter brings back the full 29,00.
				Ctl<Button>(p, "Filt_butKeinFilter").PerformClick();
				Assert.Equal("29,00", Summe(p));

				// the PLU field follows the article chosen in the combo ("    3 Schnitzel")
				Ctl<ComboBox>(p, "Abr_cbPLUFilter").SelectedIndex = 3;
				Assert.Equal("3", Ctl<TextBox>(p, "Abr_edPLUFilter").Text);
				Ctl<ComboBox>(p, "Abr_cbPLUFilter").SelectedIndex = 0;

				// payment type BAR is the combo's entry 1 (ZahlArt 0), not "all"
				Ctl<ComboBox>(p, "Abr_cbTypBar").SelectedIndex = 1;
				Ctl<Button>(p, "Abr_butEinzelBons").PerformClick();
				// Only the 8,80 cash receipt remains under payment type BAR.
				Assert.Equal("8,80", Summe(p));
			});
		}

		[Fact]
		public void Belegliste_mit_Sparten_oder_Artikelfilter_nimmt_die_Belege_mit_passender_Zeile()
		{
			AbrFilter f = new AbrFilter() { strMonate = new[] { Monat }, Sparte = 1 };
			// Department 1 keeps just the receipt with Schnitzel and Suppe.
			Assert.Single(FileBon.getBonlist(f));
			f.Sparte = -1;
			f.nPLU = 2;
			// PLU 2 keeps both receipts that contain Cola.
			Assert.Equal(2, FileBon.getBonlist(f).Count);
		}

		[Fact]
		public void Tagesabschluss_im_Panel_landet_im_Journal_und_in_der_Druckdatei()
		{
			Panel(p =>
			{
				MitOK(() => Ctl<Button>(p, "Abr_butTagAbschluss").PerformClick());
				Bon abr = FileBon.LastBon(Monat, FileBon.LastFilter.AbrTag);
				Assert.NotNull(abr);
				// The day closing is stored with operator 0.
				Assert.Equal(0, abr.Bediener);
				string druck = Druckdatei("Tagesabschluss");
				Assert.Contains("Tagesabschluss", druck);
				// the example client's day closing prints its receipt numbers (Abr_BonNum)
				Assert.Contains("Beleg-Nr:", druck);

				Ctl<RadioButton>(p, "Abr_labelSort_rbAbreTag").Checked = true;
				Ctl<Button>(p, "Abr_butEinzelBons").PerformClick();
				Bon zeile = Ctl<ListBox>(p, "Abr_lstAnzeige").Items.OfType<Bon>().Single();
				Assert.True(zeile.bonArtTag);
				// Sorted by day closings, the list shows a single closing line of 2900, which
				// covers all three receipts.
				Assert.Equal(2900, zeile.BetragGesamt);
			});
		}

		[Fact]
		public void Zeitraum_mit_zwei_Monaten()
		{
			DateTime vorMonat = DateTime.Now.AddMonths(-1);
			// Copies this month's journal under last month's file name, so two months hold the
			// same three receipts. That makes six receipts and 58,00.
			File.Copy(Monat, Path.Combine(Globals.LfdPath, string.Format("{0:yyyy_MM_}{1}", vorMonat, Globals.BonDaten.FileNameEnd)));
			Panel(p =>
			{
				System.Windows.Forms.Timer t = new System.Windows.Forms.Timer() { Interval = 300 };
				t.Tick += (s, e) => Application.OpenForms.OfType<dlgMonatWahl>().ToList().ForEach(f =>
				{
					// The timer stops itself first so that the dialog is handled only once. OK is
					// posted with BeginInvoke so that the click runs after the tick returns.
					t.Stop();
					ListBox lst = Ctl<ListBox>(f, "lstMonate");
					lst.SetSelected(0, true);
					lst.SetSelected(1, true);
					f.BeginInvoke((Action)(() => Ctl<Button>(f, "butOK").PerformClick()));
				});
				t.Start();
				Ctl<Button>(p, "Abr_butZeitraum").PerformClick();
				t.Stop();

				Assert.Equal(6, Ctl<ListBox>(p, "Abr_lstAnzeige").Items.OfType<Bon>().Count());
				Assert.Equal("58,00", Summe(p));
				// The header names a month range, with a month name and a year on each side.
				Assert.Matches(@"Einzelbons: +\S+ \d{4} - \S+ \d{4}$", Ctl<Label>(p, "Abr_lbListHeader").Text);
			});
		}

		[Fact]
		public void Bon_zeigen_und_Storno_gibt_den_Beleg_an_die_Kasse()
		{
			Panel(p =>
			{
				BonListe storno = null;
				string strBon = "";
				// Storno hands the receipt on through StornoBelegHandler, and the test captures
				// it.
				p.StornoBelegHandler += (s, arg) => storno = arg.bonListe;
				ListBox lst = Ctl<ListBox>(p, "Abr_lstAnzeige");
				// Selects Bernd's 17,00 receipt.
				lst.SelectedIndex = lst.Items.Cast<object>().ToList().FindIndex(o => o is Bon b && b.BetragGesamt == 1700);
				bool bGeklickt = false;
				System.Windows.Forms.Timer t = new System.Windows.Forms.Timer() { Interval = 300 };
				t.Tick += (s, e) =>
				{
					// Modal windows other than dlgEinzelBon, such as the storno question, are
					// answered with OK.
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
					{
						if (f is dlgEinzelBon)
						{
							// bGeklickt keeps later ticks from clicking Storno again while the
							// dialog is still open.
							if (bGeklickt) continue;
							bGeklickt = true;
							strBon = Ctl<TextBox>(f, "edBon").Text;
							// posted, so that this tick ends before the question opens
							f.BeginInvoke((Action)(() => Ctl<Button>(f, "butStorno").PerformClick()));
						}
						else
							f.DialogResult = DialogResult.OK;
					}
				};
				t.Start();
				Ctl<Button>(p, "Abr_butShowBon").PerformClick();
				t.Stop();

				Assert.Contains("Schnitzel", strBon);
				Assert.NotNull(storno);
				// Only article lines are compared, in booked order.
				Assert.Equal(new[] { "Schnitzel", "Suppe" }, storno.Bons.Where(b => b.IsArtikel).Select(b => b.Text).ToArray());
			});
		}

		[Fact]
		public void Tagesabschluss_per_Taste_zaehlt_ab_dem_letzten_Abschluss()
		{
			StammSystem sys = Globals.StammDaten.getStammSystem(StammSystem.Key.TagAbschluss, false);
			// The first closing covers the three receipts, 2900. The second covers only the new
			// 280 receipt, because it counts from the last closing.
			Assert.True(TagMonatAbre.Abrechnen(TagMonatAbre.ABR.Tag, new AbrParam(sys, true) { nKellner = -2, bAbrDru = false }));
			Buche(1, ZahlArt.BAR, Zeile(1, 1, 280, 0, "Kaffee"));
			Assert.True(TagMonatAbre.Abrechnen(TagMonatAbre.ABR.Tag, new AbrParam(sys, true) { nKellner = -2, bAbrDru = false }));

			AbrFilter f = new AbrFilter() { strMonate = new[] { Monat }, abrTyp = AbrTyp.BONLIST };
			Bon[] abr = FileBon.getBonlist(f).Where(b => b.bonArtTag).ToArray();
			Assert.Equal(new long[] { 2900, 280 }, abr.Select(b => b.BetragGesamt).ToArray());
			// The info lines are joined with spaces for the comparison.
			Assert.Equal("Abrechnung durch Bediener: 2 - Bernd", abr[1].Info.Replace("\n", " "));
			// With bAbrDru false nothing is printed, so 20 polls of 100 ms find no file.
			Assert.Equal("", Druckdatei("Tagesabschluss", 20));
		}

		[Fact]
		public void Monatsabschluss_nimmt_den_ganzen_Monat_auch_nach_einem_Tagesabschluss()
		{
			Assert.True(TagMonatAbre.Abrechnen(TagMonatAbre.ABR.Tag, new AbrParam(false)));
			Buche(2, ZahlArt.BAR, Zeile(4, 2, 450, 1, "Suppe"));
			// A month closing after a day closing still takes the whole month: 2900 + 2 × 450 =
			// 3800.
			Assert.True(TagMonatAbre.Abrechnen(TagMonatAbre.ABR.Monat, new AbrParam(false)));

			Bon mon = FileBon.getBonlist(new AbrFilter() { strMonate = new[] { Monat } }).Single(b => b.bonArtMon);
			Assert.Equal(3800, mon.BetragGesamt);
		}

		[Fact]
		public void X_Bericht_Tag_Detail_wird_gedruckt()
		{
			// TagDet prints its report but writes no day-closing entry, so LastBon finds none.
			Assert.True(TagMonatAbre.Abrechnen(TagMonatAbre.ABR.TagDet, new AbrParam(true)));
			string s = Druckdatei("Tag - Detail");
			Assert.Contains("Schnitzel", s);
			Assert.Null(FileBon.LastBon(Monat, FileBon.LastFilter.AbrTag));
		}

		[Fact]
		public void AutoAbr_schliesst_den_Vortag_selbst()
		{
			// the receipts are moved to yesterday in the journal
			string strMonat = Monat;
			string[] zeilen = File.ReadAllLines(strMonat);
			// Each journal line is one receipt in JSON. Moving the time stamp and Year, Month and
			// Day back by one day makes the receipts belong to yesterday.
			File.WriteAllLines(strMonat, zeilen.Select(z =>
			{
				Bon b = new Bon();
				b.fromJSON(z);
				b.BelegDatumUhrzeit = b.BelegDatumUhrzeit.AddDays(-1);
				b.Year = b.BelegDatumUhrzeit.Year;
				b.Month = b.BelegDatumUhrzeit.Month;
				b.Day = b.BelegDatumUhrzeit.Day;
				return b.toJSON();
			}));
			// Abr_Auto switches on the automatic day closing that the thread acts on.
			Globals.StammDaten.getStammSystem(StammSystem.Key.TagAbschluss, false).Abr_Auto = true;

			Globals.AutoAbr.StartThread(false, Globals.StammDaten, Globals.KassaLog.ErrorFormat);
			Bon abr = null;
			// Polls for up to 10 seconds for the closing entry, then stops the thread before
			// asserting.
			for (int i = 0; i < 100 && abr == null; i++)
			{
				Thread.Sleep(100);
				abr = FileBon.LastBon(strMonat, FileBon.LastFilter.AbrTag);
			}
			Globals.AutoAbr.RequestStop();

			Assert.NotNull(abr);
			// The automatic closing covers all three receipts, 2900.
			Assert.Equal(2900, FileBon.getBonlist(new AbrFilter() { strMonate = new[] { strMonat } }).Single(b => b.bonArtTag).BetragGesamt);
		}

		[Fact]
		public void Lager_im_Verbrauchsmodus_zeigt_die_verkauften_Mengen()
		{
			Panel(p =>
			{
				Ctl<Button>(p, "Abr_butLager").PerformClick();
				// Consumption mode lists the sold quantity per PLU: Kaffee 2, Cola 2, Schnitzel 1,
				// Suppe 1.
				Assert.Equal(new[] { "1:2", "2:2", "3:1", "4:1" }, Ctl<ListBox>(p, "Abr_lstAnzeige").Items.OfType<DetailItem>()
					.Where(d => d.typ == DetailItem.Typ.Zeile).Select(d => d.PluNummer + ":" + d.Stk).ToArray());
			});

			// With the full stock (quantity mode) a change of the receipt type keeps the stock list.
			Globals.nLager = 2;
			try
			{
				Panel(p =>
				{
					Ctl<Button>(p, "Abr_butLager").PerformClick();
					CheckBox haus = Ctl<CheckBox>(p, "Abr_rbTypHaus");
					// Toggling the receipt-type box must keep the four LagerItem rows.
					haus.Checked = !haus.Checked;
					Assert.Equal(4, Ctl<ListBox>(p, "Abr_lstAnzeige").Items.OfType<LagerItem>().Count());
				});
			}
			finally
			{
				Globals.nLager = 0;
			}
		}

		[Fact]
		public void Bedienerabschluss_laesst_die_Einstellungen_des_Tagesabschlusses()
		{
			Beispiel.Hauptfenster(form =>
			{
				Globals.StammDaten.getStammKellner(0).AbrMode = StammBediener.ABR.alle;
				StammTaste anna = Globals.StammDaten.getStammTaste(20, false, false);
				Assert.True(form.FunktionsTaste(anna.KeyID, anna.Value, anna.Mode, anna));
				// Snapshot of the day-closing settings, compared after the operator closing.
				string strTag = Globals.StammDaten.getStammSystem(StammSystem.Key.TagAbschluss, false).toCSV();

				Assert.True(form.FunktionsTaste(KEY.ID.ABR, 0, (int)TagMonatAbre.ABR.Kel, null));
				// The operator closing sums Anna's receipts: 880 + 320 = 1200.
				Assert.Equal(1200, FileBon.getBonlist(new AbrFilter() { strMonate = new[] { Monat } }).Single(b => b.bonArtAbr).BetragGesamt);
				// The operator closing leaves the day-closing record unchanged.
				Assert.Equal(strTag, Globals.StammDaten.getStammSystem(StammSystem.Key.TagAbschluss, false).toCSV());
			});
		}

		[Fact]
		public void Export_der_Sparten_als_XML_und_DEP_Export()
		{
			Panel(p =>
			{
				Ctl<Button>(p, "Abr_butSparte").PerformClick();
				MitOK(() => Ctl<Button>(p, "Abr_butXML").PerformClick());
				// The department XML lands in the import/export folder as the single *_Sparte.xml.
				string strXml = Directory.GetFiles(Globals.StammDaten.ImportExportPfadLang, "*_Sparte.xml").Single();
				Assert.Contains("<spartenabrechnung>", File.ReadAllText(strXml));
				Assert.Contains("Speisen", File.ReadAllText(strXml));

				MitOK(() =>
				{
					Ctl<Button>(p, "Abr_butExport").PerformClick();
					// The export disables its button while it runs. The loop waits up to 10
					// seconds, pumping messages so that the button can be re-enabled and MitOK's
					// timer can answer boxes.
					for (int i = 0; i < 100 && !Ctl<Button>(p, "Abr_butExport").Enabled; i++)
					{
						Thread.Sleep(100);
						Application.DoEvents();
					}
				});
				// One DEP file for the month, whose name starts at the first day of the month.
				Assert.Single(Directory.GetFiles(Path.Combine(dir, "Finanz", "DEP"), string.Format("*_DEP_{0:yyyyMM}01-*.json", DateTime.Now)));
			});
		}
	}
}
