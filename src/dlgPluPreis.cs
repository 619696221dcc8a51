using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Price view of the main window (PROG key mode 2, key context menu "Preis"): modeless; while it
    /// is open a click on an article key hands the key over (PluPreisHaveButton), and the four
    /// price levels of its article can be changed and saved.
    /// </summary>
    public class dlgPluPreis : Form
    {
        private Label lbArtikel;
        private TextBox[] tbPreis = new TextBox[4];
        private Button butSpeichern;
        private StammPLU plu;

        public dlgPluPreis()
        {
            Text = "Preis-Ansicht";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Font = new Font("Microsoft Sans Serif", 14F);
            ClientSize = new Size(360, 300);

            lbArtikel = new Label() { Location = new Point(12, 10), Size = new Size(336, 50), Text = "Artikel Taste wählen" };
            Controls.Add(lbArtikel);
            for (int i = 0; i < tbPreis.Length; i++)
            {
                Controls.Add(new Label() { Text = "Preis " + (i + 1), Location = new Point(12, 68 + i * 38), AutoSize = true });
                tbPreis[i] = new TextBox() { Location = new Point(120, 65 + i * 38), Width = 228, TextAlign = HorizontalAlignment.Right, Enabled = false };
                Controls.Add(tbPreis[i]);
            }
            butSpeichern = new Button() { Text = "Speichern", Location = new Point(88, 230), Size = new Size(125, 55), Enabled = false };
            Button butSchliessen = new Button() { Text = "Schließen", Location = new Point(223, 230), Size = new Size(125, 55) };
            butSpeichern.Click += butSpeichern_Click;
            butSchliessen.Click += (s, e) => Close();
            Controls.Add(butSpeichern);
            Controls.Add(butSchliessen);
        }

        /// <summary>
        /// Shows the prices of the article behind a PLU key; any other key only says so.
        /// </summary>
        public void PluPreisHaveButton(StammTaste taste)
        {
            plu = null;
            if (taste != null && taste.Exist && taste.KeyID == KEY.ID.FIX_ARTIKEL && taste.Mode == 0)
                plu = Globals.StammDaten.getStammPLU(taste.Value, false, false);
            lbArtikel.Text = plu != null ? string.Format("{0}  {1}", plu.Value, plu.Display) : "Taste " + ((taste?.Index ?? -1) + 1) + ": keine Artikel Taste";
            for (int i = 0; i < tbPreis.Length; i++)
            {
                int nPreis = plu != null ? plu.getPreis(i) : -9999999;
                tbPreis[i].Text = nPreis == -9999999 ? "" : helper.Ziff2Komm(nPreis, ',');
                tbPreis[i].Enabled = plu != null;
            }
            butSpeichern.Enabled = plu != null;
        }

        /// <summary>
        /// An empty field leaves the level without a price; a field that is no amount stops the
        /// save. The article is looked up again by its number, as the file watcher may have
        /// reloaded the master data since it was shown (e.g. after the last save).
        /// </summary>
        private void butSpeichern_Click(object sender, EventArgs e)
        {
            plu = plu != null ? Globals.StammDaten.getStammPLU(plu.Value) : null;
            if (plu == null)
                return;
            int[] nPreis = new int[tbPreis.Length];
            for (int i = 0; i < tbPreis.Length; i++)
            {
                nPreis[i] = -9999999;
                if (tbPreis[i].Text.Trim().Length > 0 && !helper.tryZiff2Komm(tbPreis[i].Text.Trim(), out nPreis[i], 2))
                {
                    tbPreis[i].Focus();
                    return;
                }
            }
            for (int i = 0; i < nPreis.Length && i < plu.Preis.Length; i++)
                plu.Preis[i] = nPreis[i];
            Globals.StammDaten.Save("PLU");
            Globals.AktivLog.Write("Main", "", "PluPreis", lbArtikel.Text, null, "", plu);
            Globals.MainFormPtr?.RePaint();
        }
    }
}
