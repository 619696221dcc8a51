using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Customer screen on a second monitor: the two display lines at the top and the receipt list
    /// below. It is shown only when a second monitor exists, full size on that monitor.
    /// </summary>
    public class ExtScreen : Form
    {
        private Label lbZeile1;
        private Label lbZeile2;
        private ListBox lbListe;

        public ExtScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            BackColor = Color.Black;
            ForeColor = Color.White;
            Text = "Kunde";

            lbListe = new ListBox() { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None, BackColor = Color.Black, ForeColor = Color.White, Font = new Font("Consolas", 20F), IntegralHeight = false };
            lbZeile2 = new Label() { Dock = DockStyle.Top, Height = 60, Font = new Font("Consolas", 24F), TextAlign = ContentAlignment.MiddleRight };
            lbZeile1 = new Label() { Dock = DockStyle.Top, Height = 90, Font = new Font("Consolas", 36F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleRight };
            Controls.Add(lbListe);
            Controls.Add(lbZeile2);
            Controls.Add(lbZeile1);
        }

        /// <summary>
        /// Writes the first display line, or with bZeile2 the second; strLeft stands at the left,
        /// a tab in strRight separates its own left part as on the operator display.
        /// </summary>
        public void Write(string strLeft, string strRight, bool bZeile2 = false)
        {
            string str = ((strLeft ?? "") + " " + (strRight ?? "").Replace('\t', ' ')).Trim();
            if (bZeile2)
                lbZeile2.Text = str;
            else
                lbZeile1.Text = str;
        }

        public void WriteBonlist(BonListe liste)
        {
            lbListe.Items.Clear();
            if (liste == null)
                return;
            bool bNetto = Globals.StammDaten.sysNetto;
            liste.ForEach(b =>
            {
                if (b.ZeileArt == Bon.Zeile.ECR_TxId || b.ZeileArt == Bon.Zeile.TextMono)
                    return;
                string strText = string.IsNullOrEmpty(b.Display) ? b.Text : b.Display;
                string strBetrag = b.IsZeile ? b.strBetrag(bNetto) : "";
                lbListe.Items.Add(string.Format("{0,4} {1,-28} {2,10}", b.IsZeile ? b.strStk : "", strText, strBetrag));
            });
            if (lbListe.Items.Count > 0)
                lbListe.TopIndex = lbListe.Items.Count - 1;
        }

        /// <summary>
        /// Clears the display lines; bListe also clears the receipt list.
        /// </summary>
        public void Clear(bool bListe)
        {
            lbZeile1.Text = "";
            lbZeile2.Text = "";
            if (bListe)
                lbListe.Items.Clear();
        }

        public void ShowScreen(bool bShow)
        {
            Screen screen = Screen.AllScreens.FirstOrDefault(s => !s.Primary);
            if (!bShow || screen == null)
            {
                if (Visible)
                    Hide();
                return;
            }
            Bounds = screen.Bounds;
            if (!Visible)
                Show();
        }
    }
}
