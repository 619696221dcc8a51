using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Kassa
{
	/// <summary>
	/// CSV export and import of the key layout from the key setup: the 10 x 12 keys of the page
	/// nSeite (1-based; an import puts the keys onto this page, whatever page they came from),
	/// all keys, the digit keys or the pages. After OK, Anzahl holds the number of records and
	/// strReturnMsg what was done.
	/// </summary>
	public class dlgTastenImpExport : Form
	{
		public int nSeite;
		public int Anzahl;
		public string strReturnMsg;

		RadioButton radioSeite;
		RadioButton radioTasten;
		RadioButton radioZiffern;
		RadioButton radioSeiten;
		TextBox edDatei;

		public dlgTastenImpExport()
		{
			Text = "Tasten Import / Export";
			Font = new Font("Arial", 12F);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(460, 260);

			radioSeite = new RadioButton() { Location = new Point(10, 10), AutoSize = true, Checked = true };
			radioTasten = new RadioButton() { Text = "Alle Tasten", Location = new Point(10, 40), AutoSize = true };
			radioZiffern = new RadioButton() { Text = "Zifferntasten", Location = new Point(10, 70), AutoSize = true };
			radioSeiten = new RadioButton() { Text = "Seiten", Location = new Point(10, 100), AutoSize = true };
			foreach (RadioButton r in new[] { radioSeite, radioTasten, radioZiffern, radioSeiten })
				r.CheckedChanged += (s, e) => { if (((RadioButton)s).Checked) edDatei.Text = DefaultDatei(); };
			edDatei = new TextBox() { Location = new Point(10, 140), Width = 390 };
			Button butDatei = new Button() { Text = "...", Location = new Point(405, 137), Size = new Size(45, 30) };
			butDatei.Click += butDatei_Click;
			Button butExport = new Button() { Text = "Export", Location = new Point(10, 200), Size = new Size(100, 45) };
			butExport.Click += (s, e) => Ausfuehren(true);
			Button butImport = new Button() { Text = "Import", Location = new Point(120, 200), Size = new Size(100, 45) };
			butImport.Click += (s, e) => Ausfuehren(false);
			Button butAbbruch = new Button() { Text = "Abbruch", DialogResult = DialogResult.Cancel, Location = new Point(350, 200), Size = new Size(100, 45) };
			Controls.AddRange(new Control[] { radioSeite, radioTasten, radioZiffern, radioSeiten, edDatei, butDatei, butExport, butImport, butAbbruch });
			CancelButton = butAbbruch;
			Load += (s, e) => { radioSeite.Text = "Tasten der Seite " + nSeite; edDatei.Text = DefaultDatei(); };
		}

		string Section()
		{
			if (radioZiffern.Checked) return StammTaste.strSectionZiff;
			if (radioSeiten.Checked) return StammSeite.strSection;
			return StammTaste.strSection;
		}
		string DefaultDatei()
		{
			string strName = radioSeite.Checked ? "Seite" + nSeite : Section();
			return Path.Combine(Globals.StammDaten.ImportExportPfadLang ?? "", strName + ".csv");
		}
		static Encoding Kodierung()
		{
			return Globals.StammDaten.ExportUTF8 ? new UTF8Encoding(false) : Encoding.GetEncoding(1252);
		}

		void butDatei_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog()
			{
				CheckFileExists = false,
				OverwritePrompt = false,
				Filter = "Tasten|*.csv|Alle|*.*",
				InitialDirectory = Path.GetDirectoryName(edDatei.Text),
				FileName = Path.GetFileName(edDatei.Text)
			};
			if (dlg.ShowDialog(this) == DialogResult.OK)
				edDatei.Text = dlg.FileName;
		}

		void Ausfuehren(bool bExport)
		{
			string strDatei = edDatei.Text.Trim();
			if (strDatei.Length == 0) return;
			if (bExport && File.Exists(strDatei) && MyMessageBox.Show(this, Path.GetFileName(strDatei) + " existiert bereits\nÜberschreiben?", MessageBoxButtons.YesNo, false) != DialogResult.Yes)
				return;
			if (!bExport && !File.Exists(strDatei))
			{
				MyMessageBox.Show(this, "Datei nicht gefunden:\n" + strDatei);
				return;
			}
			try
			{
				if (bExport)
					Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(strDatei)));
				if (radioSeite.Checked)
					Anzahl = bExport ? SeiteExport(strDatei) : SeiteImport(strDatei);
				else if (bExport)
				{
					if (File.Exists(strDatei))
						File.Delete(strDatei);
					Globals.StammDaten.Export(strDatei, Section());
					Anzahl = Globals.StammDaten.getIStammDaten(Section()).FindAll(s => s.Exist).Count;
				}
				else
					Anzahl = Globals.StammDaten.Import(strDatei, Section(), FileStamm.newStammFromSection(Section()).CsvHead, false);
			}
			catch (Exception ex)
			{
				Globals.KassaLog.ErrorFormat("dlgTastenImpExport " + strDatei + ": " + ex.Message);
				MyMessageBox.Show(this, ex.Message);
				return;
			}
			strReturnMsg = (bExport ? "Export: " : "Import: ") + strDatei;
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Writes the existing keys of page nSeite with the key CSV head.
		/// </summary>
		int SeiteExport(string strDatei)
		{
			int n = 0;
			using (StreamWriter writer = new StreamWriter(strDatei, false, Kodierung()))
			{
				writer.WriteLine(new StammTaste().CsvHead);
				for (int i = 0; i < Stamm.PLUHORIZONTAL * Stamm.PLUVERTICAL; i++)
				{
					StammTaste taste = Globals.StammDaten.getStammTaste(i % Stamm.PLUHORIZONTAL, i / Stamm.PLUHORIZONTAL, nSeite - 1, false);
					if (taste == null || !taste.Exist) continue;
					writer.WriteLine(taste.toCSV());
					n++;
				}
			}
			return n;
		}
		/// <summary>
		/// Reads keys written by SeiteExport onto page nSeite: a key keeps its place on the page
		/// (its number modulo 120 gives row and column).
		/// </summary>
		int SeiteImport(string strDatei)
		{
			string[] lines = File.ReadAllLines(strDatei, Kodierung());
			if (lines.Length == 0) return 0;
			int[] offsets;
			CSV.CSV_offsets(new StammTaste().CsvHead, lines[0], out offsets);
			int n = 0;
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Trim().Length == 0) continue;
				StammTaste neu = new StammTaste();
				neu.fromCSV(lines[i].Split(';'), 0, offsets);
				int nPos = neu.Index % 120;
				Globals.StammDaten.getStammTaste(nPos % 10, nPos / 10, nSeite - 1, true).Copy(neu, false);
				n++;
			}
			return n;
		}
	}
}
