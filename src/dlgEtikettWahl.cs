/*
 * Lets the operator print labels by hand. The three number fields give the layout, the article and
 * the number of copies, and Drucken builds one EtikettPrintItem from them, checks it and hands it
 * to the shared label printing. The dialog stays open afterwards, so several jobs can be sent one
 * after another, and lbInfo shows the outcome of the last press.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Label choice (PROG key mode 3): label layout, article and number of copies; Drucken queues
    /// the labels on the label printer of the layout.
    /// </summary>
    public class dlgEtikettWahl : Form
    {
        private NumericUpDown nudEtikett;
        private NumericUpDown nudPlu;
        private NumericUpDown nudAnzahl;
        private Label lbInfo;

        public dlgEtikettWahl()
        {
            Text = "Etikett-Wahl";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Font = new Font("Microsoft Sans Serif", 14F);
            ClientSize = new Size(380, 270);

            nudEtikett = new NumericUpDown() { Location = new Point(150, 12), Width = 218, Minimum = 1, Maximum = 999 };
            nudPlu = new NumericUpDown() { Location = new Point(150, 52), Width = 218, Minimum = 0, Maximum = 999999 };
            // A minimum of 1 means the count can't be set to 0 through the dialog.
            nudAnzahl = new NumericUpDown() { Location = new Point(150, 92), Width = 218, Minimum = 1, Maximum = 999 };
            lbInfo = new Label() { Location = new Point(12, 130), Size = new Size(356, 60) };
            Controls.Add(new Label() { Text = "Etikett", Location = new Point(12, 14), AutoSize = true });
            Controls.Add(nudEtikett);
            Controls.Add(new Label() { Text = "Artikel", Location = new Point(12, 54), AutoSize = true });
            Controls.Add(nudPlu);
            Controls.Add(new Label() { Text = "Anzahl", Location = new Point(12, 94), AutoSize = true });
            Controls.Add(nudAnzahl);
            Controls.Add(lbInfo);
            Button butDrucken = new Button() { Text = "Drucken", Location = new Point(108, 200), Size = new Size(125, 55) };
            Button butSchliessen = new Button() { Text = "Schließen", Location = new Point(243, 200), Size = new Size(125, 55) };
            butDrucken.Click += butDrucken_Click;
            butSchliessen.Click += (s, e) => Close();
            Controls.Add(butDrucken);
            Controls.Add(butSchliessen);
        }

        /// <summary>
        /// Label layouts are numbered from 1 here; article 0 prints the layout's test article.
        /// </summary>
        private void butDrucken_Click(object sender, EventArgs e)
        {
            // The layout number as entered becomes a 0-based index; for example, field value 3
            // gives index 2.
            int nEti = (int)nudEtikett.Value - 1;
            int nAnzahl = (int)nudAnzahl.Value;
            // Article 0 takes the constructor without an article, and any other number is looked
            // up in the master data first.
            EtikettPrintItem item = nudPlu.Value == 0 ? new EtikettPrintItem(nEti, nAnzahl)
                                  : new EtikettPrintItem(nEti, Globals.StammDaten.getStammPLU((int)nudPlu.Value, false, true), nAnzahl);
            // Nothing is printed when the layout or article is missing or the count is 0. The
            // message checks the layout first, so a missing layout is reported even when the
            // article is missing too.
            if (item.eti == null || item.plu == null || item.nAnzahl == 0)
            {
                lbInfo.Text = item.eti == null ? "Etikett nicht vorhanden" : "Artikel nicht vorhanden";
                return;
            }
            Globals.bonDruck.DruckEtikett(new List<EtikettPrintItem>() { item });
            // Shows the count and the article's display name, in the form "2 x <name> gedruckt".
            lbInfo.Text = string.Format("{0} x {1} gedruckt", nAnzahl, item.plu.Display);
            // The log gets the layout number as the user entered it (index plus one) and the count
            // as text.
            Globals.AktivLog.Write("Main", "", "Etikett", (nEti + 1).ToString(), null, "", item.plu, nAnzahl.ToString());
        }
    }
}
