using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// Program start and main window: the start under Mono, the demo licence, the activity log, the
	/// backup, the key dispatch (screen keys and keyboard) and the scanner of the main window on
	/// the example client (data/).
	/// </summary>
	public class MainFormTests : IDisposable
	{
		readonly string strTemp = Path.Combine(Path.GetTempPath(), "KassaMainForm_" + Guid.NewGuid().ToString("N"));

		public MainFormTests()
		{
			Directory.CreateDirectory(strTemp);
		}

		public void Dispose()
		{
			try { Directory.Delete(strTemp, true); } catch (IOException) { }
		}

		[Fact]
		public void ReadKey_nimmt_keine_Key_Datei_an_und_startet_im_Demo_Mode()
		{
			string strKey = Path.Combine(strTemp, "kassa.key");
			File.WriteAllBytes(strKey, Enumerable.Range(0, 256).Select(i => (byte)i).ToArray());

			Assert.False(Globals.ReadKey(strKey));
			Assert.True(Globals.Demo);
			Assert.False(Globals.IsKeyExpired);
			Assert.Equal(SESAMKEY.KasEnable.Komplett, Globals.VersionEnable);
			Assert.Equal("", Globals.AES_KEY);
			Assert.False(Globals.ReadKey(Path.Combine(strTemp, "fehlt.key")));
		}

		[Fact]
		public void AktivLog_schreibt_eine_CSV_Zeile_je_Aktion_nur_wenn_eingeschaltet()
		{
			string strFile = Path.Combine(strTemp, "Prot.log");
			logProt prot = new logProt() { strFile = strFile };
			bool bAktiv = Globals.iniVar.ActivLog;
			try
			{
				Globals.iniVar.ActivLog = false;
				prot.Write("Main", "", "Aus");
				Assert.False(File.Exists(strFile));

				Globals.iniVar.ActivLog = true;
				prot.Write("Main", "++V1", "Taste", "a;b\nc", 5, "Tisch 1");
			}
			finally
			{
				Globals.iniVar.ActivLog = bAktiv;
			}
			string[] lines = File.ReadAllLines(strFile);
			Assert.Equal(2, lines.Length);
			Assert.Equal(lines[0].Count(c => c == ';'), lines[1].Count(c => c == ';'));
			Assert.Contains("Main; ;", lines[1]);
			Assert.Contains(";++V1;Taste;a,b c;5;Tisch 1;", lines[1]);
		}

		/// <summary>
		/// Runs test with the main window on a copy of the example client named strName.
		/// </summary>
		static void Hauptfenster(string strName, Action<MainForm> test)
		{
			string strStamm = Globals.ActualStammPath;
			Beispiel.Mandant(Beispiel.Kopie(strName));
			try
			{
				Beispiel.Hauptfenster(test);
			}
			finally
			{
				Globals.ActualStammPath = strStamm;
			}
		}

		[Fact]
		public void switchPanel_fuellt_das_AutoSize_Hauptfenster_mit_dem_Panel()
		{
			Hauptfenster("main", form =>
			{
				form.Show();
				form.switchPanel("panelProg");
				Assert.Equal(form.DisplayRectangle.Size, form.Controls["panelProg"].Size);
			});
		}

		[Fact]
		public void FunktionsTaste_baut_die_Eingabe_und_fuehrt_Tasten_aus()
		{
			Hauptfenster("main", form =>
			{
				// ZIFF values are the digit minus one, so the "0" key carries -1.
				Assert.True(form.FunktionsTaste(KEY.ID.ZIFF, 0, 0, null));
				form.FunktionsTaste(KEY.ID.ZIFF, -1, 0, null);
				form.FunktionsTaste(KEY.ID.COMMA, 0, 0, null);
				form.FunktionsTaste(KEY.ID.ZIFF, 4, 0, null);
				Assert.Equal("10,5", form.Display);
				Assert.True(form.FunktionsTaste(KEY.ID.BS, 0, 0, null));
				form.FunktionsTaste(KEY.ID.ZIFF, 9, 0, null);
				Assert.Equal("10,a", form.Display);
				form.DisplayWrite("", true);
				Assert.False(form.FunktionsTaste(KEY.ID.BS, 0, 0, null));

				// A till key runs its KassaAktion handler: the article key books one line.
				StammTaste taste = Globals.StammDaten.getStammTaste(0, false, false);
				Assert.True(form.FunktionsTaste(taste.KeyID, taste.Value, taste.Mode, taste));
				Assert.Single(form.ListBox.Items.Cast<object>());
				Assert.True(form.FunktionsTaste(KEY.ID.UP, 0, 0, null));
				Assert.Equal(0, form.ListBox.SelectedIndex);
			});
		}

		[Fact]
		public void Tastatur_ohne_Taste_fuehrt_die_Layout_Taste_ihrer_Funktion_aus()
		{
			Hauptfenster("tastatur", form =>
			{
				StammTaste kaffee = Globals.StammDaten.getStammTaste(0, false, false), cola = Globals.StammDaten.getStammTaste(1, false, false);
				form.FunktionsTaste(kaffee.KeyID, kaffee.Value, kaffee.Mode, kaffee);
				form.FunktionsTaste(cola.KeyID, cola.Value, cola.Mode, cola);
				// Delete and Ctrl+Space give no key: the layout's Löschen voids Cola, Bar pays cash.
				Assert.True(form.FunktionsTaste(KEY.ID.CLR, 0, 0, null));
				Assert.Equal("Kaffee", ((Bon)form.ListBox.Items.Cast<object>().Single()).Text);
				Assert.True(form.FunktionsTaste(KEY.ID.BAR, 0, 0, null));
				Assert.Empty(form.ListBox.Items);
				// Ctrl+Space again lists the day's receipts, each row with its number and time.
				Assert.True(form.FunktionsTaste(KEY.ID.BAR, 0, 0, null));
				Assert.Matches(@"^Beleg-Nr 1  \d\d:\d\d$", ((Bon)form.ListBox.Items[0]).Text);
			});
		}

		[Fact]
		public void Gescanntes_Preisetikett_fuer_Diverses_fragt_den_Text_und_bucht_den_Preis()
		{
			Hauptfenster("scanner", form =>
			{
				using (Timer t = new Timer() { Interval = 100 })
				{
					// answers the free-text dialog of Diverses (article 5)
					t.Tick += (s, e) => { foreach (Kassa.Dialoge.dlgPluText d in Application.OpenForms.OfType<Kassa.Dialoge.dlgPluText>().ToList()) { d.PLU_Text = "Blumen"; d.DialogResult = DialogResult.OK; } };
					t.Start();
					form.OnPluScanner(null, new HaveBarcodeEventArgs(0, true, 0, "2800005012507"));
				}
				Assert.Equal("1 Blumen 12,50", form.ListBox.Items.Cast<Bon>().Single().ToString());
			});
		}
	}
}
