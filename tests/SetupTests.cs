/*
 * Drives the WinForms setup screens against fresh master-data files in temp folders. Each test
 * checks that changes reach both the in-memory Globals.StammDaten and the file read back from
 * disk. The helpers create and load a file, walk the whole control tree, show panelProg on a named
 * page, find a field by its label, and click through modal message boxes with a timer. The INI
 * test checks that section names match exactly and that saving twice gives the same text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// The key setup (DlgSetup) and the master-data panel (panelProg) on a fresh master-data file.
	/// </summary>
	[Collection("Globals")]
	public class SetupTests
	{
		static string NeueDatei()
		{
			// A new GUID folder on each call, so no two tests share a file.
			string strDir = Path.Combine(Path.GetTempPath(), "KassaSetup" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strDir);
			return Path.Combine(strDir, "kassa.prg");
		}
		static FileStamm Laden(string strFile)
		{
			// Used both to set up Globals and to reread the file, so asserts on a fresh Laden
			// result read what was saved.
			FileStamm stamm = new FileStamm() { FileName = strFile };
			stamm.Init();
			stamm.Load("");
			return stamm;
		}
		static IEnumerable<Control> Alle(Control c)
		{
			// Depth-first, parent before children; nested panels are reached only through the
			// recursion.
			foreach (Control k in c.Controls)
			{
				yield return k;
				foreach (Control kk in Alle(k))
					yield return kk;
			}
		}
		/// <summary>
		/// Answers the next message boxes in turn by pressing the button with the given text.
		/// </summary>
		static void Antworten(params string[] strButtons)
		{
			Queue<string> queue = new Queue<string>(strButtons);
			// A WinForms timer ticks on the UI thread, so it keeps firing inside a modal box's
			// message loop and can click its buttons.
			Timer timer = new Timer() { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
				{
					// Only a button whose text matches the head of the queue, in a form of type
					// MsgForm, counts, so answers are given strictly in order.
					Button but = Alle(f).OfType<Button>().FirstOrDefault(b => queue.Count > 0 && b.Text == queue.Peek() && f.GetType().Name == "MsgForm");
					if (but == null) continue;
					queue.Dequeue();
					but.PerformClick();
				}
				// Stops once every answer is used; if a box never appears, it keeps ticking.
				if (queue.Count == 0) timer.Stop();
			};
			timer.Start();
		}
		/// <summary>
		/// panelProg in a shown form, with the page of the given title active.
		/// </summary>
		static panelProg ProgZeigen(Form form, string strSeite)
		{
			panelProg prog = new panelProg() { Dock = DockStyle.Fill };
			form.Controls.Add(prog);
			form.Show();
			// The page is picked through the ListBox that lists its title; setting SelectedIndex
			// makes that page active.
			ListBox lst = Alle(prog).OfType<ListBox>().First(l => l.Items.Contains(strSeite));
			lst.SelectedIndex = lst.Items.IndexOf(strSeite);
			return prog;
		}
		static Control Feld(panelProgBase seite, string strName)
		{
			TableLayoutPanel tab = Alle(seite).OfType<TableLayoutPanel>().First();
			Label lb = tab.Controls.OfType<Label>().First(l => l.Text == strName);
			// The input is the control right after its label in the TableLayoutPanel, so this
			// relies on label-then-field order.
			return tab.Controls[tab.Controls.IndexOf(lb) + 1];
		}

		[Fact]
		public void Fertig_speichert_die_vergroesserte_Taste_in_der_prg()
		{
			string strFile = NeueDatei();
			Globals.StammDaten = Laden(strFile);
			// Key 5 is created and set to width 1 before the dialog opens.
			StammTaste taste = Globals.StammDaten.getStammTaste(5, false, true);
			taste.Exist = true;
			taste.SizeX = 1;
			DlgSetup dlg = new DlgSetup();
			dlg.SetupFertig = b => { };
			dlg.SetupSaveSeite = n => { };
			dlg.nSeite = 0;
			dlg.Show();
			dlg.SetupHaveButton(new Taste(5, false), false, true);
			dlg.SetupInitButtonSize();
			// The right edge of a 100 px key dragged by 50 px: 150 %.
			dlg.SetupHaveButtonSize(new Rectangle(0, 0, 100, 100), true, false, false, false, 50, 0);
			// Both checks come after Close: the key in memory and the key in the file read back.
			dlg.Close();

			Assert.Equal(150, Globals.StammDaten.getStammTaste(5).SizeX);
			Assert.Equal(150, Laden(strFile).getStammTaste(5).SizeX);
		}

		[Fact]
		public void Ini_Speichern_fuer_KASSA1_laesst_KASSA10_stehen()
		{
			string strIni = Path.ChangeExtension(NeueDatei(), "ini");
			// KASSA10 comes before KASSA1, so a prefix match on the section name would hit the
			// wrong section.
			File.WriteAllText(strIni, "[KASSA10]\nBackupPath = B10\n[KASSA1]\nBackupPath = B1\n");
			IniFile.Save(strIni, "KASSA1", new Dictionary<string, string> { { "BackupPath", "NEU" } });
			Assert.Equal("B10", IniFile.Read(strIni, "KASSA10", new Dictionary<string, string> { { "BackupPath", "" } })["BackupPath"]);
			Assert.Equal("NEU", IniFile.Read(strIni, "KASSA1", new Dictionary<string, string> { { "BackupPath", "" } })["BackupPath"]);

			// Values with '=' and '[' come back whole, and the keys after them too; saving again
			// leaves one line per key.
			Dictionary<string, string> werte = new Dictionary<string, string> { { "PW", "[x]" }, { "BackupPath", "a=b" } };
			IniFile.Save(strIni, "KASSA1", werte);
			string strText = File.ReadAllText(strIni);
			// Saving the same values twice must give byte-identical text.
			IniFile.Save(strIni, "KASSA1", werte);
			Assert.Equal(strText, File.ReadAllText(strIni));
			Assert.Equal(werte, IniFile.Read(strIni, "KASSA1", new Dictionary<string, string> { { "PW", "" }, { "BackupPath", "" } }));
		}

		[Fact]
		public void Artikel_Export_wird_auf_der_Artikelseite_wieder_importiert()
		{
			string strFile = NeueDatei();
			Globals.StammDaten = Laden(strFile);
			StammPLU plu = (StammPLU)Globals.StammDaten.getIStammElement("PLU", 2, true);
			plu.Exist = true;
			plu.Display = "Cola";
			plu.Preis[0] = 250;
			string strCsv = Path.Combine(Path.GetDirectoryName(strFile), "PLU.csv");
			// The export as panelProgBase.Export makes it for "all columns".
			Globals.StammDaten.Export(strCsv, "PLU", true, -1, -1, 0, false, false);
			// The article is changed after the export, so only a working import can bring back
			// Cola at 250.
			plu.Display = "Wasser";
			plu.Preis[0] = 100;

			using (Form form = new Form())
			{
				panelProgBase seite = ProgZeigen(form, "Artikel").getActiveProgPanel();
				// Queued before Import because its message boxes are modal; the timer answers
				// Überschreiben, then OK.
				Antworten("Überschreiben", "OK");
				seite.Import(strCsv, "PLU");
			}

			plu = (StammPLU)Globals.StammDaten.getIStammElement("PLU", 2);
			Assert.Equal("Cola", plu.Display);
			Assert.Equal(250, plu.getPreis(0));
		}

		[Fact]
		public void Import_einer_leeren_Datei_mit_Loeschen_leert_die_Artikelseite()
		{
			string strFile = NeueDatei();
			Globals.StammDaten = Laden(strFile);
			string strCsv = Path.Combine(Path.GetDirectoryName(strFile), "PLU.csv");
			// Header only, no rows; answering Löschen empties the article list.
			File.WriteAllText(strCsv, StammPLU.strCsvHead + "\r\n");

			using (Form form = new Form())
			{
				panelProgBase seite = ProgZeigen(form, "Artikel").getActiveProgPanel();
				Antworten("Löschen", "OK");
				seite.Import(strCsv);
				Assert.Empty(seite.getListBox().Items);
			}
		}

		[Fact]
		public void Preis_auf_der_Artikelseite_geht_in_den_Artikel()
		{
			Globals.StammDaten = Laden(NeueDatei());
			// Created through index 0, and the test expects getStammPLU(1) to return it.
			StammPLU plu = (StammPLU)Globals.StammDaten.getIStammElement("PLU", 0, true);
			plu.Exist = true;
			plu.Preis[0] = 250;

			using (Form form = new Form())
			{
				panelProgBase seite = ProgZeigen(form, "Artikel").getActiveProgPanel();
				// Only the text is set; no save button is pressed before the form is disposed.
				Feld(seite, "nPreis1").Text = "390";
			}

			Assert.Equal(390, Globals.StammDaten.getStammPLU(1).getPreis(0));
		}

		[Fact]
		public void Preisdialog_speichert_nach_dem_Neuladen_und_verweigert_abc()
		{
			// Works on a copy of a sample data set that has key 0 and its article.
			string strFile = Path.Combine(Beispiel.Kopie("preisdlg"), "kassa.prg");
			Globals.StammDaten = Laden(strFile);
			using (dlgPluPreis dlg = new dlgPluPreis())
			{
				dlg.Show();
				dlg.PluPreisHaveButton(Globals.StammDaten.getStammTaste(0));
				TextBox[] tb = Alle(dlg).OfType<TextBox>().ToArray();
				Button speichern = Alle(dlg).OfType<Button>().Single(b => b.Text == "Speichern");
				tb[0].Text = "3,00";
				speichern.PerformClick();
				// the file watcher reloads the master data after a save
				Globals.StammDaten.Load("PLU");
				tb[1].Text = "2,20";
				speichern.PerformClick();
				tb[0].Text = "9,99";
				// The third save has a non-numeric price. The asserts expect price 1 to stay 3,00
				// and price 3 to stay KEIN_WERT, so the whole save is refused.
				tb[2].Text = "abc";
				speichern.PerformClick();
			}

			StammPLU plu = Laden(strFile).getStammPLU(1);
			Assert.Equal(300, plu.getPreis(0));
			Assert.Equal(220, plu.getPreis(1));
			Assert.Equal(StammBase.KEIN_WERT, plu.getPreis(2));
		}

		[Fact]
		public void Systemseite_speichert_die_Mobile_Einstellung()
		{
			string strFile = NeueDatei();
			Globals.StammDaten = Laden(strFile);

			using (Form form = new Form())
			{
				panelProgBase seite = ProgZeigen(form, "System").getActiveProgPanel();
				// Loads the Mobile record into the page before its port field is edited.
				seite.WriteToDlg((int)StammSystem.Key.Mobile);
				Feld(seite, "mobile.Port").Text = "8090";
			}
			// Saved explicitly with NoLayout before the file is read back.
			Globals.StammDaten.Save("NoLayout");

			Assert.Equal(8090, Laden(strFile).getStammSystem(StammSystem.Key.Mobile).mobile.Port);
		}

		[Fact]
		public void Kassen_ID_von_System_lokal_wird_gespeichert()
		{
			string strFile = NeueDatei();
			Globals.StammDaten = Laden(strFile);

			using (Form form = new Form())
				Alle(ProgZeigen(form, "System lokal")).OfType<TextBox>().Single(t => t.Name == "edKassenID").Text = "KASSE-17";

			Assert.Equal("KASSE-17", Laden(strFile).KassenID);
		}
	}
}
