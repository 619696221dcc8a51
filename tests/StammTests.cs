/*
 * Tests FileStamm loading, saving, CSV import and per-machine layouts, each test on a fresh copy
 * of the example client. It also checks price levels, time schedules and the conversion of SESAM
 * article records without any file. Each test that saves reads the file back through a new
 * FileStamm, so only what reached the file counts. Globals.MachineNameTaste is shared state; it is
 * cleared on construction and disposal so the "PC1" set by the layout test does not leak into
 * other tests.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// Master data (FileStamm) with a copy of the example client data/kassa.prg in a temporary
	/// folder.
	/// </summary>
	public class StammTests : IDisposable
	{
		readonly string dir = Beispiel.Kopie("stammtest");
		readonly string prg;

		public StammTests()
		{
			prg = Path.Combine(dir, "kassa.prg");
			Globals.MachineNameTaste = "";
		}

		public void Dispose()
		{
			Globals.MachineNameTaste = "";
			try { Directory.Delete(dir, true); } catch { }
		}

		/// <summary>
		/// Loads StammSystem's local section before the general load. A new instance on each call
		/// means a reload reflects only what was saved to the file.
		/// </summary>
		FileStamm Laden()
		{
			FileStamm st = new FileStamm() { FileName = prg };
			st.Init();
			st.Load(StammSystem.strSectionLocal);
			st.Load("");
			return st;
		}

		[Fact]
		public void Beispiel_laden_aendern_speichern_und_wieder_laden()
		{
			FileStamm st = Laden();
			StammPLU plu = st.getStammPLU(3);
			Assert.Equal("Schnitzel", plu.Display);
			Assert.Equal(1250, plu.getPreis(0));
			Assert.Equal("Speisen", st.getStammSparte(plu.nSparte).Display);
			// The example holds seven existing articles; the import test expects eight after its
			// new row.
			Assert.Equal(7, st.getIStammDaten("PLU").Count(p => p.Exist));

			plu.nPreis1 = 1390;
			plu.Barcode = "9001234567890";
			// Only the PLU section is written; the asserts after reloading check that the other
			// sections survived this partial save.
			st.Save("PLU");

			FileStamm neu = Laden();
			Assert.Equal(1390, neu.getStammPLU(3).getPreis(0));
			Assert.Equal(3, neu.getPluFromBarcode("9001234567890"));
			// the other sections are kept as they were
			Assert.Equal("Anna", neu.getStammKellnerDisplay(1));
			Assert.Equal(StammDrucker.RAWPORT.DATEI, neu.getStammDrucker(0).RawPort);
			Assert.Equal(KEY.ID.FIX_ARTIKEL, neu.getStammTaste(0).KeyID);
		}

		[Fact]
		public void Beispiel_laedt_ueber_Globals_LoadStamm()
		{
			Globals.LoadStamm(prg, false);

			FileStamm st = Globals.StammDaten;
			Assert.Equal("BAR", st.getStammZahlArt(ZahlArt.BAR).Display);
			Assert.Equal("Karte", st.getStammZahlArt(ZahlArt.KARTE).Display);
			Assert.Equal(2, st.getKellnerFromPassword("2222", false, true));
			Assert.Equal("Tisch", st.getStammBereichName(BereichArt.Tisch));
			bool bAktiv;
			Assert.Equal("Kaffee", st.Taste_Text(st.getStammTaste(0, 0, 0, false), false, out bAktiv));
			Assert.True(bAktiv);
			Assert.True(st.getStammDrucker(st.SchlossDrucker - 1).Exist);
			Assert.True(st.sysBonliste);
		}

		[Fact]
		public void Import_einer_CSV_Sektion_liest_Spalten_nach_dem_Kopf()
		{
			FileStamm st = Laden();
			string csv = Path.Combine(dir, "PLU.csv");
			// other column order, no Barcode column; one new article, one changed
			File.WriteAllLines(csv, new[] { "Name;Preis1;Index;Sparte", "Bier;3,90;7;0", "Kaffee gross;3,40;0;0" }, System.Text.Encoding.UTF8);
			// This barcode is set in memory only, yet it is present after reloading. So Import
			// saves the in-memory section, and with no Barcode column in the file it keeps the
			// field.
			st.getStammPLU(1).Barcode = "111";

			// Rows map by file index to article number plus one: Index 7 becomes article 8 (Bier,
			// 3,90 read as 390), and Index 0 overwrites article 1 (Kaffee, now 340). Two rows give
			// n = 2.
			int n = st.Import(csv, "PLU", StammPLU.strCsvHead, false);

			Assert.Equal(2, n);
			FileStamm neu = Laden();
			Assert.Equal("Bier", neu.getStammPLU(8).Display);
			Assert.Equal(390, neu.getStammPLU(8).getPreis(0));
			Assert.Equal(340, neu.getStammPLU(1).getPreis(0));
			Assert.Equal("111", neu.getStammPLU(1).Barcode);
			Assert.Equal(8, neu.getIStammDaten("PLU").Count(p => p.Exist));
		}

		[Fact]
		public void Lokales_Layout_steht_im_eigenen_Block_und_beginnt_mit_dem_globalen()
		{
			FileStamm st = Laden();
			st.TastLocal = true;
			Globals.MachineNameTaste = "PC1";
			// With TastLocal on and a machine name set, the Layout load looks for that machine's
			// block. Before one is saved, it still yields the global keys.
			st.Load("Layout");
			Assert.Equal(KEY.ID.FIX_ARTIKEL, st.getStammTaste(0).KeyID);

			st.getStammTaste(0).Text = "lokal";
			st.Save("Layout");

			// Saving created a block named after the machine. A load without the name still sees
			// the global layout's empty text, and loading with "PC1" again returns "lokal".
			Assert.Contains("PC1", st.FindLocals());
			Globals.MachineNameTaste = "";
			FileStamm global = Laden();
			Assert.Equal("", global.getStammTaste(0).Text);
			global.TastLocal = true;
			Globals.MachineNameTaste = "PC1";
			global.Load("Layout");
			Assert.Equal("lokal", global.getStammTaste(0).Text);
		}

		[Fact]
		public void Preisebene_ohne_Preis_faellt_auf_die_erste_mit_Preis()
		{
			StammPLU plu = new StammPLU(0);
			plu.Preis = new[] { StammBase.KEIN_WERT, 450, StammBase.KEIN_WERT, 500 };

			// Level 0 has no price, and getPreis does not fall back: it returns the missing-value
			// figure as it stands.
			Assert.Equal(-9999999, plu.getPreis(0));
			// TryPreisEbene keeps a level that has a price (3) and moves a level without one (2)
			// to the first level with a price, here 1. getFirstPreis reports that price, 450,
			// together with its level.
			Assert.Equal(3, plu.TryPreisEbene(3));
			Assert.Equal(1, plu.TryPreisEbene(2));
			int pe;
			Assert.Equal(450, plu.getFirstPreis(out pe));
			Assert.Equal(1, pe);
		}

		[Fact]
		public void Zeitgesteuerte_Preisebene_ueber_Mitternacht_nur_an_ihren_Tagen()
		{
			// Woche is set for the last two weekdays, and the window 22:00 to 02:00 crosses
			// midnight. 23:30 on Saturday and 01:00 the next morning lie inside. 21:00 is before
			// the start, and Friday's 23:30 falls on a day that is not set.
			StammSchedule sch = new StammSchedule(0) { Exist = true, Ab = "22:00", Bis = "02:00", Woche = "0000011" };

			Assert.True(sch.IsAktiv(new DateTime(2024, 3, 9, 23, 30, 0)));    // Samstag
			Assert.True(sch.IsAktiv(new DateTime(2024, 3, 10, 1, 0, 0)));     // Sonntag
			Assert.False(sch.IsAktiv(new DateTime(2024, 3, 9, 21, 0, 0)));
			Assert.False(sch.IsAktiv(new DateTime(2024, 3, 8, 23, 30, 0)));   // Freitag
		}

		[Fact]
		public void SESAM_Artikel_zaehlt_Sparten_ab_1_und_behaelt_die_Druckerbits()
		{
			SESAM.PLUDEF p = new SESAM.PLUDEF();
			// Default(4) yields article Value 5. SESAM sparte 2 becomes nSparte 1, because SESAM
			// counts departments from 1. PL_ENA turns into Enable, and both printer bits are kept
			// in PL_DRUCK_FL.
			p.Default(4);
			p.flag = SESAM.PLUDEF.PL_ENA | SESAM.PLUDEF.PL_DR1 | SESAM.PLUDEF.PL_DR10;
			p.sparte = 2;

			StammPLU plu = p.getStammPLU();

			Assert.True(plu.Enable);
			Assert.Equal(1, plu.nSparte);
			Assert.Equal(5, plu.Value);
			Assert.Equal(SESAM.PLUDEF.PL_DR1 | SESAM.PLUDEF.PL_DR10, plu.PL_DRUCK_FL);
		}
	}
}
